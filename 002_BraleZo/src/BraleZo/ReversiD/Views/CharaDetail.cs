/*
 * Shows a singleton detail panel for a card, centred on screen: name, card-type icon and up to two
 * skills, plus a second panel below it for a card it summoned. Cache builds the panel content once
 * per unique id through Initialize_internal and stores it with the tribe, also caching the card's
 * summon when either skill is SUMMON. InitializeWithCache later swaps the cached containers into
 * the display list and sets the frames by tribe, while Initialize builds content without caching.
 * Show fades in through a Routine2 kept in showing, and Hide switches off at once. Destroy tears
 * down cached content and clears the singleton, so the next Instance access builds a new panel.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Skills;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;

namespace BraleZo.ReversiD.Views
{
	/// <summary>
	/// キャラクターの情報表示
	/// </summary>
	public class CharaDetail : DisplayObjectContainer
	{
		private static CharaDetail instance;
		private MovieClip asset;
		/// <summary>
		/// A second copy of the same frame, placed 275 below the main one and hidden until a summon
		/// is shown.
		/// </summary>
		private MovieClip asset_summon;
		/// <summary>
		/// The current show routine; Show, Hide and _Destroy stop it so that a running fade cannot
		/// raise alpha again after a hide.
		/// </summary>
		private Routine2 showing;
		/// <summary>
		/// Keyed by unique card id. cache_tribe uses the same keys to hold the tribe that selects
		/// the frame, and both are written and removed together.
		/// </summary>
		private readonly Dictionary<string, DisplayObjectContainer> cache;
		private readonly Dictionary<string, Tribe> cache_tribe;

		/* シングルトンパターン */
		public CharaDetail( ) {

			// ベース
			asset = LinkageSWF.CreateMovieClip( LinkageSWF.BATTLE_UI, "detail" );
			asset_summon = LinkageSWF.CreateMovieClip( LinkageSWF.BATTLE_UI, "detail" );
			asset_summon.y += 275;
			asset_summon.visible = false;

			addChild( asset );
			addChild( asset_summon );

			// カメラのレイヤーの中央に設定する iPadに依存
			x = Screen.width/2;
			y = Screen.height/2;

			cache = new Dictionary<string, DisplayObjectContainer> ();
			cache_tribe = new Dictionary<string, Tribe> ();
			// The panel joins the display list at once, so Hide_internal is needed to keep it
			// invisible with alpha 0 until Show runs.
			Overlay2DCamera.AddToDisplayList( this, true, Utils.Layer.STAGE );

			// 初期化時はまだ透明状態のまま
			Hide_internal();
		}

		private static Action dhp;
		private static Action<DisplayObjectContainer> dhq;

		/// <summary>
		/// インスタンスを返却
		/// </summary>
		public static CharaDetail Instance
		{
			get {
				if (instance == null) {
					instance = new CharaDetail();
				}
				return instance;
			}
		}
		
		/// <summary>
		/// 現在の表示状態を取得
		/// </summary>
		public static bool IsShow { get; private set; }

		/// <summary>
		/// キャラ詳細コンテナをキャッシュする
		/// </summary>
		/// <param name="uqid">キャッシュのキー</param>
		public void Cache(string uqid, string nameJP, int cardType, Tribe tribe, SkillType skillType1, string skillID1, int skillLV1, int skillLVMax1, string description1, SkillType skillType2, string skillID2, int skillLV2, int skillLVMax2, string description2) {
			// 既に同じキーがあるなら飛ばす
			if (cache.ContainsKey(uqid)) {
				// The first call for an id wins: a later call with different arguments keeps the
				// old content.
				return;
			}
			cache_tribe[uqid] = tribe;
			cache[uqid] = Initialize_internal(nameJP, cardType, skillType1, skillID1, skillLV1, skillLVMax1, description1, skillType2, skillID2, skillLV2, skillLVMax2, description2);

			// このカードが召喚したサモンがいればそのサモンをキャッシュする
			if (skillType1 == SkillType.SUMMON || skillType2 == SkillType.SUMMON) {
				// The summon is found by its summoner's id; if it is missing or not an
				// ImmutableCardModel, only the summoner is cached.
				var summon = SummonsRegistory.GetSummonedBySummonerUqId(uqid) as Models.ImmutableCardModel;
				if (summon == null) {
					return;
				}

				var isPrimarySkillNull = (summon.Skill_Primary == null);
				var isSecondarySkillNull = (summon.Skill_Secondary == null);
				var summon_uqid = summon.Id;
				// Stored under the summon's own Id without a ContainsKey check, so a repeat
				// overwrites the earlier entry.
				cache_tribe[summon_uqid] = summon.Tribe;
				cache[summon_uqid] = Initialize_internal(summon.Name_JP, summon.CardType, summon.SkillType_Primary, summon.SkillID_Primary, summon.SkillLevel_Primary, summon.MaxSkillLevel_Primary, (isPrimarySkillNull) ? String.Empty : summon.Skill_Primary.CompleteDescription,
				                                         			summon.SkillType_Secondary, summon.SkillID_Secondary, summon.SkillLevel_Secondary, summon.MaxSkillLevel_Secondary, (isSecondarySkillNull) ? String.Empty : summon.Skill_Secondary.CompleteDescription);
			}
		}

		/// <summary>
		/// キャッシュされたキャラ詳細の初期化
		/// </summary>
		/// <param name="uqid">キャッシュのキー</param>
		public CharaDetail InitializeWithCache(string uqid) {

			// Summon layout is handled before the main entry is checked, so a missing uqid still
			// updates the summon panel before returning null.
			var summoned = SummonsRegistory.GetSummonedBySummonerUqId(uqid);
			if (summoned == null) {
				asset_summon.visible = false;

				var child_summoned = getChildByName("summonedCharaContainer");
				if (child_summoned != null) {
					removeChild(child_summoned);
				}
				asset.y = 0;
			} else {
				var summonuqid = summoned.Id;
				// Assumes Cache already stored the summon under its Id; the dictionary indexer
				// throws KeyNotFoundException otherwise.
				UpdateContainer_Summon(cache[summonuqid], cache_tribe[summonuqid]);
				asset_summon.visible = true;
				// Must be set before UpdateContainer below, which copies asset.y onto the content
				// container.
				asset.y = -315;
			
			}

			if (cache.ContainsKey(uqid) == false) {
				UnityEngine.Debug.LogError(String.Format("cache<<{0}>>'s not found", uqid));
				// Returns null instead of this, so callers must check before chaining.
				return null;
			}
			UpdateContainer(cache[uqid], cache_tribe[uqid]);

			return this;
		}

		/// <summary>
		/// キャッシュを削除する（サモンは削除しない）
		/// </summary>
		/// <param name="uqid">削除するキャッシュのキー</param>
		public void RemoveCache(string uqid) {
			//　召喚獣の場合は削除しない
			if (SummonsRegistory.IsSummonedId(uqid)) {
				return;
			}

			if (cache.ContainsKey(uqid) == true) {
				cache.Remove(uqid);
			}
			if (cache_tribe.ContainsKey(uqid) == true) {
				cache_tribe.Remove(uqid);
			}
		}

		/// <summary>
		/// キャラクターサムネイルを新しいものに変える
		/// </summary>
		/// <param name="c">新しいサムネイルのDisplayObjectContainer</param>
		/// <param name="tribe">種族</param>
		private void UpdateContainer(DisplayObjectContainer c, Tribe tribe) {
			// 現在のセルを削除
			var thumbnail = getChildByName("charaContainer");
			if (thumbnail != null) {
				removeChild(thumbnail);
			}

			// 渡されたセルが空ならデフォルトのセルを生成
			var container = (c == null) ? new DisplayObjectContainer() : c;
			container.name = "charaContainer";
			container.y = asset.y;
			addChild(container);

			// 種族による枠線を変更
			asset.gotoAndStop( (int)tribe );// flashで4カラーそれぞれのアートに合わせた枠にフレーム変更
		}

		/// <summary>
		/// サモンキャラクターサムネイルを新しいものに変える
		/// </summary>
		/// <param name="c">新しいサムネイルのDisplayObjectContainer</param>
		/// <param name="tribe">種族</param>
		private void UpdateContainer_Summon(DisplayObjectContainer c, Tribe tribe) {
			// 現在のセルを削除
			var thumbnail = getChildByName("summonedCharaContainer");
			if (thumbnail != null) {
				removeChild(thumbnail);
			}
			
			// 渡されたセルが空ならデフォルトのセルを生成
			var container = (c == null) ? new DisplayObjectContainer() : c;
			// Same replacement as UpdateContainer, but under its own child name so the main
			// content is left alone.
			container.name = "summonedCharaContainer";
			container.y = asset_summon.y;
			addChild(container);
			
			// 種族による枠線を変更
			asset_summon.gotoAndStop( (int)tribe );// flashで4カラーそれぞれのアートに合わせた枠にフレーム変更
		}

		#region Initialize
		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="nameJP">Name J.</param>
		/// <param name="tribe">Tribe.</param>
		/// <param name="skillType1">Skill type1.</param>
		/// <param name="skillID1">SkillID1.</param>
		/// <param name="description1">Description1.</param>
		/// <param name="skillType2">Skill type2.</param>
		/// <param name="skillID2">SkillID2.</param>
		/// <param name="description2">Description2.</param>
		public CharaDetail Initialize(string nameJP, int cardType, Tribe tribe, SkillType skillType1, string skillID1, int skillLV1, int skillLVMax1, string description1, 
		                              SkillType skillType2, string skillID2, int skillLV2, int skillLVMax2, string description2) {

			// Replaces only the main content and leaves asset.y and the summon panel as they were;
			// the panel stays hidden until Show.
			UpdateContainer( Initialize_internal(nameJP, cardType, skillType1, skillID1, skillLV1, skillLVMax1, description1, skillType2, skillID2, skillLV2, skillLVMax2, description2), tribe );

			Hide_internal();

			return this;
		}

		/// <summary>
		/// 初期化
		/// 引数をもとに背景、名前、スキル、およびそれらの配置等を行う
		/// タップイベントはここでは持たず、呼び出し元にて行う
		/// </summary>
		private static DisplayObjectContainer Initialize_internal(string nameJP, int cardType, 
		                                                          SkillType skillType1, string skillID1, int skillLV1, int skillLVMax1, string description1, 
		                                                          SkillType skillType2, string skillID2, int skillLV2, int skillLVMax2, string description2)
		{
			var cont = new DisplayObjectContainer();

			// 名前を表示
			var name = ReversidText.CreateTF( FMT.MODEMIN_WHITE_48 );
			// The black copy is added first and placed 2 lower, so the white text is drawn on top
			// of it as a shadow.
			var name_s = ReversidText.CreateTF(FMT.MODEMIN_BLACK_48);
			cont.addChild(name_s);
			cont.addChild(name);
			name.width = name_s.width = 710;
			name.height = name_s.height = 60;
			name.x = name_s.x = -398;
			name.y = -334;// 通常
			name_s.y = name.y + 2;// 影
			name.text = name_s.text = nameJP;

			// カードの種類をアイコン貼付
			var name_icon = IconFactory.CardType(cardType);
			if (name_icon != null) {
				// Right-aligns the icon so that its right edge sits at x = 485.
				name_icon.x = 485 - name_icon.width;
				name_icon.y = -344;
				cont.addChild(name_icon);
			}

			// With no skill, one placeholder line replaces the level, name and description.
			if (skillType1 == SkillType.NONE) {
				var skill = ReversidText.CreateTF( FMT.MODEMIN_WHITE_36 );
				skill.width = 710;
				skill.height = 70;
				skill.text = "スキルはありません";
				skill.x = -168;
				skill.y = -217;
				cont.addChild( skill );
			} else {
				// スキルレベル
				var skillLV_Frac = SkillDisplayFactory.CreateSkillLvDenominator(skillID1, skillLVMax1);
				skillLV_Frac.x = (500-28);
				skillLV_Frac.y = -210;
				cont.addChild(skillLV_Frac);
				
				var skillLV_Num = SkillDisplayFactory.CreateSkillLv(skillID1, skillLV1, skillLVMax1, 35, 42);
				// Places the level number to the left of the denominator with a 5 gap; for example
				// 472 - 60 (fraction width) - 30 (number width) - 5 gives x = 377.
				skillLV_Num.x = (skillLV_Frac.x - skillLV_Frac.width) - skillLV_Num.width - 5;
				skillLV_Num.y = -217;
				cont.addChild(skillLV_Num);
				
				// スキルアイコン・名称
				var skillName = SkillDisplayFactory.CreateSkillNameAndIconForDetail(skillID1, 40, 36, 15);
				skillName.x = -176;
				skillName.y = -217;
				// _Destroy looks up this name to call Destroy on the skill name display.
				skillName.name = "skill_name_primary";
				cont.addChild(skillName);
				// スキル概要
				var layoutInfo = new SkillDescriptionLayoutInfo(description1);
				var skillDesc = ReversidText.CreateTF(layoutInfo.Format);
				skillDesc.width = 950;
				skillDesc.height = 200;
				skillDesc.x = -500 + 28;
				skillDesc.y = -157 + layoutInfo.OffsetY;
				skillDesc.multiline = true;
				skillDesc.text = description1;
				cont.addChild(skillDesc);
			}

			if (skillType2 == SkillType.NONE) {
				var skill = ReversidText.CreateTF( FMT.MODEMIN_WHITE_36 );
				skill.width = 710;
				skill.height = 70;
				skill.text = "スキルはありません";
				skill.x = -168;
				skill.y = 3;
				cont.addChild( skill );
			} else {
				// スキルレベル
				var skillLV_Frac = SkillDisplayFactory.CreateSkillLvDenominator(skillID2, skillLVMax2);
				skillLV_Frac.x = (500-28);
				skillLV_Frac.y = 10;
				cont.addChild(skillLV_Frac);
				
				var skillLV_Num = SkillDisplayFactory.CreateSkillLv(skillID2, skillLV2, skillLVMax2, 35, 42);
				skillLV_Num.x = (skillLV_Frac.x - skillLV_Frac.width) - skillLV_Num.width - 5;
				skillLV_Num.y = 3;
				cont.addChild(skillLV_Num);
				
				// スキルアイコン・名称
				var skillName = SkillDisplayFactory.CreateSkillNameAndIconForDetail(skillID2, 40, 36, 15);
				skillName.x = -176;
				skillName.y = 3;
				// Separate name from the first skill so _Destroy can find both displays.
				skillName.name = "skill_name_secondary";
				cont.addChild(skillName);
				// スキル概要
				var layoutInfo = new SkillDescriptionLayoutInfo(description2);
				var skillDesc = ReversidText.CreateTF(layoutInfo.Format);
				skillDesc.width = 950;
				skillDesc.height = 200;
				skillDesc.x = -500 + 28;
				// Same layout as the first skill, lowered by 220 (64 against -157).
				skillDesc.y = 64 + layoutInfo.OffsetY;
				skillDesc.multiline = true;
				skillDesc.text = description2;
				cont.addChild(skillDesc);
			}

			return cont;
		}
		#endregion

		/// <summary>
		/// 表示
		/// </summary>
		/// <returns>The show.</returns>
		public IEnumerator Show(float duration = 0.4f) {
			// Returns an empty routine when the panel is already fully shown; partway through a
			// fade, the fade starts over from alpha 0.
			if (this.visible == true && this.alpha >= 0.98f) {
				return Routine2.Empty();
			}

			if (showing != null) {
				showing.Stop();
			}
			// A duration of 0 switches on at once. Otherwise IsShow is set first, visible turns on
			// when the tween starts, and alpha eases from 0 to 1.
			showing = (ReversidUtils.IsEqualsDouble(duration, 0)) ? // 即切り替え
				Routine2.Serial(
					Routine2.Func(() => {
					IsShow = true;
					this.visible = true;
					this.alpha = 1;
				})) : // フェードイン
				Routine2.Serial(
					Routine2.Func(() => {
					IsShow = true;
				}),
					Routine2.Parallel(
						Tween.Create(0, 1, duration, 0, Easing.easeOutExpo)
						.OnStart(() => {
							this.visible = true;
						})
						.OnUpdate((v) => {
							this.alpha = v;
						})
						.ToRoutine()
					));
			// The routine is only returned; the caller has to run it for anything to happen.
			return showing;
		}
		
		/// <summary>
		/// 非表示
		/// </summary>
		/// <returns>The hide.</returns>
		public IEnumerator Hide() {
			if (showing != null) {
				showing.Stop();
			}
			Hide_internal();
			// The hide itself is instant; the single yield lets callers run Hide as a coroutine.
			yield return null;
		}
		/// <summary>
		/// 透明にして非表示状態にする処理
		/// Coroutineを使わず即切り替え
		/// </summary>
		private void Hide_internal() {
			IsShow = false;
			this.alpha = 0;
			this.visible = false;
		}
		
		/// <summary>
		/// 削除
		/// </summary>
		public static void Destroy() {
			if(instance != null) instance._Destroy();
		}
		/// <summary>
		/// 削除
		/// </summary>
		private void _Destroy() {
			if (showing != null) {
				showing.Stop();
			}
			IsShow = false;
			UniSWFUtils.RemoveFromDisplayList(this);
			// Iterates over a list copy of the values; null entries are skipped.
			cache.Values.ToList().ForEach(cont =>
			{
				if (cont == null) {
					return;
				}
				UniSWFUtils.DumpChildren(cont);
				var displayName = cont.getChildByName<Views.SkillNameDisplay>("skill_name_primary");
				if (displayName != null) {
					displayName.Destroy();
				}
				displayName = cont.getChildByName<Views.SkillNameDisplay>("skill_name_secondary");
				if (displayName != null) {
					displayName.Destroy();
				}
			});
			cache.Clear();
			cache_tribe.Clear();
			// Clearing the singleton makes the next Instance access construct a fresh panel with
			// empty caches.
			instance = null;
		}
	}
}
