/*
 * Builds the board-side presentation for placing a piece as IEnumerator routines composed with
 * Routine2 (Serial, Parallel, Then, Lazy, Func) for a caller to run. PutPiece_Begin takes the
 * piece and character from the battle's asset pool and stores them on the PresentationVisitor.
 * PutPiece_End, Substance, SetTrapByOpponent and HideParticles read visitor.Piece and
 * visitor.Chara from it. ShowATKDisp creates the visitor's shared ATKDisp on first use and only
 * shows it afterwards. Tribe and special-cell methods map a Tribe or Reason to a sound, a particle
 * and a floating display on the board cell.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Commands;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Presentations
{
	//===================================================================================
	/// <sumamry>
	/// [R] 本演出クラスは、View層のクラスやUnityAPIを使用し、
	/// 			静的型依存解決のみの盤上の演出を行う。
	/// </sumamry>
	public static partial class BattlePresentation
	{
        // アーリーガード表示
		private static IEnumerator GetProtectionPresentation(RoutingVisitor visitor, ModelVisitor modelVisitor)
		{
			// On the first turn, the auras of both sides play in parallel. On later turns only the
			// side whose turn it is gets one, and an empty invoked list becomes Routine2.Empty.
			if (modelVisitor.TurnCount == 1)
			{
				return Routine2.Parallel(new IEnumerator[] {
					(visitor.Invoked_2I_self.Count > 0) ? ProtectionAura(modelVisitor.IsPlayersTurn, modelVisitor.PlayersRegion, visitor.Invoked_2I_self) : Routine2.Empty()
				,	(visitor.Invoked_2I_opponent.Count > 0) ? ProtectionAura(!modelVisitor.IsPlayersTurn, modelVisitor.PlayersRegion, visitor.Invoked_2I_opponent) : Routine2.Empty()
				});
			}
			else
			{
				// そうじゃない場合
				return (visitor.Invoked_2I_self.Count > 0) ? ProtectionAura(modelVisitor.IsPlayersTurn, modelVisitor.PlayersRegion, visitor.Invoked_2I_self) : Routine2.Empty();
			}
		}

		public static IEnumerator PutPiece_Begin(ModelVisitor mVisitor, PresentationVisitor visitor, ICard card)
		{
			// The pool is looked up by battle ID plus the card's unique ID, so each placed card
			// gets its own piece and character instances.
			CharaAssetPool pool = BattleWarmup.RetrieveCharaAssetPool(mVisitor.Battle.BattleID, card.UqId);
		
			GamePiece piece = pool.Piece;
			GameChara chara = pool.Chara;
			
			visitor.Piece = piece;
			visitor.Chara = chara;
			
			// The character is registered for camera layout and attached to the cell at
			// visitor.Location, so later lookups of that cell find it.
			CameraWork.Instance.RegisterLayoutObj(chara);
			
			GameBoardView.Instance.GetCellByLocation(visitor.Location).Chara = chara;
			
			// LastShootVoice runs only when the lambda is invoked, so its HP and card checks read
			// the state at that time, not when PutPiece_Begin returns.
			return Routine2.Lazy(() => LastShootVoice(mVisitor, visitor, card.Id, card.CharacterVoice));
		}

		public static void CreateCharaDetail(GamePiece piece, ICard card, string detailID)
		{
			ISkillDef skill = card.Skill_Primary;
			ISkillDef skill2 = card.Skill_Secondary;
            
			// The card has to be an ImmutableCardModel, because UqId and CardType are read from
			// the cast result outside the try.
			ImmutableCardModel ic = card as ImmutableCardModel;
			string uqId = ic.UqId;

			// Any failure while attaching interaction or registering detail is logged and
			// swallowed, so placement continues without a detail panel.
			try
			{
				piece.AttachInteraction(detailID);
				
				// A missing primary or secondary skill gives the default value of each field's
				// type and an empty description, through SkillValue.
				CharaDetailPresentation.Register
				(
					detailID,
					card.Name_JP,
					ic.CardType,
					card.Tribe,
					
					SkillValue(skill, s => s.Type),
					SkillValue(skill, s => s.Id),
					SkillValue(skill, s => s.Level),
					SkillValue(skill, s => s.MaxLevel),
                
					skill == null ? string.Empty : skill.CompleteDescription,
					
					SkillValue(skill2, s => s.Type),
					SkillValue(skill2, s => s.Id),
					SkillValue(skill2, s => s.Level),
					SkillValue(skill2, s => s.MaxLevel),
					skill2 == null ? string.Empty : skill2.CompleteDescription
				);
			}
			catch (Exception ex)
			{
				Debug.LogError(string.Format("failed create CharaDetail since {0}", ex.Message));
			}
		}

		/// <summary>
		/// Returns default(T) for a null skill, so callers never dereference it: 0 for numeric
		/// fields, null for reference types.
		/// </summary>
		private static T SkillValue<T>(ISkillDef skill, Func<ISkillDef, T> getter)
		{
			return skill == null ? default(T) : getter(skill);
		}
		
		private static IEnumerator LastShootVoice(ModelVisitor mVisitor, PresentationVisitor visitor, string charaId, string voiceId)
		{
			// The last-shoot voice needs a rich-voice card, a non-PvP mode and opponent HP at or
			// below zero. It first sets HasLastShooting, then in first-play mode character "g809b"
			// gets its own audio event instead of the battle voice.
			if (mVisitor.Card.HasRichVoice && !ApplicationSettings.IsGameModePvP && mVisitor.Deck_opponent.CurrentHP <= 0)
			{
				return Routine2.Serial(new IEnumerator[] {
					Routine2.Func(() => visitor.HasLastShooting = true)
				,	(ApplicationSettings.IsGameModeFirstPlay && charaId == "g809b") ?
						Routine2.Func(() => AudioManager.PlayAudioEvent("g809b_onBoard")) :
						Routine2.Func(() => AudioUtils.PlayBattleVoice(voiceId, "lastShoot"))
				});
			}
			else
			{
				return Routine2.Empty();
			}
		}

		public static IEnumerator PutPiece_End(PresentationVisitor visitor, ModelVisitor mVisitor, ISkill skill)
		{
			// Picks the backstage UI of the side whose turn it is, whose pieces are unlocked
			// below.
			BackstagePresentation bs = mVisitor.IsPlayersTurn ?
				BackstagePresentation.PlayerBS : BackstagePresentation.EnemyBS;

			GamePiece piece = visitor.Piece;
			// The trap mark is shown only for a trap skill that is not dead.
			bool b = skill.IsTrap && (!skill.IsDead);
			// The piece is put at the primary skill's Location, not at visitor.Location.
			ILocation l = mVisitor.Card.Skill_Primary.Location;
			
			piece.SetTrapStatus(b, mVisitor.IsPlayersTurn);

			// Unlocking runs beside the placement sequence. That sequence puts the piece with a
			// sound (secret pieces use a different one), then the appear animation while icons and
			// clocks hide, and finally a cell FX keyed by skill.UqId for secret pieces only.
			return Routine2.Parallel(new IEnumerator[] {
				Routine2.Func(bs.BattleUI.UnLockPieces)
			,	Routine2.Serial(new IEnumerator[] {
					Routine2.Func(() =>
					{
						GameBoardView.Instance.PutPieceWithChara(l, piece);
						//サウンド
						AudioManager.PlayAudioEvent(piece.IsSecret ? "sfx_btl022" : "sfx_btl003");
					})
				,	Routine2.Parallel(new IEnumerator[] {
						GamePieceBehaviour.AppearPieceAnimationTask(piece)
					,	Routine2.Lazy(SkillIconLv.HideAll)
					,   Routine2.Func(() => ClockView.HideAll())
					})
					//罠の場合
				,	piece.IsSecret ? ParticleManager.Instance.ShowOnBoardFX("B_T1",GameBoardView.Instance.GetCellByLocation(l), Vector3.zero,new Vector3(1f,1f,1f),Quaternion.identity, skill.UqId) : Routine2.Empty()
				})
			});
		}

		//言葉通りだが、相手が置いた罠を避けた時の処理
		public static IEnumerator AvoidPlacedSkill(PresentationVisitor visitor, ISkill trap, ModelVisitor modelVisitor)
		{
			// Setting Invoked_3G makes Substance choose NORMAL mode instead of camera zoom for
			// this placement.
			visitor.Invoked_3G = true;
			return InvokeTrap(visitor, trap, modelVisitor, true);
		}

		public static IEnumerator ShowTribeCellBonus(PresentationVisitor visitor, ILocation location, Tribe tribe, float atkWithAuraBuff)
		{
			GameBoardCellView cellview = GameBoardView.Instance.GetCellByLocation(location);
			
			// Sound, ATK bonus count-up, label and particle all start together on the cell at
			// location.
			return Routine2.Parallel(new IEnumerator[] {
                Routine2.Func(() => AudioManager.PlayAudioEvent("sfx_btl031"))
			,	ShowTribeBonus(visitor, atkWithAuraBuff, tribe)
			,	ShowTribeBonusLabel(cellview, tribe, visitor.IsPlayersTurn)
			,	TribeBonusParticle(cellview.transform, tribe)
			});	
		}
		
		private static IEnumerator ShowTribeBonus(PresentationVisitor visitor, float baseAtk, Tribe tribe)
		{
			// The ATK display is shown while the multiplier is added, and Calc runs only after
			// both finish. A specific tribe uses TRIBE_CELL_BONUS, and Tribe.ALL uses
			// CHARA_BUFF_CELL_BONUS.
			return Routine2.Serial(new IEnumerator[] {
				Routine2.Parallel(new IEnumerator[] {
					ShowATKDisp(visitor, baseAtk)
				,	visitor.ATKDisp.AddMultiple(ExpressionType.BONUS, tribe != Tribe.ALL ? Battle.TRIBE_CELL_BONUS : Battle.CHARA_BUFF_CELL_BONUS)
				}),
				visitor.ATKDisp.Calc()
			});
		}
		
		private static IEnumerator ShowTribeBonusLabel(Component cellview, Tribe tribe, bool isPlayersTurn)
		{
			// The label's target is the HP bar of the side taking the turn, the enemy's when it is
			// not the player's turn.
			ISkillDisplay sd = SkillDisplayPresentation.CreateTribeCellBonus
			(
				cellview.gameObject,
				tribe,
				(!isPlayersTurn) ? EnemyUI.Instance.Hpbar : PlayerUI.Instance.Hpbar
			);
			
			// Show, hide, then destroy run strictly in order, so the display is gone once this
			// routine ends.
			return Routine2.Serial(new IEnumerator[] {
				sd.Show()
			,	sd.Hide()
			,	Routine2.Func(sd.Destroy)
			});
		}
		
		private static IEnumerator TribeBonusParticle(Transform parent, Tribe tribe)
		{
			// Only GOD, DEMON and DRAGON have a star-drop effect. Every other tribe resolves to
			// BattleEmbededResource.NONE.
			BattleEmbededResource assetId = tribe == Tribe.GOD ?
				BattleEmbededResource.GodStarDrop :
				(tribe == Tribe.DEMON ? BattleEmbededResource.DemonStarDrop :
					(tribe == Tribe.DRAGON ? BattleEmbededResource.DragonStarDrop : BattleEmbededResource.NONE)); 
			
			ParticleSystem particle = ResourceLoader.Instantiate<GameObject>(assetId).GetComponent<ParticleSystem>();
			
			particle.transform.parent = parent;
			// The particle is placed 2.5 units above the cell origin with no extra scale or
			// rotation.
			particle.transform.localPosition = new Vector3(0f, 2.5f, 0f);
			particle.transform.localScale = Vector3.one;
			particle.transform.localRotation = Quaternion.identity;
			
			// The effect is left to LifeTime with 3 seconds instead of being awaited here.
			LifeTime ltime = particle.gameObject.AddComponent<LifeTime>();
			ltime.Time = 3f;
			
			particle.Play();
			
			// Yields one frame and ends, so the caller does not wait for the particle to play out.
			yield return null;
		}
	
		public static IEnumerator ShowSpecialCellFX(PresentationVisitor visitor, ModelVisitor mVisitor, Reason reason)
		{
			// The label only validates the reason: any reason other than heal, damage A or damage
			// B throws before anything plays.
			string label = reason == Reason.HAS_CELL_HEAL ? "3H: 回復マス" :
				(reason == Reason.HAS_CELL_DMG_A ? "3H: ダメージマスA" :
					(reason == Reason.HAS_CELL_DMG_B ? "3H: ダメージマスB" : string.Empty));

			if (string.IsNullOrEmpty(label)) throw new Exception("invalid reason");
		
			// The effect plays on the cell at the head of FLines.
			GameBoardCellView cellview = GameBoardView.Instance.GetCellByLocation(mVisitor.FLines.Head.Location);
			// A heal cell shows Cell_HealToPoison on an undead turn and Cell_Heal otherwise. Both
			// damage cells show Cell_DMG.
			int value = reason == Reason.HAS_CELL_HEAL ? (mVisitor.IsUndeadTurn ? mVisitor.Cell_HealToPoison : mVisitor.Cell_Heal): mVisitor.Cell_DMG;
			
			return Routine2.Serial(new IEnumerator[] {
			   	Routine2.Func(() => AudioManager.PlayAudioEvent( reason == Reason.HAS_CELL_HEAL ? "sfx_btl031" : "sfx_btl032"))
			,	SpecialCellParticle(cellview.transform, reason)
			,	ShowSpecialCellDisp(cellview, reason, value, visitor.IsPlayersTurn, mVisitor.IsUndeadTurn)
			});
		}
		
		private static IEnumerator ShowSpecialCellDisp(Component cellview, Reason reason, int value, bool isPlayersTurn, bool isUndeadTurn)
		{
			string label =	reason == Reason.HAS_CELL_HEAL ? "CELL_HEAL" :
				(reason == Reason.HAS_CELL_DMG_A ? "CELL_DMG_A" : 
					(reason == Reason.HAS_CELL_DMG_B ? "CELL_DMG_B" : string.Empty));
			
			if (string.IsNullOrEmpty(label)) throw new Exception("invalid reason");
		
			// As with the tribe label, the display heads for the HP bar of the side taking the
			// turn.
			ISkillDisplay sd = SkillDisplayPresentation.CreateSpecialCellDisp
			(
				cellview.gameObject,
				label,
				value,
				(!isPlayersTurn) ? EnemyUI.Instance.Hpbar : PlayerUI.Instance.Hpbar
			);
			
			float pauseSec = 0.4f;
		
			// The display appears at once. After a 0.4 second pause a heal cell on an undead turn
			// converts to poison, and then the display moves to the HP bar.
			return Routine2.Parallel(new IEnumerator[] {
			//初期表示
			sd.Show()
		,	//少し待ってから
			Routine2.Then(pauseSec, new IEnumerator[] {
				//回復毒マス場合
				reason == Reason.HAS_CELL_HEAL && isUndeadTurn != false ? sd.HealToPoison() : Routine2.Empty()
			,	//戻り
				sd.GoToHPBar()
			})//Routine2.Then
			});//Routine2.Parallel
		}	

		private static IEnumerator SpecialCellParticle(Transform parent, Reason reason)
		{
			BattleEmbededResource label = reason == Reason.HAS_CELL_HEAL ? BattleEmbededResource.HealCell :
				(reason == Reason.HAS_CELL_DMG_A ? BattleEmbededResource.DmgACell :
					(reason == Reason.HAS_CELL_DMG_B ? BattleEmbededResource.DmgBCell : 0));
					
			// An unmatched reason maps to 0 and ends the routine without spawning a particle.
			if (label == 0) yield break;
			
			ParticleSystem particle = ResourceLoader.Instantiate<GameObject>(label).GetComponent<ParticleSystem>();
			
			particle.transform.parent = parent;
			particle.transform.localPosition = new Vector3(0f, 2.5f, 0f);
			particle.transform.localScale = Vector3.one;
			particle.transform.localRotation = Quaternion.identity;
			
			LifeTime ltime = particle.gameObject.AddComponent<LifeTime>();
			ltime.Time = 3f;
			
			particle.Play();
			
			yield return null;
		}
		
		public static IEnumerator CameraZoom(PresentationVisitor visitor, bool hasSkill)
		{
			// Zoom happens only with a skill, on the player's turn, and with rich effects on.
			// Every other case uses the no-skill camera move.
			bool willZoom = hasSkill && visitor.IsPlayersTurn && BattleAnimationScheduler.WithRichEffect;
			ILocation l = visitor.Location;
			
			GameBoardCellView cellview = GameBoardView.Instance.GetCellByLocation(l);
			
			return willZoom ? CamTask_WithSkill(visitor, cellview.transform.position) : CamTask_NoSkill();
		}

		private static IEnumerator CamTask_NoSkill()
		{
			return CameraWork.Instance.Zoom_For_NoSkill();
		}

		private static IEnumerator CamTask_WithSkill(PresentationVisitor visitor, Vector3 targetPiecePosition)
		{
			// Sliding out both UIs, hiding icons and hiding clocks run beside the zoom. Particles
			// are hidden before the camera starts moving to the piece.
			return Routine2.Parallel(new IEnumerator[] {
				UIPresentation.SlideOut(PlayerType.PLAYER_AND_OPPONENT)
			,	SkillIconLv.HideAll()
			,	Routine2.Func(() => ClockView.HideAll())
			,	Routine2.Serial(new IEnumerator[] {
					Routine2.Func(() => HideParticles(visitor))
				,	CameraWork.Instance.ZoomToFigure(targetPiecePosition)
				})
			});	
		}
		
		private static void HideParticles(PresentationVisitor visitor)
		{
			// Resets the character's local rotation to zero before the zoom.
			visitor.Chara.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
			
			foreach (var tg in GameObject.FindGameObjectsWithTag(Tags.BOARD_PARTICLE.ToString()))
			{
				tg.SetLayer(17);
			}
		}
	
		public static IEnumerator Substance(PresentationVisitor visitor, ModelVisitor mVisitor, bool skillInvoked, float atkWithAuraBuff)
		{
			ILocation l = visitor.Location;
			
			// An avoided trap (Invoked_3G) always gives NORMAL. Otherwise CAMERAZOOM is used only
			// when a skill was invoked.
			SubstanceMode mode = visitor.Invoked_3G ? SubstanceMode.NORMAL : 
				(skillInvoked ? SubstanceMode.CAMERAZOOM : SubstanceMode.NORMAL);
			
			// Two branches run together. One prepares the shot with the flip count, materializes
			// the character, flares the emphasized pieces and may play Prevent. The other shows
			// ATK after 0.5 seconds.
			return Routine2.Parallel(new IEnumerator[] {
			//ボード表示タスク.右パネル.攻撃力表示
				Routine2.Serial(new IEnumerator[] {
					Routine2.Func(() => visitor.Chara.PrepareShoot(visitor.Flist.Flips.Count))
				,	CharaSubstantialTask(visitor.Piece, visitor.Chara, l, mode)
				,	Routine2.Parallel
					(
						visitor.EmphasizedPieces.Select(p => p.ShowFrare())
					)
				,	Routine2.Lazy(() =>
					{
						// Prevent plays only for a placed poison skill that is not an aura and was
						// prevented. Being inside Lazy, the check reads the skill when this step
						// starts.
						return
							mVisitor.PlacedSkill.Type == SkillType.POISON && !mVisitor.PlacedSkill.IsAura && mVisitor.PlacedSkill.IsPrevented ?
							visitor.Piece.Prevent() :
							Routine2.Empty();
					})
				}),
				Routine2.Then(0.5f, new IEnumerator[] {
					Routine2.Parallel(new IEnumerator[] {
						ShowATKDisp(visitor, atkWithAuraBuff)
					,	Routine2.Lazy(() => mVisitor.IsPenetrating ? PenetrateEffect.Create(visitor.ATKDisp, mVisitor.IsPlayersTurn) : Routine2.Empty())
					})
				})
			});
		
		}
		
		///<summary>
		///相手が置いた罠の表示を同じくする
		///</summary>
		public static IEnumerator SetTrapByOpponent(PresentationVisitor visitor, float atkWithAuraBuff)
		{
			// Prepares the shot with only the fireball active, flares the emphasized pieces and
			// shows ATK. It reverts the fireball-only state three seconds later.
			return Routine2.Serial(new IEnumerator[] {
				Routine2.Func(() => PrepareTrapCharaShoot(visitor))
			,	Routine2.Parallel(visitor.EmphasizedPieces.Select(p => p.ShowFrare()))
			,	ShowATKDisp(visitor, atkWithAuraBuff)
			,	Routine2.Then(3f, new IEnumerator[] {
					Routine2.Func(visitor.Chara.Revert_ActiveOnlyFireBall)
				})
			});
		}
		
		private static void PrepareTrapCharaShoot(PresentationVisitor visitor)
		{
			visitor.Chara.PrepareShoot(visitor.Flist.Flips.Count);
			visitor.Chara.ActiveOnlyFireBall();
			visitor.Chara.ShowFireBall();
		}
		
		private static IEnumerator CharaSubstantialTask(GamePiece piece, GameChara chara, ILocation location, SubstanceMode mode, bool withFireBall = true)
		{
			var boardView = GameBoardView.Instance;
			
			return Routine2.Parallel(new IEnumerator[] {
				SkillIconLv.HideAll()
			,	Routine2.Func(() => ClockView.HideAll())
			,	Routine2.Func(() => boardView.AttachChara(location, chara, mode))
			,	CharaSubstance(piece, chara)
			,	Routine2.Func(() =>
				{
					// withFireBall defaults to true, so fireball display has to be turned off
					// explicitly.
					if (withFireBall) chara.ShowFireBall();
                    // Camera-zoom placement uses a different sound from normal placement.
                    AudioManager.PlayAudioEvent(mode == SubstanceMode.CAMERAZOOM ? "sfx_btl017" : "sfx_btl005");
				})	
            ,	Routine2.Lazy(LightsManager.ToDark)
			});
		}
		
		public static IEnumerator CharaSubstance(GamePiece piece, GameChara chara)
		{
			// Particles start at once, and after 0.15 seconds the piece's thumbnail is removed
			// while the character is shown.
			return Routine2.Parallel(new IEnumerator[] {
				Routine2.Func(() => chara.ShowParticles())
			,	Routine2.Then(0.15f, new IEnumerator[] {
					Routine2.Parallel(new IEnumerator[] {
						Routine2.Lazy(() => piece.GoneCharaThumb())
					,	Routine2.Lazy(() => chara.Show())
					})
				})
			});
		}

		private static IEnumerator ShowATKDisp(PresentationVisitor visitor, float atkWithAuraBuff, SkillType skillType = SkillType.UNKNOWN)
		{
			//ATKDispの生成はオンボード・スキル時
			if (visitor.ATKDisp == null)
			{
				var r = GetDisplayableRange(visitor);
				// The range is built from the turn and effect settings. atkWithAuraBuff sets the
				// starting value only here, at creation.
				visitor.ATKDisp = SkillDisplayPresentation.CreateATKDisplay(atkWithAuraBuff, skillType, visitor.IsPlayersTurn, r);

				if (skillType != SkillType.UNKNOWN)	visitor.ATKDisp.AddLabel(skillType);
			}
			
			// Once ATKDisp exists, later calls only show it again and ignore the atkWithAuraBuff
			// and skillType they are given.
			return visitor.ATKDisp.Show();
		}
		
		private static Rect? GetDisplayableRange(PresentationVisitor visitor)
		{
			// There is no range on the player's turn with rich effects. Otherwise the range spans
			// the full width from GuideRange.y down to the screen height: with a height of 1080
			// and y 200, that gives y 200 and height 880.
			return visitor.IsPlayersTurn && BattleAnimationScheduler.WithRichEffect ?
				(Rect?)null : new Rect(0f, EnemyUI.Instance.GuideRange.y, Screen.width, Screen.height - EnemyUI.Instance.GuideRange.y);
		}
		
		///<summary>
		///スキルの説明文表示
		///</summary>
		public static IEnumerator SkillFX(PresentationVisitor visitor, ModelVisitor mVisitor, ISkill skill, string charId, string voiceId)
		{
			// Appear particle, cut-in and effect text all start together.
			return Routine2.Parallel(new IEnumerator[] {
				SkillFXTask_Appear(mVisitor.Battle.BattleID, skill.SkillDef, visitor.Location, visitor.IsPlayersTurn)
			,	SkillCutin(skill.SkillDef, charId, voiceId, mVisitor, visitor)
			,	SkillEffextText(visitor, skill.SkillDef)
			});
		}
		
		private static IEnumerator SkillFXTask_Appear(int battleId, ISkillDef skill, ILocation location, bool isPlayersTurn)
		{
			// The appear particle plays only for a non-null skill on the player's turn.
			return skill != null && isPlayersTurn != false ?
				SkillPresentation.AppearParticle(battleId, skill, GameBoardView.Instance.GetCellByLocation(location)) : Routine2.Empty();
		}
	}
}
