/*
 * Shows a lazily created singleton overlay panel with a character's name, card-type icon and two
 * skill blocks, plus an optional second panel for a summoned character placed below it. Cache
 * builds a content container per uqid, and one for the summoned card when either skill is SUMMON,
 * and stores the tribe alongside it. InitializeWithCache then swaps those containers in as named
 * children and sets each background clip's frame from the tribe. Show fades the panel in through a
 * routine kept in showing, which Hide and Destroy stop. Destroy releases the cached skill-name
 * displays, clears both caches and drops the singleton.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.swf;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Views;
using UniLinq;

namespace BraleZo.ReversiD.Battles.Views
{
	public class CharaDetail : DisplayObjectContainer
	{
		/// <summary>
		/// Created by Instance and cleared by _Destroy, so the next access after Destroy builds a
		/// fresh panel and adds it to the overlay again.
		/// </summary>
		static CharaDetail instance;

		/// <summary>
		/// Two copies of the same clip: asset backs the main character and asset_summon the
		/// summoned one; each one's frame is chosen by casting a tribe to int.
		/// </summary>
		MovieClip asset, asset_summon;

		/// <summary>
		/// Kept so a later Show, Hide or Destroy can stop a fade that is still running.
		/// </summary>
		Routine2 showing;

		/// <summary>
		/// Both dictionaries are keyed by uqid and written together, because InitializeWithCache
		/// reads the container and the tribe for the same key.
		/// </summary>
		readonly Dictionary<string, DisplayObjectContainer> cache;
		readonly Dictionary<string, Tribe> cache_tribe;


		public CharaDetail()
		{
			asset = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_UI, "detail");
			asset_summon = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_UI, "detail");
			// With a summon shown, the main panel moves to -315 and this one sits at 275, so the
			// two stack vertically.
			asset_summon.y += 275F;
			asset_summon.visible = false;

			addChild(asset);
			addChild(asset_summon);

			// All child offsets in Initialize_internal are relative to this screen centre.
			x = Screen.width / 2;
			y = Screen.height / 2;

			cache = new Dictionary<string, DisplayObjectContainer>();
			cache_tribe = new Dictionary<string, Tribe>();

			Overlay2DCamera.AddToDisplayList(this, true, Layer.STAGE);
			Hide_internal();
		}

		public static CharaDetail Instance
		{
			get
			{
				if (instance == null) instance = new CharaDetail();
				return instance;
			}
		}

		public static bool IsShow
		{
			get;
			private set;
		}

		public void Cache(
			string uqid,
			string nameJP,
			int cardType,
			Tribe tribe,
			SkillType skillType1, string skillID1, int skillLV1, int skillLVMax1, string description1,
			SkillType skillType2, string skillID2, int skillLV2, int skillLVMax2, string description2
		)
		{
			// キャッシュ済みならば早期終了
			if (cache.ContainsKey(uqid)) return;

			// Because of the early return above, calling Cache again with the same uqid keeps the
			// first container and tribe even if the arguments differ.
			cache_tribe[uqid]
				= tribe;

			var cont
				= Initialize_internal(nameJP, cardType, skillType1, skillID1, skillLV1, skillLVMax1, description1,
						skillType2, skillID2, skillLV2, skillLVMax2, description2);
			cache[uqid] = cont;

			// サモンスキルがある時はそのサモンスキルも事前に生成しておく
			if (skillType1 == SkillType.SUMMON || skillType2 == SkillType.SUMMON)
			{
				// 召喚キャラのuqidを取得
				var summoned = SummonsRegistory.GetSummonedBySummonerUqId(uqid) as ReversiD.Models.ImmutableCardModel;
				// Without a summoned card of this model type, only the summoner's own entry is
				// cached.
				if (summoned == null) return;

				// A missing skill gets an empty description so Initialize_internal can still build
				// its text field.
				var exists_primary = summoned.Skill_Primary != null;
				var exists_secondary = summoned.Skill_Secondary != null;
				var summonedUqId = summoned.Id;


				// Unlike the summoner's entry, the summoned entry is overwritten on every call.
				cache_tribe[summonedUqId] = summoned.Tribe;

				var summonedCont
					= Initialize_internal(
						summoned.Name_JP, summoned.CardType,
						summoned.SkillType_Primary, summoned.SkillID_Primary, summoned.SkillLevel_Primary, summoned.MaxSkillLevel_Primary,
						exists_primary ? summoned.Skill_Primary.CompleteDescription : string.Empty,
						summoned.SkillType_Secondary, summoned.SkillID_Secondary, summoned.SkillLevel_Secondary, summoned.MaxSkillLevel_Secondary,
						exists_secondary ? summoned.Skill_Secondary.CompleteDescription : string.Empty
					);
				cache[summonedUqId] = summonedCont;

			}
		}

		/// <summary>
		/// Cache must have run for uqid and for its summoned card, because the summoned entry is
		/// indexed directly. Returns null and logs when uqid itself is not cached. It does not show
		/// the panel.
		/// </summary>
		public CharaDetail InitializeWithCache(string uqid)
		{
			// 召喚キャラであった場合
			var summoned = SummonsRegistory.GetSummonedBySummonerUqId(uqid);
			if (summoned == null)
			{
				asset_summon.visible = false;
				var summonedCont = getChildByName("summonedCharaContainer");
				if (summonedCont != null)
				{
					removeChild(summonedCont);
				}
				// asset.y must be set before UpdateContainer runs, since that copies asset.y onto
				// the new container.
				asset.y = 0F;
			}
			else
			{
				var summonedUqId = summoned.Id;
				UpdateContainer_Summon(cache[summonedUqId], cache_tribe[summonedUqId]);
				asset_summon.visible = true;
				asset.y = -315F;
			}

			if (!cache.ContainsKey(uqid))
			{
				Debug.LogError(string.Format("cache<<{0}>>'s not found", uqid));
				return null;
			}
			UpdateContainer(cache[uqid], cache_tribe[uqid]);
			return this;
		}

		/// <summary>
		/// Entries for summoned ids are kept here and only cleared by Destroy.
		/// </summary>
		public void RemoveCache(string uqid)
		{
			if (SummonsRegistory.IsSummonedId(uqid)) return;
			if (cache.ContainsKey(uqid)) cache.Remove(uqid);
			if (cache_tribe.ContainsKey(uqid)) cache_tribe.Remove(uqid);
		}

		/// <summary>
		/// Only one child named charaContainer exists at a time, and the previous one is removed
		/// before the new one is added. A null container becomes an empty one.
		/// </summary>
		void UpdateContainer(DisplayObjectContainer c, Tribe tribe)
		{
			// 古い container を除去
			DisplayObject oldContainer = getChildByName("charaContainer");
			if (oldContainer != null)
			{
				removeChild(oldContainer);
			}

			// charaContainer は dispose されているかも(self在処を参照)のでチェック
			var container = c ?? new DisplayObjectContainer();
			container.name = "charaContainer";
			container.y = asset.y;
			addChild(container);

			asset.gotoAndStop((int)tribe);
		}

		void UpdateContainer_Summon(DisplayObjectContainer c, Tribe tribe)
		{
			// 古い container を除去
			DisplayObject oldContainer = getChildByName("summonedCharaContainer");
			if (oldContainer != null)
			{
				removeChild(oldContainer);
			}

			// charaContainer は dispose されているかも(self在処を参照)のでチェック
			var container = c ?? new DisplayObjectContainer();
			container.name = "summonedCharaContainer";
			container.y = asset_summon.y;
			addChild(container);

			asset_summon.gotoAndStop((int)tribe);
		}

		/// <summary>
		/// Builds a fresh container that is not stored in the cache and leaves the panel hidden, so
		/// the caller must run Show.
		/// </summary>
		public CharaDetail Initialize(
			string nameJP,
			int cardType,
			Tribe tribe,
			SkillType skillType1, string skillID1, int skillLV1, int skillLVMax1, string description1,
			SkillType skillType2, string skillID2, int skillLV2, int skillLVMax2, string description2
		)
		{
			UpdateContainer(
				Initialize_internal(nameJP, cardType, skillType1, skillID1, skillLV1, skillLVMax1, description1, skillType2, skillID2, skillLV2, skillLVMax2, description2),
				tribe
			);
			Hide_internal();
			return this;
		}

		/// <summary>
		/// First-skill rows sit at y near -216 to -157 and second-skill rows at 3 to 64. A NONE
		/// skill gets a placeholder message instead of its level, name and description.
		/// </summary>
		static DisplayObjectContainer Initialize_internal(
			string nameJP,
			int cardType,
			SkillType skillType1, string skillID1, int skillLV1, int skillLVMax1, string description1,
			SkillType skillType2, string skillID2, int skillLV2, int skillLVMax2, string description2
		)
		{
			var cont = new DisplayObjectContainer();

			// テキカプ初期化
			var nameTF = ReversidText.CreateTF(FMT.MODEMIN_WHITE_48);
			var nameTF2 = ReversidText.CreateTF(FMT.MODEMIN_BLACK_48);

			// The black copy is added first and drawn 2 units lower, so it sits behind the white
			// name as a shadow.
			cont.addChild(nameTF2);
			cont.addChild(nameTF);

			nameTF.width
				= nameTF2.width
				= 710;
			nameTF.height
				= nameTF2.height
				= 60;

			nameTF2.x
				= nameTF.x
				= -398;

			nameTF.y = -334;
			nameTF2.y = nameTF.y + 2;

			nameTF.text
				= nameTF2.text
				= nameJP;

			// cardTypeIcon
			var cardTypeIcon = IconFactory.CardType(cardType);
			if (cardTypeIcon != null)
			{
				// Right-aligns the icon at x 485, so an icon 60 wide lands at 425.
				cardTypeIcon.x = 485 - cardTypeIcon.width;
				cardTypeIcon.y = -344;
				cont.addChild(cardTypeIcon);
			}

			// forbid if NONE
			if (skillType1 == SkillType.NONE)
			{
				// let you know
				var noneTF = ReversidText.CreateTF(FMT.MODEMIN_WHITE_36);
				noneTF.width = 710;
				noneTF.height = 70;
				noneTF.text = "スキルはありません";
				noneTF.x = -168;
				noneTF.y = -217;
				cont.addChild(noneTF);
			}
			else
			{
				var level_denominator1 = SkillDisplayFactory.CreateSkillLvDenominator(skillID1, skillLVMax1, 32.5F);
				level_denominator1.x = 472;
				level_denominator1.y = -210;
				cont.addChild(level_denominator1);

				// level
				var level1 = SkillDisplayFactory.CreateSkillLv(skillID1, skillLV1, skillLVMax1, 42, false);
				// Places the level to the left of the denominator with a 5 gap. For example, with
				// the denominator at 472 and 40 wide and a level 30 wide, the level lands at 397.
				level1.x = level_denominator1.x - level_denominator1.width - level1.width - 5;
				level1.y = -216;
				cont.addChild(level1);

				// name
				SkillDisplayFactory.CreateSkillNameAndIcon(skillID1, SkillNameDisplayStyle.LIST, (skill_name) =>
				{
					skill_name.x = -176;
					skill_name.y = -199;
					skill_name.name = "skill_name_primary";
					cont.addChild(skill_name);
				});

				// description
				var skillDescLayout1 = new SkillDescriptionLayoutInfo(description1);
				var desc_tf1 = ReversidText.CreateTF(skillDescLayout1.Format);
				desc_tf1.width = 950;
				desc_tf1.height = 200;
				desc_tf1.x = -472;
				desc_tf1.y = -157 + skillDescLayout1.OffsetY;
				desc_tf1.multiline = true;
				desc_tf1.text = description1;
				cont.addChild(desc_tf1);
			}

			// forbid if NONE
			if (skillType2 == SkillType.NONE)
			{
				// let you know
				var noneTF = ReversidText.CreateTF(FMT.MODEMIN_WHITE_36);
				noneTF.width = 710;
				noneTF.height = 70;
				noneTF.text = "スキルはありません";
				noneTF.x = -168;
				noneTF.y = 3;
				cont.addChild(noneTF);
			}
			else
			{
				var level_denominator2 = SkillDisplayFactory.CreateSkillLvDenominator(skillID2, skillLVMax2, 32.5F);
				level_denominator2.x = 472;
				level_denominator2.y = 10;
				cont.addChild(level_denominator2);

				// level
				var level2 = SkillDisplayFactory.CreateSkillLv(skillID2, skillLV2, skillLVMax2, 42, false);
				level2.x = level_denominator2.x - level_denominator2.width - level2.width - 5;
				level2.y = 4;
				cont.addChild(level2);

				// name
				SkillDisplayFactory.CreateSkillNameAndIcon(skillID2, SkillNameDisplayStyle.LIST, (skill_name) =>
				{
					skill_name.x = -176;
					skill_name.y = 19;
					skill_name.name = "skill_name_secondary";
					cont.addChild(skill_name);
				});

				// description
				var skillDescLayout2 = new SkillDescriptionLayoutInfo(description2);
				var desc_tf2 = ReversidText.CreateTF(skillDescLayout2.Format);
				desc_tf2.width = 950;
				desc_tf2.height = 200;
				desc_tf2.x = -472;
				desc_tf2.y = 64 + skillDescLayout2.OffsetY;
				desc_tf2.multiline = true;
				desc_tf2.text = description2;
				cont.addChild(desc_tf2);
			}

			return cont;
		}

		/// <summary>
		/// Returns an empty routine when the panel is already at least 98 percent opaque. Otherwise
		/// it stops any running fade. IsShow and visibility change only once the caller runs the
		/// returned routine, and the tween always restarts from alpha 0.
		/// </summary>
		public IEnumerator Show(float duration = 0.4F)
		{
			if (visible && alpha >= 0.98F) return Routine2.Empty();
			if (showing != null) showing.Stop();

			if (ReversidUtils.IsEqualsDouble(duration, 0d))
			{
				showing
					= Routine2.Serial(
						Routine2.Func(() =>
						{
							IsShow = true;
							visible = true;
							alpha = 1F;
						})
					);
			}
			else
			{
				showing
					= Routine2.Serial(
						Routine2.Func(() =>
						{
							IsShow = true;
						}),
						Routine2.Parallel(
							Tween.Create(0, 1, duration, 0F, Easing.easeOutExpo)
								.OnStart(() =>
								{
									visible = true;
								})
								.OnUpdate((v) =>
								{
									alpha = v;
								})
								.ToRoutine()
						)
					);
			}

			return showing;
		}

		/// <summary>
		/// Because this is an iterator, nothing is stopped or hidden until the caller starts
		/// enumerating it.
		/// </summary>
		public IEnumerator Hide()
		{
			if (showing != null) showing.Stop();

			Hide_internal();
			yield return null;
		}

		void Hide_internal()
		{
			IsShow = false;
			alpha = 0F;
			visible = false;
		}

		/// <summary>
		/// Does nothing if the panel was never created.
		/// </summary>
		public static void Destroy()
		{
			if (instance == null) return;
			instance._Destroy();
		}

		void _Destroy()
		{
			if (showing != null) showing.Stop();

			IsShow = false;

			UniSWFUtils.RemoveFromDisplayList(this);

			// Works on a snapshot of the values, skips null entries, and destroys the skill-name
			// displays found by the names set in Initialize_internal.
			cache.Values.ToList().ForEach(cont => {
				if (cont == null) return;
				cont.DumpChildren();

				// DisposeWithChildren 前にスキル名をDispose
				var skill_name1 = cont.getChildByName<SkillNameDisplay>("skill_name_primary");
				if (skill_name1 != null) skill_name1.Destroy();
				var skill_name2 = cont.getChildByName<SkillNameDisplay>("skill_name_secondary");
				if (skill_name2 != null) skill_name2.Destroy();

			});

			cache.Clear();
			cache_tribe.Clear();

			instance = null;
		}
	}
}
