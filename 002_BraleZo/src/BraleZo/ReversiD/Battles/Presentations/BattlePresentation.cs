/*
 * Builds the battle's on-screen presentation as coroutines. Each public static method takes the
 * visitors that carry turn state and returns an IEnumerator composed from Routine2 serial,
 * parallel, delayed and lazy steps, which the caller then runs. ModelVisitor supplies turn,
 * region, board and HP facts, and RoutingVisitor supplies the skills invoked in each phase.
 * PresentationVisitor holds the shared piece, chara and ATK display, plus the task lists that
 * later steps drain. Preparation calls such as PieceProtection, PieceCounter, CounterTrap,
 * ProtectionTrap and the Avoid methods only register routines on the visitor, so they must come
 * before CreateSkillDisplay, NormalATKTask, ShootAndFlip and RevertCamZoom play them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Presentations.Pieces;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.Battles.Presentations
{
	/// <summary>
	/// Holds no state of its own; everything shared lives in the visitors and in singletons such as
	/// GameBoardView, PlayerUI, EnemyUI and the two BackstagePresentation instances.
	/// </summary>
	public static class BattlePresentation
	{
		/// <summary>
		/// After updating the acting side's backstage, the buff display is cleared unless the
		/// player's region has an entered BUFF aura or state "2D" still has to run. The debuff
		/// display is cleared unless an invokable DEBUFF aura from the other region exists or state
		/// "2F" has to run. Each test is an OR evaluated before the conditional, so either
		/// condition alone keeps the display.
		/// </summary>
		public static IEnumerator UpdateBackStage (RoutingVisitor visitor, ModelVisitor mVisitor, Region turnRegion, Region playersRegion, List<ICard> entry)
		{
			// The player's backstage is picked only when the acting region equals the player's
			// region; every other case uses the enemy backstage.
			BackstagePresentation backstage = ( turnRegion == playersRegion ) ?
				BackstagePresentation.PlayerBS : BackstagePresentation.EnemyBS;
			// Charge effects for the entered cards are added only on the player's own turn; on the
			// opponent's turn that last step is empty.
			return Routine2.Serial (
				backstage.UpdateBackstage (mVisitor.Battle, turnRegion, entry, true),
				visitor.EntriedAura.Any (s => s.Region == playersRegion && s.Type == SkillType.BUFF)||visitor.StateMachine.GetState("2D").HasToBeExec(visitor,mVisitor) ? Routine2.Empty () : backstage.BackStageBuffClear (),
				visitor.EntriedAura.Any (s => s.Region != playersRegion && s.Type == SkillType.DEBUFF && s.CanInvoke (mVisitor, visitor))||visitor.StateMachine.GetState("2F").HasToBeExec(visitor,mVisitor) ? Routine2.Empty () : backstage.BackStageDebuffClear (),
				turnRegion != playersRegion ? Routine2.Empty () : ChargePresentation.AddChargeEffect (entry));
		}

		/// <summary>
		/// Plays one step per aura the backstage has not introduced yet, with auras already in
		/// IntroducedAuras removed by Except. Each step adds the backstage aura effect at once and
		/// the status icon 0.2 seconds later, and EndTime(0.6f) is set on every step, so three new
		/// auras give three 0.6-second steps in a row.
		/// </summary>
		public static IEnumerator AuraEffect (IEnumerable<ISkill> auras, PlayerType pType, Region playerRegion)
		{
			BackstagePresentation backstage = BackstagePresentation.GetBackStage (pType);
			return Routine2.Serial (
				from aura in auras.Except (backstage.IntroducedAuras)
				select Routine2.Parallel (
					backstage.AddAuraEffect (aura, 0.0f),
					Routine2.Then (0.2f, StatusIconPresentation.AddStatusIcon (aura, playerRegion, false)))
				.EndTime (0.6f));
		}

		/// <summary>
		/// An empty list gives an empty routine, so neither icon flashes nor the backstage buff
		/// animation run for a side with no buffs.
		/// </summary>
		private static IEnumerator BackStageBuffEffect (List<ISkill> buffSkills, Region playersRegion, PlayerType pType, IBackStage backstage)
		{
			if (buffSkills.Count == 0) return Routine2.Empty ();

			return Routine2.Parallel (
				Routine2.Func (() => {
				// The flashes are started as their own coroutine through
				// UnityUtils.StartCoroutine, so this parallel step does not wait for them; the
				// backstage buff animation begins 0.2 seconds after the step starts.
				UnityUtils.StartCoroutine(
						Routine2.Parallel(buffSkills.Select(s => 
							StatusIconPresentation.FlashStatusIcon(s, pType == PlayerType.PLAYER))));
			}),
			Routine2.Then (0.2f, BackStageBuff (pType, playersRegion))
			);
		}

		/// <summary>
		/// Any PlayerType other than PLAYER, including OPPONENT, selects the enemy backstage.
		/// </summary>
		private static IEnumerator BackStageBuff (PlayerType pType, Region playersRegion)
		{
			return pType == PlayerType.PLAYER ?
				BackstagePresentation.PlayerBS.BackStageBuff (playersRegion) : BackstagePresentation.EnemyBS.BackStageBuff (playersRegion);
		}

		public static IEnumerator ClockBombBuffEffect (ISkill skill, ModelVisitor mVisitor)
		{
			// Plays only while the model is traversing a clock bomb; otherwise nothing is shown or
			// added to the display list.
			if (!mVisitor.IsClockBombTraverse) return Routine2.Empty ();

			var display = SkillDisplayPresentation.CreateSkillDisplay (SkillDisplayType.NO_VALUE, skill, mVisitor) as global::BraleZo.ReversiD.Skills.SkillDisplay;

			// The display is cast with as, so a display that is not a SkillDisplay also ends here
			// with an empty routine.
			if (display == null) return Routine2.Empty ();

			UniSWFUtils.AddToDisplayList(display, true, Layer.OVERLAY);

			// For a skill whose UqId contains "smn", the method stops after the display has been
			// added to the overlay layer, and no show, hide or clock-view sequence is built.
			if(skill.UqId.Contains("smn"))
				return Routine2.Empty();

			var cellView = GameBoardView.Instance.GetCellByLocation (skill.Location);

			var fx = ParticleManager.GetFxIdBySkill(skill, mVisitor.TrapComboStatusManager);
			// Fires the cell's clock view, shows the display for 0.1 seconds before hiding and
			// destroying it, shows the board particle only for PENETRATE skills, and adds the
			// status icon. The clock view is destroyed only after all of these have finished.
			return Routine2.Serial (
				Routine2.Parallel (
					cellView.FireClockView(),
					Routine2.Serial(
						display.Show(),
						Routine2.Wait(0.1f),
						display.Hide(),
						Routine2.Func(display.Destroy)),
					skill.Type == SkillType.PENETRATE ? ParticleManager.Instance.ShowOnBoardFX (fx, cellView, Vector3.zero, Vector3.one, Quaternion.identity, skill.UqId) : Routine2.Empty(),
					StatusIconPresentation.AddStatusIcon (skill, mVisitor.PlayersRegion, true)
				),
				Routine2.Func(() => cellView.DestroyClockView ())
			);
		}

		/// <summary>
		/// Debuff counterpart of BackStageBuffEffect: an empty list plays nothing, the icon flashes
		/// run detached, and the backstage debuff animation follows 0.2 seconds later.
		/// </summary>
		public static IEnumerator BackStageDebuffEffect (List<ISkill> debuffs, PlayerType pType)
		{
			if (debuffs.Count == 0) return Routine2.Empty ();

			return Routine2.Parallel (
				Routine2.Func(() => {
				UnityUtils.StartCoroutine(
					Routine2.Parallel(debuffs.Select(s =>
					StatusIconPresentation.FlashStatusIcon(s, pType == PlayerType.PLAYER))));
						}),
				Routine2.Then (0.2f, BackStageDeBuff(pType))
			);
		}

		private static IEnumerator BackStageDeBuff (PlayerType pType)
		{
			return pType == PlayerType.PLAYER ? BackstagePresentation.PlayerBS.BackStageDeBuff () : BackstagePresentation.EnemyBS.BackStageDeBuff ();
		}

		/// <summary>
		/// Locks every piece of the acting side's backstage except the one whose uqid the model
		/// forces to be entered, and plays the seal sound. A 2-second wait follows only on the
		/// enemy's turn.
		/// </summary>
		static IEnumerator BackStageLock (ModelVisitor mVisitor)
		{
			var backStage = mVisitor.IsPlayersTurn ? BackstagePresentation.PlayerBS : BackstagePresentation.EnemyBS;
			return Routine2.Serial (
				Routine2.Func (() => {
					backStage.BattleUI.LockPiecesExcept (mVisitor.ForceEntrieUqID, true);
					
					//【SE】封印発動時
					AudioManager.PlayAudioEvent ("sfx_btl026");
				}),
				mVisitor.IsPlayersTurn ? Routine2.Empty () : Routine2.Wait (2.0f));
		}

		/// <summary>
		/// bsPieces starts as an empty list and is replaced when the first step runs. The Lazy step
		/// after it is built at that point, so it sees the acting side's backstage pieces as they
		/// are then, not at call time.
		/// </summary>
		public static IEnumerator AvoidPoisonAura (ISkill skill, ModelVisitor mVisitor)
		{
			IList<IBackStagePiece> bsPieces = new List<IBackStagePiece> ();
			return Routine2.Serial (
				Routine2.Func (() => {
					// The player's backstage pieces are used on the player's turn, the enemy's
					// otherwise.
					bsPieces = mVisitor.IsPlayersTurn ?
				PlayerUI.Instance.BackStagePieces : EnemyUI.Instance.BackStagePieces;
				}),
				Routine2.Lazy (() =>
									Routine2.Parallel (
										mVisitor.TurnCount <= 2 ? Routine2.Empty () :
										Routine2.Parallel (
		                                    Routine2.Func (() => {
					// The sound and the trap-style invoke display play only from turn 3 on
					// (TurnCount above 2). Preventing the backstage pieces whose primary skill
					// uqid matches an invoked avoid skill happens on every turn.
					AudioManager.PlayAudioEvent ("sfx_btl025");
				}),
		                                    SkillInvokeEffect (skill, mVisitor)),
						Routine2.Parallel (
							from p in bsPieces
							where mVisitor.InvokedAvoidSkills.Any (s => p.SkillUqId_Primary == s.UqId)
							select p.Prevent ()
						)
					)
				)
			);
		}
		
		/// <summary>
		/// The trap display and the skill's status icon flash start together. The display is held
		/// for 2 seconds after both finish, then hidden and destroyed. The icon is the player's
		/// when it is the player's turn.
		/// </summary>
		public static IEnumerator SkillInvokeEffect (ISkill skill, ModelVisitor mVisitor)
		{
			var skillDisp = SkillDisplayPresentation.CreateTrapDisplay(skill, mVisitor);
			return Routine2.Serial(
				Routine2.Parallel(
					skillDisp.Show(),
					StatusIconPresentation.FlashStatusIcon(skill, mVisitor.IsPlayersTurn)
				),
				Routine2.Wait(2.0f),
				skillDisp.Hide(),
				Routine2.Func(skillDisp.Destroy)
					);
		}

		/// <summary>
		/// Merges the buffs invoked in 2C, 2D and the 2D clock bomb into one list, and the opponent
		/// debuffs of 2E and 2F into another. A null phase list counts as empty, so when nothing
		/// was invoked both presentations reduce to empty routines.
		/// </summary>
		public static IEnumerator AllBackStageEffects (RoutingVisitor visitor, ModelVisitor mVisitor)
		{
			// Concat followed by ToList builds new lists, so the RoutingVisitor's own lists are
			// never modified here.
			var buffSkills = visitor.Invoked_2C ?? new List<ISkill> ();
			
			if (visitor.Invoked_2D != null)
				buffSkills = buffSkills.Concat (visitor.Invoked_2D).ToList ();
			
			if (visitor.Invoked_2D_Clockbomb != null)
				buffSkills = buffSkills.Concat (visitor.Invoked_2D_Clockbomb).ToList ();
			
			var opponentDebuffSkills = visitor.Invoked_2E ?? new List<ISkill> ();
			
			if (visitor.Invoked_2F != null)
				opponentDebuffSkills = opponentDebuffSkills.Concat (visitor.Invoked_2F).ToList ();
			
			// The order is fixed: curse, buffs, debuffs, charge flash, backstage lock (only when
			// 2G holds at least one skill), then the confusion update.
			return Routine2.Serial (
				CursePresentation.CurseEffect (visitor, mVisitor),
				GetBuffPresentation (buffSkills, visitor, mVisitor),
				GetDebuffPresentation (opponentDebuffSkills, visitor, mVisitor),
				ChargePresentation.FlashAll(mVisitor.TurnCount, mVisitor.IsPlayersTurn),
				visitor.Invoked_2G != null && visitor.Invoked_2G.Count > 0 ? BackStageLock(mVisitor) : Routine2.Empty(),
				ConfusePresentation.UpdateConfuseEffect(mVisitor)
			);
		}

		/// <summary>
		/// Reduced sequence that plays only the curse effect and the charge flash, with no buff,
		/// debuff, lock or confusion steps.
		/// </summary>
		public static IEnumerator AllBackStageEffects_Path (RoutingVisitor visitor, ModelVisitor mVisitor)
		{
			return Routine2.Serial (
				CursePresentation.CurseEffect (visitor, mVisitor),
                ChargePresentation.FlashAll(mVisitor.TurnCount, mVisitor.IsPlayersTurn)
			);
		}

		static IEnumerator GetBuffPresentation (List<ISkill> invokeSkills, RoutingVisitor visitor, ModelVisitor mVisitor)
		{
			// No invoked buffs means nothing plays, and the turn-1 aura tracing below is skipped
			// as well.
			if (invokeSkills.Count == 0) return Routine2.Empty ();
			
			
			//初手でチャージ・オーラ持ちがいれば、バックステージに召喚済みの駒がいるかトレースする
			if (mVisitor.TurnCount == 1) {
				// Collects every entered BUFF aura of either region; the next line keeps those of
				// the side that is not acting.
				var opponentBuffAuraSkill = visitor.EntriedAura
				.Where (aura => aura.IsAura && aura.Type == SkillType.BUFF);
				var friendBuffAuraSkill = opponentBuffAuraSkill.Where (aura => aura.Region == BattleUtils.InvertRegion (mVisitor.TurnRegion)).ToList ();

				// On turn 1 the invoked skills always go to the player's backstage, whichever side
				// is acting, and the opponent's backstage plays the matching auras. Both run at
				// the same time.
				return Routine2.Parallel (
					BackStageBuffEffect (invokeSkills, mVisitor.PlayersRegion,  PlayerType.PLAYER, mVisitor.Deck_self.BackStage),

					BackStageBuffEffect (friendBuffAuraSkill, mVisitor.PlayersRegion, PlayerType.OPPONENT, mVisitor.Deck_opponent.BackStage)
				);
			}

			// From turn 2 on, only the acting side's backstage plays, using that side's deck
			// backstage.
			return BackStageBuffEffect (invokeSkills, mVisitor.PlayersRegion, mVisitor.IsPlayersTurn ? PlayerType.PLAYER : PlayerType.OPPONENT, mVisitor.IsPlayersTurn ? mVisitor.Deck_self.BackStage : mVisitor.Deck_opponent.BackStage );

		}

		static IEnumerator GetDebuffPresentation (List<ISkill> invokedOpponentDebuffs, RoutingVisitor visitor, ModelVisitor mVisitor)
		{

			// The invoked opponent debuffs are shown on the acting side's backstage, and an empty
			// list yields an empty routine.
			var result = BackStageDebuffEffect (invokedOpponentDebuffs, mVisitor.IsPlayersTurn ? PlayerType.PLAYER : PlayerType.OPPONENT
			);

			// Only on turn 1 during the player's turn are the opponent's debuff auras also played;
			// in every other case this part is empty.
			var add = mVisitor.TurnCount == 1 && mVisitor.IsPlayersTurn ?
				BackStageDebuffEffect (Debuffs_to_opponent (visitor, mVisitor), PlayerType.OPPONENT) :
				Routine2.Empty ();

			return Routine2.Parallel (result,add);
		}

		/// <summary>
		/// Keeps entered auras whose Id contains "DBF_A" followed by a digit. Regex.IsMatch is not
		/// anchored, so "X_DBF_A2" matches but "DBF_B1" does not. The result is then limited to the
		/// acting region.
		/// </summary>
		static List<ISkill> Debuffs_to_opponent (RoutingVisitor visitor, ModelVisitor mVisitor)
		{
			var playerTurnDebuffAura = visitor.EntriedAura
				.Where (aura => Regex.IsMatch(aura.Id, "DBF_A\\d"));

			var opponentDebuffAura = playerTurnDebuffAura.Where (aura => aura.Region == mVisitor.TurnRegion).ToList ();
			
			return opponentDebuffAura;
		}


		#region ---- PutPiece関連 演出 ----

		public static IEnumerator PutPiece_Begin (ModelVisitor mVisitor, PresentationVisitor visitor, ICard card)
		{
			// The piece and chara come from the pool prepared for this battle and card uqid; they
			// are not created here.
			var pool = BattleWarmup.RetrieveCharaAssetPool(mVisitor.Battle.BattleID,card.UqId);

			var piece = pool.Piece;
			var chara = pool.Chara;

			// Stored on the visitor so that Substance, PutPiece_End, ShootAndFlip and the combo
			// and revert steps use the same objects.
			visitor.Piece = piece;
			visitor.Chara = chara;
			
			// These registrations happen when PutPiece_Begin is called, not when the returned
			// routine runs.
			CameraWork.Instance.RegisterLayoutObj(chara);
			
			GameBoardView.Instance.GetCellByLocation (visitor.Location).Chara = chara;
			
			// Lazy defers the last-shot check, so the opponent's HP is read when the routine
			// actually runs.
			return Routine2.Lazy(()=>LastShootVoice(mVisitor, visitor, card.Id, card.CharacterVoice));
		}

		/// <summary>
		/// Gameピースのクリック時のキャラ詳細生成
		/// </summary>
		/// <param name="piece">Piece.</param>
		/// <param name="card">Card.</param>
		public static void CreateCharaDetail (GamePiece piece, ICard card, string detailID)
		{
			// The skill slots are read once up front; either may be null and is handled below.
			var skill_pri = card.Skill_Primary;
			var skill_sec = card.Skill_Secondary;
			var card_imutable = card as ImmutableCardModel;
			// AttachInteraction runs before Register. If Register throws, for example because the
			// card is not an ImmutableCardModel and card_imutable is null, the interaction is
			// already attached and only the error is logged.
			try {
				piece.AttachInteraction (detailID);

				// Each field of a missing skill falls back to UNKNOWN, an empty string or 0, so a
				// card with no secondary skill still registers.
				CharaDetailPresentation.Register (detailID,
					card.Name_JP,
					card_imutable.CardType,
					card.Tribe,
					skill_pri == null ? SkillType.UNKNOWN : skill_pri.Type,
					skill_pri == null ? string.Empty : skill_pri.Id,
					skill_pri == null ? 0 : skill_pri.Level,
					skill_pri == null ? 0 : skill_pri.MaxLevel,
					skill_pri == null ? string.Empty : skill_pri.CompleteDescription,
					skill_sec == null ? SkillType.UNKNOWN : skill_sec.Type,
					skill_sec == null ? string.Empty : skill_sec.Id,
					skill_sec == null ? 0 : skill_sec.Level,
					skill_sec == null ? 0 : skill_sec.MaxLevel,
					skill_sec == null ? string.Empty : skill_sec.CompleteDescription);
			} catch (Exception e) {
				Debug.LogError (string.Format ("failed create CharaDetail since {0}", e.Message));
			}
		}

		static IEnumerator LastShootVoice (ModelVisitor mVisitor, PresentationVisitor visitor, string charaId, string voiceId)
		{
			// The nested conditionals play something only for a rich-voice card, outside PvP, and
			// when the opponent's current HP is 0 or below. Then HasLastShooting is set, which
			// later silences PlaySkillVoice. Either the first-play audio event for chara "g809b"
			// or the chara's lastShoot voice plays.
			return mVisitor.Card.HasRichVoice ? !ApplicationSettings.IsGameModePvP ? mVisitor.Deck_opponent.CurrentHP <= 0 ? Routine2.Serial(

				Routine2.Func( ()=>visitor.HasLastShooting = true ),
				ApplicationSettings.IsGameModeFirstPlay && charaId == "g809b" ?
					Routine2.Func(() => AudioManager.PlayAudioEvent("g809b_onBoard")) :
					Routine2.Func( () => { 
						AudioUtils.PlayBattleVoice(voiceId, "lastShoot");})

				) : Routine2.Empty () : Routine2.Empty () : Routine2.Empty ();
		}

		public static IEnumerator PutPiece_End (PresentationVisitor visitor, ModelVisitor mVisitor, ISkill skill)
		{
			// The acting side's backstage is the one unlocked in parallel with the placement.
			var backStage = mVisitor.IsPlayersTurn ? BackstagePresentation.PlayerBS : BackstagePresentation.EnemyBS;

			var piece = visitor.Piece;

			bool isPieceWithSecret = skill.IsTrap && !skill.IsDead;

			// The placement location comes from the model's current card primary skill, not from
			// visitor.Location.
			var location = mVisitor.Card.Skill_Primary.Location;

			// Marks the piece as secret only when the skill is a trap that is not dead; the sound
			// and trap particle below branch on piece.IsSecret.
			piece.SetTrapStatus (isPieceWithSecret, mVisitor.IsPlayersTurn);

            // Placing the piece, showing the selected-cell marker and playing the sound come
            // first. Then the appear animation runs while level icons and clock views are hidden,
            // followed by the trap particle for secret pieces, hiding the marker, and hiding the
            // confusion effect.
            return Routine2.Parallel (
				Routine2.Func (backStage.BattleUI.UnLockPieces),
				Routine2.Serial (
					Routine2.Func (
						() => {
                            GameBoardView.Instance.PutPieceWithChara (location, piece);
							SelectedCellPresentation.ChangeLocation (location);
							SelectedCellPresentation.Show ();
                            AudioManager.PlayAudioEvent(piece.IsSecret ? "sfx_btl022" : "sfx_btl003");
						}),
					Routine2.Parallel (
						GamePieceBehaviour.AppearPieceAnimationTask(piece),
						Routine2.Lazy (SkillIconLv.HideAll),
						Routine2.Func (AbstractClockView.HideAll)),
					piece.IsSecret ? 
						ParticleManager.Instance.ShowOnBoardFX("B_T1", GameBoardView.Instance.GetCellByLocation(location), Vector3.zero, new Vector3(1,1,1),Quaternion.identity,skill.UqId):
						Routine2.Empty(),
					Routine2.Func (SelectedCellPresentation.Hide),
					ConfusePresentation.HideConfusionEffect()
				)
			);
		}

		#endregion

		/// <summary>
		/// Invoked_3G is set before the trap routine is built; Substance reads it to force the
		/// no-zoom mode. Passing true makes InvokeTrap queue its cleanup on TearDownTask.
		/// </summary>
		public static IEnumerator AvoidPlacedSkill (PresentationVisitor visitor, ISkill trap, ModelVisitor modelVisitor)
		{
			visitor.Invoked_3G = true;
			return InvokeTrap(visitor, trap, modelVisitor, true);
		}

		/// <summary>
		/// The sound, the ATK multiplier, the tribe label over the cell and the tribe particle all
		/// start together.
		/// </summary>
		public static IEnumerator ShowTribeCellBonus (PresentationVisitor visitor, ILocation location, Tribe tribe, float atkWithAuraBuff)
		{
			var cellview = GameBoardView.Instance.GetCellByLocation (location);
			return Routine2.Parallel (
				Routine2.Func (() => {
					AudioManager.PlayAudioEvent ("sfx_btl031");
				}),
				ShowTribeBonus (visitor, atkWithAuraBuff, tribe),
				ShowTribeBonusLabel (cellview, tribe, visitor.IsPlayersTurn),
				TribeBonusParticle (cellview.transform, tribe)
			);
		}


		/// <summary>
		/// Ensures the ATK display exists and shows it while adding a bonus multiplier, then
		/// recalculates it. Tribe.ALL uses CHARA_BUFF_CELL_BONUS and every other tribe uses
		/// TRIBE_CELL_BONUS.
		/// </summary>
		static IEnumerator ShowTribeBonus (PresentationVisitor visitor, float baseAtk, Tribe tribe)
		{

			return Routine2.Serial (
				Routine2.Parallel (
					ShowATKDisp (visitor,baseAtk),
					visitor.ATKDisp.AddMultiple (ExpressionType.BONUS, tribe == Tribe.ALL ? Battle.CHARA_BUFF_CELL_BONUS : Battle.TRIBE_CELL_BONUS)
				),
				visitor.ATKDisp.Calc ()
			);
		}

		static IEnumerator ShowTribeBonusLabel (Component cellview, Tribe tribe, bool isPlayersTurn)
		{
			// The label targets the acting side's HP bar: the player's on the player's turn, the
			// enemy's otherwise. It is then shown, hidden and destroyed in that order.
			var disp = SkillDisplayPresentation.CreateTribeCellBonus (cellview.gameObject, tribe, isPlayersTurn ? PlayerUI.Instance.Hpbar : EnemyUI.Instance.Hpbar);
			return Routine2.Serial (
				disp.Show (),
				disp.Hide (),
				Routine2.Func (disp.Destroy)
			);
		}

		static IEnumerator TribeBonusParticle (Transform parent, Tribe tribe)
		{
			BattleEmbededResource assetId;
			// GOD, DEMON and DRAGON each have their own particle; every other tribe shares
			// BonusTribeOthers.
			switch (tribe) {
			case Tribe.GOD:
				assetId = BattleEmbededResource.BonusTribeGod;
				break;
			case Tribe.DEMON:
				assetId = BattleEmbededResource.BonusTribeDemon;
				break;
			case Tribe.DRAGON:
				assetId = BattleEmbededResource.BonusTribeDragon;
				break;
			default:
				assetId = BattleEmbededResource.BonusTribeOthers;
				break;
			}
			var particle = BattleEmbededResourceLoader.
				Instantiate<GameObject>(assetId).
				GetComponent<ParticleSystem> ();

			// The particle is parented to the cell 2.5 units above it, with unit scale and no
			// rotation. A LifeTime component with Time 3 is attached, and the routine ends one
			// frame after Play without waiting for the particle.
			particle.transform.parent = parent;
			particle.transform.localPosition = new Vector3 (0, 2.5f, 0);
			particle.transform.localScale = Vector3.one;
			particle.transform.localRotation = Quaternion.identity;

			var ltime = particle.gameObject.AddComponent<LifeTime> ();

			ltime.Time = 3;
			particle.Play ();
			yield return null;

		}

		/// <summary>
		/// マスによる表示(回復・ダメージ・無回復・バリア無効)
		/// </summary>
		public static IEnumerator ShowSpecialCellFX (PresentationVisitor visitor, ModelVisitor mVisitor, Reason reason)
		{
			// Only the four cell reasons are accepted; any other reason throws before anything
			// plays.
			var assetId = reason == Reason.HAS_CELL_HEAL ? "3H: 回復マス" :
				reason == Reason.HAS_CELL_DMG_A ? "3H: ダメージマスA" :
			reason == Reason.HAS_CELL_DMG_B ? "3H: ダメージマスB" : 
			reason == Reason.HAS_CELL_SAVOID ? "3H: 封印マス" : string.Empty;
			
			if (string.IsNullOrEmpty (assetId)) throw new Exception ("invalid reason");
			
			// The effect is placed at the cell of the head of the model's flip lines.
			var cellview = GameBoardView.Instance.GetCellByLocation (mVisitor.FLines.Head.Location);

			// Heal cells show the heal-to-poison amount when the turn is undead before the attack
			// and the plain heal amount otherwise. Seal cells show 0, and both damage cells show
			// Cell_DMG.
			var value = reason == Reason.HAS_CELL_HEAL ? (mVisitor.IsUndeadTurn_BeforeATK ? mVisitor.Cell_HealToPoison : mVisitor.Cell_Heal) : 
				reason == Reason.HAS_CELL_SAVOID ? 0 : mVisitor.Cell_DMG;

			return Routine2.Serial (
				Routine2.Func (() => {
					AudioManager.PlayAudioEvent (reason == Reason.HAS_CELL_HEAL ? "sfx_btl031" : "sfx_btl032");
				}),
				SpecialCellParticle (cellview.transform, reason),
				 ShowSpecialCellDisp (mVisitor, cellview, reason, value, visitor.IsPlayersTurn, mVisitor.IsUndeadTurn_BeforeATK)
			);
		}

		/// <summary>
		/// Seal cells show the display and hide it after 0.6 seconds. The other cells wait 0.4
		/// seconds after showing, then run the heal-to-poison switch (heal cells in undead turns
		/// only) and the fly to the HP bar of the acting side.
		/// </summary>
		static IEnumerator ShowSpecialCellDisp (ModelVisitor mVisitor, Component cellview, Reason reason, int value, bool isPlayersTurn, bool isUndeadTurn)
		{
			var assetId = reason == Reason.HAS_CELL_HEAL ? "CELL_HEAL" : 
				reason == Reason.HAS_CELL_DMG_A ? "CELL_DMG_A" :
			reason == Reason.HAS_CELL_DMG_B ? "CELL_DMG_B" : 
			reason == Reason.HAS_CELL_SAVOID ? "CELL_SAVOID" : string.Empty;
			if (string.IsNullOrEmpty (assetId)) throw new Exception ("invalid reason");

			var disp = SkillDisplayPresentation.CreateSpecialCellDisp (cellview.gameObject, assetId, value, isPlayersTurn ? PlayerUI.Instance.Hpbar : EnemyUI.Instance.Hpbar); 

			return Routine2.Parallel (
				disp.Show (),
				reason == Reason.HAS_CELL_SAVOID ? Routine2.Then(0.6f,disp.Hide()) :
				Routine2.Then (0.4f,
					reason == Reason.HAS_CELL_HEAL && isUndeadTurn ? disp.HealToPoison () : Routine2.Empty (),
					((IHpBarEffector)disp).GoToHPBar (mVisitor.TurnCount, 0))
			);
		}

		static IEnumerator SpecialCellParticle (Transform parent, Reason reason)
		{
			BattleEmbededResource assetId;

			// Any reason other than the four cells maps to NONE, and the routine ends without
			// spawning a particle.
			switch (reason) {
			case Reason.HAS_CELL_HEAL:
				assetId = BattleEmbededResource.CellHeal;
				break;
			case Reason.HAS_CELL_DMG_A:
				assetId = BattleEmbededResource.CellDamageA;
				break;
			case Reason.HAS_CELL_DMG_B:
				assetId = BattleEmbededResource.CellDamageB;
				break;
			case Reason.HAS_CELL_SAVOID:
				assetId = BattleEmbededResource.CellSavoid;
				break;
			default:
				assetId = BattleEmbededResource.NONE;
				break;
			}

			if (assetId == BattleEmbededResource.NONE) yield break;

			var particle = BattleEmbededResourceLoader.
	       	Instantiate<GameObject> (assetId).
		        GetComponent<ParticleSystem> ();
			// Placed like the tribe particle: 2.5 units above the cell, with a LifeTime of 3, and
			// the routine yields one frame after Play.
			particle.transform.parent = parent;
			particle.transform.localPosition = new Vector3 (0, 2.5f, 0);
			particle.transform.localScale = Vector3.one;
			particle.transform.localRotation = Quaternion.identity;
			
			var ltime = particle.gameObject.AddComponent<LifeTime> ();
			
			ltime.Time = 3;
			particle.Play ();
			yield return null;
		}

		public static IEnumerator CameraZoom (PresentationVisitor visitor, bool hasSkill)
		{
			// The zoom to the figure is used only when a skill exists, it is the player's turn and
			// rich effects are on; every other case takes the plain no-skill zoom.
			var skill = hasSkill && visitor.IsPlayersTurn && BattleAnimationScheduler.WithRichEffect;
			var location = visitor.Location;
			var cellview = GameBoardView.Instance.GetCellByLocation (location);

			return skill ? CamTask_WithSkill (visitor, cellview.transform.position) : CamTask_NoSkill ();
		}

		static IEnumerator CamTask_NoSkill ()
		{
			return CameraWork.Instance.Zoom_For_NoSkill ();
		}

		/// <summary>
		/// Slides both UIs out and hides level icons and clock views. In parallel, it resets the
		/// chara and moves the board particles, then zooms to the piece position.
		/// </summary>
		static IEnumerator CamTask_WithSkill (PresentationVisitor visitor, Vector3 targetPiecePosition)
		{
			return Routine2.Parallel (
				UIPresentation.SlideOut (PlayerType.PLAYER_AND_OPPONENT, false),
				SkillIconLv.HideAll (),
				Routine2.Func (AbstractClockView.HideAll),
				Routine2.Serial (
					Routine2.Func (() => HideParticles (visitor)),
					CameraWork.Instance.ZoomToFigure (targetPiecePosition)));

		}

		/// <summary>
		/// Resets the chara's rotation and moves every object tagged as a board particle to layer
		/// 17. CamRevertTask sets them back to layer 15 after the camera reverts.
		/// </summary>
		static void HideParticles (PresentationVisitor visitor)
		{
			visitor.Chara.transform.localRotation = Quaternion.Euler(new Vector3(0,0,0));

			var paricles = GameObject.FindGameObjectsWithTag(Common.Tags.BOARD_PARTICLE.ToString());
			foreach( var p in paricles)
			{
				p.SetLayer(17);
			}
		}

		public static IEnumerator Substance (PresentationVisitor visitor, ModelVisitor mVisitor, bool skillInvoked, float atkWithAuraBuff)
		{
			var location = visitor.Location;

			// The zoom mode is chosen only when a skill was invoked and no placed-skill avoid has
			// set Invoked_3G.
			var mode = visitor.Invoked_3G ? SubstanceMode.WITHOUT_CAMERAZOOM : (skillInvoked ? SubstanceMode.CAMERAZOOM : SubstanceMode.WITHOUT_CAMERAZOOM);			

			// One branch prepares the shot for the number of flips, materializes the chara, then
			// flashes the emphasized pieces. In parallel, after 0.5 seconds, the ATK display
			// appears, along with the penetrate effect when the model is penetrating.
			return Routine2.Parallel (
				Routine2.Serial (
					Routine2.Func (() => visitor.Chara.PrepareShoot (visitor.Flist.Flips.Count)),
					CharaSubstantialTask (visitor.Piece, visitor.Chara, location, mode),
					Routine2.Parallel (				//強調されているコマの光演出
						from p in visitor.EmphasizedPieces
						select p.ShowFrare ()
					),
					Routine2.Lazy(()=>{
						// The check runs lazily, so the placed skill's prevented state is read
						// when this step is reached. Only a non-aura POISON skill that is
						// prevented plays the piece's Prevent.
						if(mVisitor.PlacedSkill.Type==SkillType.POISON && !mVisitor.PlacedSkill.IsAura && mVisitor.PlacedSkill.IsPrevented){
							return visitor.Piece.Prevent();
						}else{
							return Routine2.Empty();
						}
					})
				),
				Routine2.Then (0.5f,
					Routine2.Parallel (
						ShowATKDisp (visitor,atkWithAuraBuff),
						Routine2.Lazy(()=>{
							// Also lazy, so ATKDisp, created by ShowATKDisp in the same parallel
							// group, is taken as it is when this step runs.
							return mVisitor.IsPenetrating ? PenetrateEffect.Create(visitor.ATKDisp,mVisitor.IsPlayersTurn) : Routine2.Empty();
						})
					)
				)
			);
		}

		/// <summary>
		/// Used for an opponent's trap: the chara shoots only its fireball, the emphasized pieces
		/// flash, the ATK display shows, and 3 seconds later the fireball-only state is reverted.
		/// </summary>
		public static IEnumerator SetTrapByOpponent (PresentationVisitor visitor, float atkWithAuraBuff)
		{
			return Routine2.Serial (
				Routine2.Func (() => PrepareTrapCharaShoot(visitor)),
				Routine2.Parallel (				//強調されているコマの光演出
					from p in visitor.EmphasizedPieces
					select p.ShowFrare ()
				),
				ShowATKDisp (visitor,atkWithAuraBuff),
				Routine2.Then(3f,
					Routine2.Func (visitor.Chara.Revert_ActiveOnlyFireBall)
				)
			);
		}
		

		static void PrepareTrapCharaShoot (PresentationVisitor visitor)
		{
			// The first fireball is shown directly, because this path does not go through
			// CharaSubstantialTask.
			visitor.Chara.PrepareShoot (visitor.Flist.Flips.Count);			
			visitor.Chara.ActiveOnlyFireBall();
			visitor.Chara.ShowFireBall(0, true);
		}

		/// <summary>
		/// Attaches the chara to the cell in the given mode, materializes it and, unless
		/// withFireBall is false (as InvokeTrap passes), shows its first fireball. The zoom mode
		/// picks its own sound, and the lights are switched to dark lazily.
		/// </summary>
		static IEnumerator CharaSubstantialTask (GamePiece piece, GameChara chara, ILocation location, SubstanceMode mode, bool withFireBall = true)
		{
			var boardView = GameBoardView.Instance;
			return Routine2.Parallel (
				SkillIconLv.HideAll (),
				Routine2.Func (AbstractClockView.HideAll),
				Routine2.Func (() => {
				boardView.AttachChara (location, chara, mode);
			}),
			CharaSubstance (piece, chara),
			Routine2.Func (() => {
				if (withFireBall) chara.ShowFireBall (0, true);
				AudioManager.PlayAudioEvent (mode == SubstanceMode.CAMERAZOOM ? "sfx_btl017" : "sfx_btl005");
			}),
			Routine2.Lazy (LightsManager.ToDark));
		}

		/// <summary>
		/// The particles start at once; 0.15 seconds later the piece thumbnail goes and the chara
		/// shows. Both calls are lazy, so they are made only when that point is reached.
		/// </summary>
		public static IEnumerator CharaSubstance (GamePiece piece, GameChara chara)
		{
			return Routine2.Parallel (
				chara.ShowParticles (),
				Routine2.Then (0.15f,
					Routine2.Parallel (
						Routine2.Lazy (piece.GoneCharaThumb),
						Routine2.Lazy (chara.Show))));
		}

		static IEnumerator ShowATKDisp (PresentationVisitor visitor, float atkWithAuraBuff, SkillType skillType = SkillType.UNKNOWN)
		{
			// The ATK display is created once per visitor. Later calls reuse it and ignore
			// atkWithAuraBuff and skillType, so the first caller fixes the starting value.
			if(visitor.ATKDisp==null){
				var atkDisplayRange = GetDisplayableRange(visitor);
				visitor.ATKDisp = SkillDisplayPresentation.CreateATKDisplay (atkWithAuraBuff, skillType, visitor.IsPlayersTurn, atkDisplayRange);
				//発動のラベルを先に表示しておく
				if(skillType != SkillType.UNKNOWN){
					visitor.ATKDisp.AddLabel(skillType);
				}
			}
			return visitor.ATKDisp.Show ();
		}

		/// <summary>
		/// Null means no limit, used on the player's rich-effect turn. Otherwise the rect runs from
		/// the enemy guide's y down to the screen bottom across the full width; a 1080-pixel-high
		/// screen with guide y 200 gives (0, 200, width, 880).
		/// </summary>
		static Rect? GetDisplayableRange(PresentationVisitor visitor){
			return visitor.IsPlayersTurn && BattleAnimationScheduler.WithRichEffect ? (Rect?)null : new Rect (0, EnemyUI.Instance.GuideRange.y, Screen.width, Screen.height - EnemyUI.Instance.GuideRange.y);
		}
			
		public static IEnumerator SkillFX (PresentationVisitor visitor, ModelVisitor mVisitor, ISkill skill, string charId, string voiceId)
		{
			// The appear particle, the cut-in and the effect text for the skill's definition all
			// start together.
			return Routine2.Parallel (
				SkillFXTask_Appear (mVisitor.Battle.BattleID,skill.SkillDef, visitor.Location, visitor.IsPlayersTurn),
				SkillCutin(skill.SkillDef, charId, voiceId, mVisitor, visitor),
				SkillEffextText(visitor, skill.SkillDef)
			);			
		}

		static IEnumerator SkillFXTask_Appear (int battleId, ISkillDef skill, ILocation location, bool isPlayersTurn)
		{
			// The appear particle plays only on the player's turn and only when a definition
			// exists.
			return skill != null && isPlayersTurn ?
				SkillPresentation.AppearParticle (battleId,skill,GameBoardView.Instance.GetCellByLocation (location)) : Routine2.Empty ();
		}
		
		static IEnumerator SkillCutin(ISkillDef skill, string charId, string voiceId, ModelVisitor mVisitor, PresentationVisitor visitor) {
			// On the player's turn this plays the full cut-in with rich effects or the mini cut-in
			// without, plus the voice for rich-voice cards. On the opponent's turn, traps play
			// nothing, and other skills play the mini cut-in plus the voice. Afterwards the appear
			// cut-in runs only on the player's rich-effect turn.
			return Routine2.Serial (
				Routine2.Parallel (
					mVisitor.IsPlayersTurn ?
						Routine2.Parallel (
					BattleAnimationScheduler.WithRichEffect ? SkillPresentation.CreateCutIn (skill) : MiniSkillCutin (skill),
					!mVisitor.Card.HasRichVoice ? Routine2.Empty () : Routine2.Lazy (() => PlaySkillVoice (charId, voiceId, visitor))) :
						skill.IsTrap ? Routine2.Empty () : Routine2.Parallel (
					MiniSkillCutin (skill),
					!mVisitor.Card.HasRichVoice ? Routine2.Empty () : Routine2.Lazy (() => PlaySkillVoice (charId, voiceId, visitor)))
					),
				mVisitor.IsPlayersTurn && BattleAnimationScheduler.WithRichEffect ? SkillPresentation.AppearCutIn(skill) : Routine2.Empty()				
			);
		}
		
		static IEnumerator PlaySkillVoice(string charId, string voiceId, PresentationVisitor visitor ) {
				// Evaluated lazily, so HasLastShooting and HasComboVoice, set by LastShootVoice
				// and CountUpComboCount, are read when the voice would play. Either flag, or the
				// first-play "g809b" case, suppresses the skill voice.
				return Routine2.Lazy (()=>
				(ApplicationSettings.IsGameModeFirstPlay && charId == "g809b") ||
				visitor.HasLastShooting||visitor.HasComboVoice ? Routine2.Empty () :
				                            Routine2.Func (() => 
				{ 
					AudioUtils.PlayBattleVoice(voiceId, "skill");
				})
			);
		}

		static IEnumerator MiniSkillCutin (ISkillDef skill)
		{
			// The serial routine starts empty. DisplayMiniSkillName fills it when the first step
			// runs, so the display is created at play time and the filled routine plays right
			// after.
			var lazy = Routine2.Serial (
				new IEnumerator[]{ });
			return Routine2.Serial (
				Routine2.Func (() => DisplayMiniSkillName (lazy, skill)),
				lazy);
		}

		static void DisplayMiniSkillName (Routine2 lazy, ISkillDef skill)
		{
			// The display is placed at the skill's own cell. Show is added, followed 0.5 seconds
			// later by Hide and Destroy.
			var cellGameObject = GameBoardView.Instance.GetCellByLocation (skill.Location).gameObject;
			var disp = SkillDisplayPresentation.CreateMiniSkillCutin (cellGameObject, skill.Id);
			lazy.Add (disp.Show ());
			lazy.Add (Routine2.Then (0.5f, 
				               disp.Hide (),
				               Routine2.Func (disp.Destroy)));
		}

		static IEnumerator SkillEffextText (PresentationVisitor visitor, ISkillDef skill)
		{
			// The text is skipped for opponent traps, auras, BUFF, EXPAND_HP, and PENETRATE skills
			// whose clock type is not CLOCK_BOMB. Every other skill shows its effect text on the
			// ATK display. BUFF never reaches the call, so its last argument is always false.
			return skill.IsTrap && !visitor.IsPlayersTurn ||
				skill.IsAura || (skill.Type == SkillType.BUFF) || (skill.Type == SkillType.PENETRATE && SkillUtils.GetClockSkillType(skill) != ClockViewType.CLOCK_BOMB) || skill.Type == SkillType.EXPAND_HP
					? Routine2.Empty ()
					: visitor.ATKDisp.ShowSkillEffectText (skill.Id, skill.Type,skill.Type == SkillType.BUFF);
		}

		public static IEnumerator BuffDisplay (PresentationVisitor visitor, ModelVisitor mVisitor, float bonus, ISkill skill)
		{
			// Built lazily so EnhancedATKInBackStage is read when the step runs, after earlier
			// buffs have changed it.
			return Routine2.Lazy (() => {
				var useEnhance = (skill.Type == SkillType.PENETRATE || skill.Type == SkillType.BUFF);
				var oldatk = Mathf.RoundToInt(mVisitor.EnhancedATKInBackStage);
				// The multiplier is shown only for PENETRATE or BUFF skills whose rounded value
				// grows. Old ATK 100 with bonus 1.2 gives 100 < 120, so it is added; bonus 1.0 or
				// an old ATK of 0 adds nothing.
				var isEnhance = useEnhance && oldatk < Mathf.RoundToInt(oldatk * bonus);

				var ufdisp = visitor.ATKDisp;

				// The text and multiplier step gets EndTime(0.5f) before the display recalculates
				// its value.
				return Routine2.Serial (
					Routine2.Parallel (visitor.ATKDisp.ShowSkillEffectText (skill.Id, skill.Type, isEnhance),
					isEnhance?ufdisp.AddMultiple(ExpressionType.BONUS, bonus):Routine2.Empty()).EndTime(0.5f),
					ufdisp.Calc ()
				);
			});
		}

		public static IEnumerator ExpandHP (PresentationVisitor visitor, ModelVisitor mVisitor, ISkill skill)
		{
			return Routine2.Lazy (() => DispExpandedHP (visitor, mVisitor, skill));
		}

		static IEnumerator DispExpandedHP (PresentationVisitor visitor, ModelVisitor mVisitor, ISkill skill)
		{
			var oldatkDisp = visitor.ATKDisp;
			var hpbar = mVisitor.IsPlayersTurn ? PlayerUI.Instance.Hpbar : EnemyUI.Instance.Hpbar;

			// The skill's Method must be a ByTotalHP; its Value is the HP multiplier.
			float bonusmultiple = ((skill.Method as Skills.ByTotalHP).Value());
			
			// Derives the pre-bonus HP from the value stored under the uqid joined with IsPrimary.
			// With enhanced 300 and multiplier 1.5, 300 - 300/1.5 = 100 is subtracted, giving hp
			// 200. The HP bar then grows by round(200 * 1.5) - 200 = 100.
			var enhcedValue =  mVisitor.EffectToValue[skill.UqId + skill.IsPrimary];
			var subhpbytotalhp = enhcedValue - enhcedValue / bonusmultiple;
			var hp = Mathf.RoundToInt (enhcedValue - subhpbytotalhp);
			
			var atkDisplayRange = GetDisplayableRange(visitor);
			// A pooled ATK display shows the HP; it is returned to the pool only after it has been
			// hidden at the end.
			var hpDisp = BattleObjectPool.ATKDispPool.New();
			hpDisp.Initialize(SkillType.EXPAND_HP, hp, hpbar, false, atkDisplayRange);

			//↓この演出をhpの合計値に増やしていく演出
			return Routine2.Serial (
				Routine2.Parallel (
					oldatkDisp.Hide(),
					hpDisp.Show (),
					hpDisp.ShowSkillEffectText (skill.Id, skill.Type, true),
					hpDisp.AddMultiple (ExpressionType.BONUS, bonusmultiple)).EndTime(0.5f),
				Routine2.Parallel (
					hpDisp.Calc (),
					hpbar.ExpandTotalHP (Mathf.RoundToInt (hp * bonusmultiple) - hp),
					Routine2.Func(()=>AudioManager.PlayAudioEvent("sfx_btl028"))
				).EndTime(0.7f),
				hpDisp.Hide(),
				Routine2.Func(()=>{ 
					BattleObjectPool.ATKDispPool.Return(hpDisp);
				})
			);
		}

		public static IEnumerator AvoidAuras (ModelVisitor mVisitor, RoutingVisitor visitor)
		{
			// Uses the UI of the side that is not acting, since the avoided skills belong to that
			// side.
			var battleUI = mVisitor.IsPlayersTurn ? (IBattleUI)EnemyUI.Instance : PlayerUI.Instance;

			// Each invoked avoid skill that has a backstage piece there is prevented permanently,
			// and skills without a piece are skipped. Their status icons are removed, and the
			// protection display is dropped if no active protection remains.
			return Routine2.Parallel (
				Routine2.Parallel (
					from s in mVisitor.InvokedAvoidSkills
					let p = battleUI.GetBackStagePieceBySkillUqId (s.UqId)
					where p != null
					select p.EternalPrevent ()),
				StatusIconPresentation.RemoveStatusIcons (mVisitor.InvokedAvoidSkills),
				BattlePresentation.RemoveProtectionEffects (visitor,	mVisitor, !mVisitor.IsPlayersTurn));
		}

		public static IEnumerator Combo (PresentationVisitor visitor, ISkill combo, ModelVisitor mVisitor)
		{
			var boardView = GameBoardView.Instance;
			var location = combo.Location;
			// The cell view is taken now, so the hide after 1.1 seconds targets the piece and
			// chara at the combo location as they are when Combo is called.
			var cellview = boardView.GetCellByLocation (location);
			return Routine2.Parallel (
				ShowComboChara (visitor, location, boardView, mVisitor.Card.HasRichVoice),
				ShowComboSkill (visitor, combo, mVisitor),
				StatusIconPresentation.AddStatusIcon (combo, mVisitor.PlayersRegion, false),
				Routine2.Then (
					1.1f, 
					HideComboChara (cellview.Piece, cellview.Chara)
				)
			);
		}

		static IEnumerator ShowComboChara (PresentationVisitor visitor, ILocation location, GameBoardView boardView, bool hasRichVoice)
		{
			// The acting chara and the combo cell's chara and piece are captured now; only the
			// animation is deferred.
			var chara = visitor.Chara;
			var cellview = boardView.GetCellByLocation (location);
			var chara_combo = cellview.Chara;
			var piece_combo = cellview.Piece;
			
			return Routine2.Lazy (()=>ShowComboCharaInternal(visitor, location, boardView, chara, chara_combo, piece_combo, hasRichVoice));
		}

		static IEnumerator ShowComboCharaInternal (
			PresentationVisitor visitor, ILocation location, GameBoardView boardView, 
			GameChara chara, GameChara chara_combo, GamePiece piece_combo,
			bool hasRichVoice)
		{		
				// Fades the acting chara to 0.25 and moves it to the midpoint between both charas
				// at height 2.6, facing the combo chara; charas at x 0 and x 4 give x 2.
				chara.Transparent = 0.25f;
				boardView.AttachChara (location, chara_combo, SubstanceMode.CAMERAZOOM);

				var dist = Vector3.Distance (chara_combo.transform.position, chara.transform.position);
				var moveTo = chara_combo.transform.position - chara.transform.position;
				moveTo *= 0.5f;
				moveTo += chara.transform.position;
				moveTo.y = 2.6f;
				
				var look = Quaternion.LookRotation (chara_combo.transform.position - chara.transform.position);
				
				// The line move, the combo count and sound, the combo chara's voice when it has
				// one, the camera combo shot on the player's rich-effect turn and the combo
				// chara's show all start together.
				return Routine2.Parallel (
						chara.Line(chara_combo.transform,moveTo,look,dist,visitor.IsPlayersTurn),
						Routine2.Func (() => {
							CountUpComboCount(visitor);
						}),
						Routine2.Func (()=>{
							if(piece_combo.HasRichVoice)
								AudioUtils.PlayBattleVoice(piece_combo.VoiceId, "combo");
							
						}),
						//ComboChara通常演出
						visitor.IsPlayersTurn && BattleAnimationScheduler.WithRichEffect ? 
							CameraWork.Instance.Combo (chara.transform.position, chara_combo.transform.position) : 
							Routine2.Empty (),
						
						Routine2.Lazy(chara_combo.Show)
				);
		}

		static void CountUpComboCount(PresentationVisitor visitor){
			// Setting HasComboVoice silences later skill voices in PlaySkillVoice. The incremented
			// count picks the combo sound, so the first combo uses count 1.
			visitor.HasComboVoice = true;
			visitor.ComboCount += 1;
			AudioManager.PlayAudioEvent(SE.GetComboSE(visitor.ComboCount));
		}

		static IEnumerator ShowComboSkill (PresentationVisitor visitor, ISkill skill, ModelVisitor mVisitor)
		{
			
			var skill_def = skill.SkillDef;
			
			// The voice id is read from the card on the model cell at the skill's location, and is
			// null when that cell has no card. The definition Id is passed where SkillCutin
			// expects a chara id, and PlaySkillVoice compares it with "g809b".
			var char_cell = mVisitor.Board.GetCellByLocation(skill_def.Location);
			var char_card = char_cell.Card;

			var charaVoice = char_card == null ? null : char_card.CharacterVoice;

			return Routine2.Parallel (
				SkillFXTask_Appear (mVisitor.Battle.BattleID,skill_def, skill_def.Location, visitor.IsPlayersTurn),
				SkillCutin (skill_def, skill_def.Id, charaVoice, mVisitor, visitor),
				SkillEffextText (visitor, skill_def)
			);
		}
		
		static IEnumerator HideComboChara(GamePiece piece,GameChara chara_combo){
			// Returns the combo piece's thumbnail and hides the combo chara without disabling it.
			return Routine2.Parallel(                               
			                         piece.BackCharaThumb (SubstanceMode.CAMERAZOOM),             
			                         Routine2.Lazy(()=>chara_combo.Hide(false)));
		}

		public static IEnumerator RevertCamZoom (PresentationVisitor visitor, ISkill invokedAt4C)
		{
			// The lazy parallel routine starts empty and gets a 0.4-second fade-in of the ATK
			// display added only if its alpha is below 1 when the Func runs. The Func is listed
			// before it, so the routine is filled before it plays.
			var lazy = Routine2.Parallel ();
			var animeTo4C = invokedAt4C != null;
			// The camera is reverted only when zoomed. The chara returns to a thumbnail in zoom
			// mode when a 4C skill was invoked and in no-zoom mode otherwise. The trap avoid tasks
			// play alongside, and emphasized pieces hide their flares after all of this.
			return Routine2.Serial (
				Routine2.Parallel (
					CameraWork.Instance.IsZoom ? CamRevertTask () : Routine2.Empty (),
					RevertCharaSubstantial (visitor.Piece, visitor.Chara, 
					                        animeTo4C ? SubstanceMode.CAMERAZOOM : 
					                        SubstanceMode.WITHOUT_CAMERAZOOM),
						Routine2.Func(()=>{
							var disp = visitor.ATKDisp;
							if(disp.alpha<1.0f){
								lazy.Add(
									Tween.Create (disp.alpha, 1.0f, 0.4f, 0.0f, Easing.easeInOutExpo
									)
									.OnStart (() => disp.visible = true)
							        .OnUpdate (v => disp.alpha = v)
							        .ToRoutine ());
							}
						}),
						lazy,
					visitor.AvoidTask_Trap
				),
				Routine2.Parallel (				//強調されているコマの光演出
					from p in visitor.EmphasizedPieces
					select p.HideFrare ()
				)
			);
		}

		static IEnumerator CamRevertTask ()
		{
			// After the camera reverts, board particles go back to layer 15 from the layer
			// HideParticles set.
			return Routine2.Serial (
				CameraWork.Instance.Revert (),
				Routine2.Func (() => {
					GameObject[] paricles = GameObject.FindGameObjectsWithTag(Common.Tags.BOARD_PARTICLE.ToString());
					foreach( var p in paricles)
					{
						p.SetLayer(15);
					}
				})
			);
		}

		static IEnumerator RevertCharaSubstantial (GamePiece piece, GameChara chara, SubstanceMode mode, bool disableAfterCharaHidding = false)
		{
			// Hide is lazy, so it is called when this step runs. disableAfterCharaHidding is true
			// only when InvokeTrap calls this.
			return Routine2.Parallel (
				piece.BackCharaThumb (mode),
				Routine2.Lazy (() => chara.Hide (disableAfterCharaHidding))
			);
		}


		/// <summary>
		/// *** Avoid Prepare ***
		/// </summary>
		/// <returns>The combo skill.</returns>
		/// <param name="mVisitor">M visitor.</param>
		/// <param name="pVisitor">P visitor.</param>
		/// <param name="avoid">Avoid.</param>
		public static IEnumerator AvoidComboSkill (ModelVisitor mVisitor, PresentationVisitor pVisitor, ISkill avoid)
		{
			// Nothing is registered if no filled board cell holds the avoided skill's location.
			// Otherwise, when the returned step runs, it adds to AvoidTask the avoid particle and,
			// 0.6 seconds later, the piece's permanent prevent. ShootAndFlip starts AvoidTask 0.2
			// seconds after the last shot.
			var targetCell = GetCellWithAvoidedSkill (mVisitor, avoid);
			return targetCell != null
				? Routine2.Func (() => {
					pVisitor.AvoidTask.Add (AvoidEffect (targetCell.Piece.Body, targetCell.Piece.EternalPrevent (), mVisitor.TurnRegion));
				})
				: Routine2.Empty ();
		}

		/// <summary>
		/// 毒を封印する演出(A1)
		/// </summary>
		/// <returns>The poison skill.</returns>
		/// <param name="mVisitor">M visitor.</param>
		/// <param name="pVisitor">P visitor.</param>
		/// <param name="avoid">Avoid.</param>
		public static IEnumerator AvoidPoisonSkill (ModelVisitor mVisitor, PresentationVisitor pVisitor, ISkill avoid)
		{
			// Registers the same way on AvoidTask. The action 0.6 seconds in destroys the cell's
			// board particle and clock view, and the skill's status icon is removed alongside.
			var targetCell = GetCellWithAvoidedSkill (mVisitor, avoid);
			return targetCell != null
                ? Routine2.Func (() => {
					pVisitor.AvoidTask.Add (
						Routine2.Parallel (
							AvoidEffect (
								targetCell.Piece.Body,
							    Routine2.Func (() => {
                                    ParticleManager.Instance.DestroyBoardParticle(new Location(targetCell.Col, targetCell.Row));
                                    targetCell.DestroyClockView();
								}),
								mVisitor.TurnRegion),
						    StatusIconPresentation.RemoveStatusIcon (avoid)
						)
					);
				})
				: Routine2.Empty ();
		}

		public static IEnumerator AvoidTrap (ModelVisitor mVisitor, PresentationVisitor pVisitor, ISkill avoid)
		{
			var targetCell = GetCellWithAvoidedSkill (mVisitor, avoid);
			// Registers on AvoidTask_Trap, which RevertCamZoom plays, rather than on AvoidTask.
			return targetCell != null
				? Routine2.Func (() => {
					pVisitor.AvoidTask_Trap.Add (
						Routine2.Parallel (
							AvoidEffect (
								targetCell.Piece.Body,
								Routine2.Func (() => {
									ParticleManager.Instance.DestroyBoardParticle(new Location(targetCell.Col, targetCell.Row));
                                    // The trap mark is cleared and the thumbnail resynced only
                                    // when this cell is not among the flipped cells of the model's
                                    // flip lines.
                                    if(!mVisitor.FLines.Flips.Any(cell=>cell.Location.Equals(avoid.Location))){
										targetCell.Piece.SetTrapStatus(false,true);
                                        targetCell.Piece.SyncAtlasToThumb();
                                    }
									})
								, mVisitor.TurnRegion),
							StatusIconPresentation.RemoveStatusIcon (avoid)
						)
					);
				})
				: Routine2.Empty ();
		}

		static GameBoardCellView GetCellWithAvoidedSkill (ModelVisitor mVisitor, ISkill avoid)
		{
			// Matches by location among filled model cells; with no match it logs and returns
			// null, and the caller then registers nothing.
			var hasAvoidedSkillCell = mVisitor.Board.FilledCells.FirstOrDefault (cell => cell.Location.Equals (avoid.Location));
			if (hasAvoidedSkillCell == null) {
				Debug.LogError (string.Format ("there's no cell which has skill {0}.", avoid));
				return null;
			}
			
			var boardView = GameBoardView.Instance;
			return boardView.GetCellByLocation (hasAvoidedSkillCell.Location);
		}

		static IEnumerator AvoidEffect (GameObject piece, IEnumerator specificAction, Region turnRegion)
		{
			// The avoid particle spawns at once, and the side-specific action runs 0.6 seconds
			// later.
			return Routine2.Parallel (
				Routine2.Func (() => AvoidEffectInternal (piece, turnRegion)),
				Routine2.Then (0.6f,
					specificAction)
			);
		}

		static void AvoidEffectInternal (GameObject piece, Region turnRegion)
		{
			var particle = BattleEmbededResourceLoader.
				Instantiate<GameObject> (BattleEmbededResource.AvoidFX);
			particle.transform.parent = piece.transform;
            // The particle sits 0.3 below the piece on BLACK's turn and 0.3 above otherwise,
            // tilted 45 degrees about z, and is destroyed after 2.5 seconds.
            particle.transform.localPosition = new Vector3(0, turnRegion == Region.BLACK ? -0.3f : 0.3f, 0);
			particle.transform.localScale = Vector3.one;
			particle.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, 45));
			
			UnityEngine.Object.Destroy (particle, 2.5f);
			AudioManager.PlayAudioEvent ("sfx_btl038");
		}

		#region - Flip -

		public static IEnumerator ShootAndFlip (PresentationVisitor visitor, ModelVisitor mVisitor, RoutingVisitor rVisitor, ICell cell, int idx, bool hasPieceCounter, bool isLastShoot)
		{
			var boardView = GameBoardView.Instance;
			var cellView = boardView [cell.Col, cell.Row];
			var piece = cellView.Piece;
			// Computed at call time from the protected total damage over the opponent's total HP.
			// Above 0.3 picks the large shot sound, above 0.15 the medium one, and otherwise the
			// small one; 400 of 1000 is 0.4, so large.
			float dmgPerTotalHp = (float)mVisitor.TotalDMG_ToOpponent_WithProtection / (float)mVisitor.Opponent_TotalHP;

			return Routine2.Lazy (() => {

			// The shot plays, then for every shot after the first a flip-bonus multiply with
			// EndTime 0.03, then any hooks stored for this cell in Hock_5A. The sound starts 0.2
			// seconds in, in parallel.
			return Routine2.Serial (
				Routine2.Parallel (
					Routine2.Then(0.2f,
					Routine2.Func(() => {
				if(dmgPerTotalHp > 0.3f){
					AudioManager.PlayAudioEvent ("sfx_btl006_l");
				}else if (dmgPerTotalHp > 0.15f){
					AudioManager.PlayAudioEvent ("sfx_btl006_m");
				}else{
					AudioManager.PlayAudioEvent ("sfx_btl006_s");
				}
		})),
					Routine2.Serial (
						visitor.Chara.Shoot (idx, piece.transform.position, !hasPieceCounter,piece.IsSecret),
						idx != 0 ?
						Routine2.Lazy(() => ((Routine2)visitor.ATKDisp.GetExpression (ExpressionType.BONUS).Multiple (Battle.FLIP_BONUS, true)).EndTime (0.03f))
						: Routine2.Empty (),
						Routine2.Lazy (() => !visitor.Hock_5A.ContainsKey(cell.Location) ? Routine2.Empty() : Routine2.Parallel(visitor.Hock_5A[cell.Location].ToArray()))
					)),
				Routine2.Func (() => {
                    // Flipping and killing happen here only without a piece counter;
                    // PieceCounter's hook calls KillFlippedChara itself.
                    if (!hasPieceCounter)
                        KillFlippedChara(visitor, mVisitor, rVisitor, cell);
                }),
				isLastShoot ? Routine2.Serial (
					Routine2.Func(() => {
					// On the last shot AvoidTask is started detached 0.2 seconds later. A
					// 0.2-second wait follows only when this shot is not the first (idx above 0).
					UnityUtils.StartCoroutine(Routine2.Then(0.2f,
						                             visitor.AvoidTask));}),
					idx > 0 ? Routine2.Wait (0.2f) : Routine2.Empty ()
				) : Routine2.Empty ()
				);
			});
		}

		
		public static void KillFlippedChara(PresentationVisitor visitor, ModelVisitor mVisitor, RoutingVisitor rVisitor, ICell cell){
					
			var boardView = GameBoardView.Instance;
			var cellView = boardView [cell.Col, cell.Row];
			var piece = cellView.Piece;
			
			var flist = visitor.Flist;
			var head = flist.Head;
						
			// Some line of the flip list must contain the cell, since Direction is read from the
			// match.
			var targetFlip = flist.Lines.FirstOrDefault (line => line.Contains (cell));
			var dir = targetFlip.Direction;
			// The piece flips to the region of the flip list head, in that line's direction.
			piece.Flip(head.Region, dir);
						
			// The chara, skill particles, board interaction, pooled assets and board particle for
			// this cell are all removed.
			cellView.RemoveCharaAndSkillParticles();
						
			PieceInteractionProxy.Instance.DestoryBoardPieceInteraction(piece.gameObject);
			BattleWarmup.RemoveCharaAssetPool(mVisitor.Battle.BattleID,piece.CardUqId);
			
			ParticleManager.Instance.DestroyBoardParticle(cell.Location);
			
			AudioManager.PlayAudioEvent ("sfx_btl004");
			
            // A rich-voice piece plays its damage voice once; RemoveVoice then keeps the voice
            // from playing again.
            if(piece.HasRichVoice){
                AudioUtils.PlayBattleVoice(piece.VoiceId, "damage");
                piece.RemoveVoice();
            }
		}

		#region ***Protection Prepare***
		
		public static IEnumerator PieceProtection (PresentationVisitor visitor, ModelVisitor modelVisitor, ISkill skill)
		{
			IBattleUI battleUI = modelVisitor.IsPlayersTurn ? (IBattleUI)EnemyUI.Instance : PlayerUI.Instance;
			// The protection type is BOTH with a total-damage method, else SKILL with a
			// skill-damage method, else ATK with a physical one, else NONE.
			ProtectionType protectionType = skill.GetSkillCalcMethod<ByTotalDamaged>() != null ? ProtectionType.BOTH : skill.GetSkillCalcMethod<BySkillDamaged>() != null ? ProtectionType.SKILL : skill.GetSkillCalcMethod<ByPhysicalDamaged>() != null ? ProtectionType.ATK : ProtectionType.NONE;

			//スキル防御
			if (protectionType == ProtectionType.BOTH || protectionType == ProtectionType.SKILL) {
				// Skill protection is only queued as a task, while physical protection below is
				// applied immediately and flagged on the visitor.
				visitor.AddSkillProtectionTask (Routine2.Func (() => 
					SkillDisplayPresentation.AddSkillProtection (modelVisitor.GetProtectionOrCounterValue (skill)
				)));
			}
			
			//物理防御
			if (!modelVisitor.IsPenetrating) {
				// Physical protection is skipped entirely while the attack is penetrating.
				if (protectionType == ProtectionType.BOTH || protectionType == ProtectionType.ATK) {		
					SkillDisplayPresentation.AddPhysicalProtection (modelVisitor.GetProtectionOrCounterValue (skill));
					visitor.HasPhysicalProtection = true;
				}
			}
			
			var display = SkillDisplayPresentation.CreateSkillDisplay (SkillDisplayType.NO_VALUE, skill, modelVisitor) as global::BraleZo.ReversiD.Skills.SkillDisplay;
			
			IEnumerator skillFX = Routine2.Empty();
			if (display != null) {
				UniSWFUtils.AddToDisplayList(display, true, Layer.OVERLAY);
				skillFX = Routine2.Serial (
					display.Show (),
					display.Hide (),
					Routine2.Func(display.Destroy)
				);
			}
			// The protection icon on the UI of the side that is not acting, the break particle and
			// the display flash become the hook for this cell, played by ShootAndFlip when that
			// cell is shot. The method itself returns an empty routine.
			visitor.SetHock_5A (skill.Location,	Routine2.Parallel (
				battleUI.AddProtection (protectionType, false),
				BreakParticle (skill),
				skillFX).EndTime (0.01f));

			return Routine2.Empty ();			
		}
		#endregion
		
		#region ***Counter Prepare***
		public static void PieceCounter (PresentationVisitor visitor, ModelVisitor modelVisitor, RoutingVisitor rVisitor, ISkill skill, ProtectionType protectionType)
		{
			IBattleUI battleUI = modelVisitor.IsPlayersTurn ? (IBattleUI)EnemyUI.Instance : PlayerUI.Instance;

			// True when the requested counter presentation is neither BOTH nor this protection
			// type.
			bool isFailedProtectionCounter = visitor.ReqCounterPresentation != ProtectionType.BOTH && visitor.ReqCounterPresentation != protectionType;

			//カウンターのどっちも受け側が持っている場合のために、presentation用のプロパティでリクエストを貰っている			
			AddCounterDMGEffect (visitor, modelVisitor, skill, protectionType, isFailedProtectionCounter);
			
			bool isTrap = skill.IsTrap;
			// An ATK counter already recorded for this skill plays only the protection icon in the
			// hook.
			bool isLockedATKPieceCounter = visitor.InvokedATKPieceCounter.Contains (skill.UqId);

			// A trap counter is marked as processing, played, unmarked, and then kills the flipped
			// chara. A non-trap counter plays the break particle and kills the chara at the same
			// time.
			var counterTask = Routine2.Parallel (
				battleUI.AddProtection (protectionType, true),
				isLockedATKPieceCounter ? Routine2.Empty () :
				isTrap ? 
				Routine2.Serial(
					Routine2.Func(()=>visitor.AddProcessingPieceCounterTrapPresentation(skill)),
					InvokeTrap (visitor, skill, modelVisitor, false),
					Routine2.Func(()=>visitor.removeProcessingPieceCounterTrapPresentation(skill)),
					Routine2.Func(()=>KillFlippedChara(visitor, modelVisitor, rVisitor, modelVisitor.Board.GetCellByLocation(skill.Location)))
				) :
				Routine2.Parallel (
					BreakParticle (skill),
					Routine2.Func(()=>KillFlippedChara(visitor, modelVisitor, rVisitor, modelVisitor.Board.GetCellByLocation(skill.Location)))
				)
			);

			visitor.SetHock_5A (skill.Location, counterTask);

			// Only ATK counters are recorded, so SKILL counters play their full hook every time.
			if (protectionType == ProtectionType.ATK) {
				visitor.InvokedATKPieceCounter.Add (skill.UqId);
			}
		}
		
		static void AddCounterDMGEffect (PresentationVisitor visitor, ModelVisitor mVisitor, ISkill skill, ProtectionType protectionType, bool isFailedSkillCounter)
		{
			SkillDisplayType dispType = protectionType == ProtectionType.ATK ? SkillDisplayType.COUNTER_ATK :
				protectionType == ProtectionType.SKILL ? SkillDisplayType.COUNTER_SKILLDMG : SkillDisplayType.NO_VALUE;

			// Nothing is queued unless the model reports this counter as active.
			if(!mVisitor.HasActiveCounter(skill)){
				return;
			}

            // True when a task of the same kind is already queued, so the second display gets a
            // random offset.
            var isMultiple = dispType == SkillDisplayType.COUNTER_ATK && visitor.PhysicalCounterDamageTask != null ||
				             dispType == SkillDisplayType.COUNTER_SKILLDMG && visitor.SkillCounterDamageTask != null;

			// A failed SKILL counter queues an empty task; ATK and successful SKILL counters queue
			// the lazy damage display.
			var counterTask = 
				(dispType != SkillDisplayType.COUNTER_SKILLDMG ||  !isFailedSkillCounter )?
					Routine2.Lazy (() => CounterDamageTask (visitor, mVisitor, skill, dispType,isMultiple))
				: Routine2.Empty();

			// ATK counters are queued only when not penetrating; a NONE type is never queued.
			switch (dispType) {
			case SkillDisplayType.COUNTER_ATK:
				if (!mVisitor.IsPenetrating){
					visitor.AddPhysicalCounterDamageTask (new []{counterTask});
				}
                break;
			case SkillDisplayType.COUNTER_SKILLDMG:
				//プロテクションorダメージカウンターが失敗したことによって一応発生するようなダメージカウンターはスキップする
                visitor.AddSkillCounterDamageTask(new []{counterTask});
				break;
			}
			
		}

		static IEnumerator CounterDamageTask (PresentationVisitor visitor, ModelVisitor mVisitor, ISkill skill, SkillDisplayType dispType, bool isMultiple)
		{
			var display = SkillDisplayPresentation.CreateSkillDisplay (dispType, skill, mVisitor) as global::BraleZo.ReversiD.Skills.SkillDisplay;
			
			var hpbar = mVisitor.IsPlayersTurn ? EnemyUI.Instance.Hpbar : PlayerUI.Instance.Hpbar;

			// Starts at the top centre of the HP bar of the side that is not acting, converted
			// into the display's parent coordinates. With isMultiple it is shifted by -30 to 30
			// horizontally and 0 to 30 vertically, then it flies to the HP bar.
			var location = display.parent.globalToLocal (hpbar.parent.localToGlobal (new Vector2 (hpbar.x + (hpbar.width /2), hpbar.y)));

			display.Location = isMultiple ?
				location + new Vector2(UnityEngine.Random.Range(-30f,30f),
				                        UnityEngine.Random.Range(0f,30f)) :
				location;

			Overlay2DCamera.AddToDisplayList (display, true, Layer.OVERLAY);
			
			return Routine2.Serial (
				display.Show (),
				display.GoToHPBar(mVisitor.TurnCount)
			);
		}

		static IEnumerator BreakParticle (ISkill skill)
		{
			// Plays only for skills triggered by their piece being flipped that are not traps.
			return SkillUtils.IsPieceFlippedTrigger (skill.SkillDef)&& !skill.IsTrap	?
			Routine2.Parallel (
				ParticleManager.Instance.ShowOnBoardFX ("B_PR2", GameBoardView.Instance.GetCellByLocation (skill.Location), Vector3.zero, new Vector3 (1, 1, 1), Quaternion.identity, skill.UqId,true),
				Routine2.Func (() => AudioManager.PlayAudioEvent ("sfx_btl019")))
			: Routine2.Empty ();
		}

		#endregion
		
		#region ***Are Counter RoutineTask***
		static IEnumerator NormalATKTask(PresentationVisitor visitor, RoutingVisitor rVisitor, ModelVisitor mVisitor){
			// For normal visitors it waits for piece-counter traps, recalculates ATK, plays
			// protection and counter traps, sends ATK to the HP bar, then plays counter damage.
			// Clock-bomb visitors play only the two trap tasks. Lazy so the task fields are read
			// after the prepare calls have filled them.
			return !(visitor is ClockBombPresentationVisitor) ?
				Routine2.Lazy(() => Routine2.Serial(
					visitor.WaitPieceCounterTrapTask(),
					visitor.ATKDisp.Calc(),
						visitor.PhysicalProtectionTrapTask != null ? visitor.PhysicalProtectionTrapTask : Routine2.Empty(),
						visitor.PhysicalCounterTrapTask != null ? visitor.PhysicalCounterTrapTask : Routine2.Empty(),
					LetAtkGoToHPBar (visitor, rVisitor, mVisitor),
					visitor.PhysicalCounterDamageTask != null ? visitor.PhysicalCounterDamageTask : Routine2.Empty())) :
				Routine2.Lazy(()=>Routine2.Serial(
					visitor.PhysicalProtectionTrapTask != null ? visitor.PhysicalProtectionTrapTask : Routine2.Empty(),
					visitor.PhysicalCounterTrapTask != null ? visitor.PhysicalCounterTrapTask : Routine2.Empty()));

		}
		
		/// <summary>
		/// Creates the skill display.
		/// </summary>
		/// <returns>The skill display.</returns>
		/// <param name="modelVisitor">Model visitor.</param>
		/// <param name="visitor">Visitor.</param>
		/// <param name="rVisitor">R visitor.</param>
		/// <param name="sv">Sv.</param>

		public static IEnumerator CreateSkillDisplay (ModelVisitor modelVisitor, PresentationVisitor visitor, RoutingVisitor rVisitor, IEnumerable<ISkillDisplay> sv)
		{
			// Every item of sv must be a DamageDisplay, since the cast below throws otherwise.
			// DRAIN displays are set aside and played only after the skill counter damage.
			var displays = new List<ISkillDisplay> ();
			var drainDisplays = new List<ISkillDisplay>();
			var atkTask = NormalATKTask(visitor, rVisitor, modelVisitor);

			IEnumerator clockBomb_trapTask = null;
			// Clock-bomb visitors move the ATK task into the skill chain, after the board effects,
			// instead of running it alongside.
			if(visitor is ClockBombPresentationVisitor){
			    clockBomb_trapTask = atkTask;
				atkTask = Routine2.Empty();
			}
			// Waits for the ATK to be fixed, shows and enhances the non-drain displays, and plays
			// board effects and protection and counter traps. Skill damage goes to the HP bar only
			// if self HP after the physical counter is above 0, and drains play only if HP after
			// the skill counter is still above 0.
			var skillTask = Routine2.Lazy(() => Routine2.Serial(
				// ***ラベル & ダメージ表示***
				WaitATKFix(visitor),
				Routine2.Parallel(
					sv.Select(skillDisp => {
						if(((DamageDisplay)skillDisp).SkillType == SkillType.DRAIN){
							drainDisplays.Add(skillDisp);
							return Routine2.Empty();
						}
						displays.Add (skillDisp);
						return skillDisp.Show ();
					})
				),
				Routine2.Parallel(
					from disp in displays
					select disp.EnhanceExpressions
				),
				// ***潜在能力のエフェクト ***
				displays.Count (disp => disp.HasOnBoardEffect)>0 ?
					BoardFx (displays) : Routine2.Empty (),
				
				// ***演出適用待ち***
				clockBomb_trapTask!=null ? clockBomb_trapTask : Routine2.Empty(),
				visitor.SkillProtectionTask != null ? visitor.SkillProtectionTask : Routine2.Empty(),
				visitor.SkillCounterTrapTask != null ? visitor.SkillCounterTrapTask : Routine2.Empty(),
				modelVisitor.Self_CurrentHP_AfterPhysicalCounterDMG>0 ?
				Routine2.Serial(
					Routine2.Lazy(()=>{
						// Waits out the rest of ATK_SKILL_Delay, an absolute time: a delay of 12.5
						// at time 12.0 waits 0.5 seconds. A delay already passed, or a clock-bomb
						// visitor, waits nothing.
						float timeNow = Time.time;
						float waitForTime = 0;
						//暫定: クロックボムのときはすぐに表示
						if(visitor is ClockBombPresentationVisitor){
							return Routine2.Empty();
						}
						if(timeNow < visitor.ATK_SKILL_Delay){
							waitForTime = visitor.ATK_SKILL_Delay - timeNow;
						}else{
							return Routine2.Empty();
						}
						return Routine2.Wait(waitForTime);
					}),
					Routine2.Parallel(
						from skillDisp in displays
						select skillDisp.GoToHPBar (modelVisitor.TurnCount)),
					visitor.SkillCounterDamageTask!=null?visitor.SkillCounterDamageTask:Routine2.Empty(),
					modelVisitor.Self_CurrentHP_AfterSkillCounterDMG>0 ?
					Routine2.Serial(
						Routine2.Parallel(
						from skillDisp in drainDisplays
						select skillDisp.Show()),
					Routine2.Parallel(
							from skillDisp in drainDisplays
							select skillDisp.EnhanceExpressions), 
					drainDisplays.Count (disp => disp.HasOnBoardEffect)>0 ?
						BoardFx (drainDisplays) : Routine2.Empty (),
					!modelVisitor.IsUndeadTurn ? Routine2.Empty() :
						Routine2.Lazy(()=>Routine2.Parallel(
							from skillDisp in drainDisplays
							select skillDisp.DrainToPoison()
						)),
					Routine2.Parallel(
						from skillDisp in drainDisplays
						select skillDisp.GoToHPBar (modelVisitor.TurnCount))
					):Routine2.Empty()
				) : Routine2.Empty()
			));
			// The ATK chain and the skill chain run side by side; WaitATKFix keeps the skill
			// damage behind the moment the ATK delay is set.
			return Routine2.Lazy(()=>Routine2.Parallel (atkTask, skillTask));
		}
		
		static IEnumerator LetAtkGoToHPBar(PresentationVisitor pVisitor, RoutingVisitor rVisitor, ModelVisitor mVisitor){
			// Setting ATK_SKILL_Delay first releases WaitATKFix. The ATK then flies to the HP bar,
			// turning into a shock wave when penetrating.
			return Routine2.Serial(
				Routine2.Func(()=>pVisitor.SetATK_SKILL_Delay(rVisitor)),
				Routine2.Parallel (
					pVisitor.ATKDisp.GoToHPBar (mVisitor.TurnCount),
					mVisitor.IsPenetrating ? PenetrateEffect.ChangeToShockWave() : Routine2.Empty()
				)
			);
		}
		
		static IEnumerator WaitATKFix(PresentationVisitor pVisitor){
			// Clock-bomb visitors never wait. Others poll once per frame for as long as
			// ATK_SKILL_Delay stays 0.
			if (pVisitor is ClockBombPresentationVisitor) {
				yield break;
			}
			while (pVisitor.ATK_SKILL_Delay == 0) {
				yield return null;
			}
		}
		
		static IEnumerator BoardFx (IEnumerable<ISkillDisplay> displays)
		{
			// Each display plays its board effect with its calculated value while, in parallel,
			// Calc runs on each display as an ICalculatable.
			return Routine2.Lazy (() => Routine2.Parallel (
				Routine2.Serial (
					// ***ボードエフェクト***
					Routine2.Parallel (
						from skillDisp in displays
						select skillDisp.FxOnBoard (((DamageDisplay)skillDisp).Calc ())
					)), 
				Routine2.Parallel (
					from calculatable in displays.Cast<ICalculatable> ()
					select calculatable == null ? Routine2.Empty () : calculatable.Calc ())));
		}
		
		public static IEnumerator ProtectionTrap (PresentationVisitor visitor, ModelVisitor modelVisitor, ISkill skill)
		{
			IBattleUI battleUI = modelVisitor.IsPlayersTurn ? (IBattleUI)EnemyUI.Instance : PlayerUI.Instance;
			ProtectionType protectionType = skill.GetSkillCalcMethod<ByTotalDamaged>() != null ? ProtectionType.BOTH : skill.GetSkillCalcMethod<BySkillDamaged>() != null ? ProtectionType.SKILL : skill.GetSkillCalcMethod<ByPhysicalDamaged>() != null ? ProtectionType.ATK : ProtectionType.NONE;
			// One trap routine, made of the protection icon plus InvokeTrap, is built and queued
			// below.
			var invokeSkill = Routine2.Parallel (
				battleUI.AddProtection (protectionType, false),
				InvokeTrap (visitor, skill, modelVisitor, false));

			//スキル防御
			if (protectionType == ProtectionType.BOTH || protectionType == ProtectionType.SKILL) {
				visitor.AddSkillProtectionTask (Routine2.Func (()=>SkillDisplayPresentation.AddSkillProtection (modelVisitor.GetProtectionOrCounterValue (skill))));
				if (protectionType == ProtectionType.SKILL) {
					visitor.AddSkillProtectionTask (new []{invokeSkill});
				}
			}
			
			//物理防御
			if (protectionType == ProtectionType.BOTH || protectionType == ProtectionType.ATK) {		
				// Unlike Protection and PieceProtection, this applies physical protection whether
				// or not the attack is penetrating.
				SkillDisplayPresentation.AddPhysicalProtection (modelVisitor.GetProtectionOrCounterValue (skill));
				visitor.AddPhysicalProtectionTrapTask (new []{invokeSkill});
			}
			return Routine2.Empty ();
		}
		

		static IEnumerator InvokeTrap (PresentationVisitor visitor, ISkill trap, ModelVisitor modelVisitor, bool cleanAtEndOfPresentation)
		{
			var skillDisp = SkillDisplayPresentation.CreateTrapDisplay (trap, modelVisitor);
			
			var cell = GameBoardView.Instance.GetCellByLocation (trap.Location);

			// With true, the cleanup is queued on TearDownTask instead of running at 1.2 seconds.
			if (cleanAtEndOfPresentation) {
				visitor.TearDownTask.Add (CleanInvokeTrap (trap, skillDisp));
			}
			
			// The lights darken and the bite particle loads. 0.8 seconds in, the trap sound plays
			// and the effect text shows, on the ATK display when one exists and is not gone,
			// otherwise as a standalone display. The routine gets EndTime(2).
			return Routine2.Parallel (		
			Routine2.Parallel (
					Routine2.Lazy(LightsManager.ToDark),
			                   
			                   LoadBiteParticle (),
			                   Routine2.Then(0.8f, 
			                       Routine2.Parallel(Routine2.Func (() => {
									AudioManager.PlayAudioEvent ("sfx_btl023");
								}),
								visitor.ATKDisp == null || visitor.ATKDisp.IsGone ? 
			                          SkillPresentation.ShowSkillEffectDisplay(trap.SkillDef)
									:visitor.ATKDisp.ShowSkillEffectText(trap.Id,trap.Type, true)
			                       )
		                       )),
				Routine2.Parallel (
					skillDisp.Show (),
					CharaSubstantialTask(cell.Piece, cell.Chara, new Location(cell.Col, cell.Row), SubstanceMode.WITHOUT_CAMERAZOOM, false),
					Routine2.Func(()=>{
					ParticleManager.Instance.DestroyBoardParticle(trap.UqId);
					}),
					Routine2.Then(0.3f,
						modelVisitor.IsPlayersTurn ? StatusIconPresentation.AddStatusIcon(trap, modelVisitor.PlayersRegion, true) : Routine2.Empty()
					),
					Routine2.Then (1.2f,			// Wait
						Routine2.Parallel (
							Routine2.Serial(
							Routine2.Func(()=>cell.Piece.SetTrapStatus(false, true)),
							RevertCharaSubstantial(cell.Piece,cell.Chara, SubstanceMode.WITHOUT_CAMERAZOOM, true)
							),
							cleanAtEndOfPresentation?Routine2.Empty():CleanInvokeTrap(trap,skillDisp)
						)
					)
				)
			).EndTime (2);
		}
		
		static IEnumerator CleanInvokeTrap(ISkill trap, IDisplay skillDisp){
			// Removes the trap's status icon and hides and destroys its display.
			return Routine2.Parallel(
				StatusIconPresentation.RemoveStatusIcon (trap),
			        skillDisp.Hide (),
			        Routine2.Func (skillDisp.Destroy));
		}

		static IEnumerator LoadBiteParticle ()
		{
			var op = AssetBundleUtils.LoadBattleParticle ("T2", true);
			// Polls the asset bundle load once per frame, then spawns the particle at the screen
			// centre on the overlay particle camera.
			while (op.keepWaiting) {
				yield return null;
			}
			
			var container = UnityUtils.CreateParticle (op.GetAsset<GameObject> (), 16, 3.0f);
			OverlayParticlesCamera.AddGameObject (container, new Vector2 (Screen.width / 2, Screen.height / 2));
		}
		
		public static IEnumerator Protection (PresentationVisitor visitor, ModelVisitor modelVisitor, ISkill skill)
		{
			// Uses the same type resolution as PieceProtection, but only registers the value
			// displays, with no cell hook, icon or break particle.
			ProtectionType protectionType = skill.GetSkillCalcMethod<ByTotalDamaged>() != null ? ProtectionType.BOTH : skill.GetSkillCalcMethod<BySkillDamaged>() != null ? ProtectionType.SKILL : skill.GetSkillCalcMethod<ByPhysicalDamaged>() != null ? ProtectionType.ATK : ProtectionType.NONE;
			
			//スキル防御
			if (protectionType == ProtectionType.BOTH || protectionType == ProtectionType.SKILL) {
				visitor.AddSkillProtectionTask (Routine2.Func (()=>SkillDisplayPresentation.AddSkillProtection (modelVisitor.GetProtectionOrCounterValue (skill))));
			}
			//物理防御
			if (!modelVisitor.IsPenetrating) {
				if (protectionType == ProtectionType.BOTH || protectionType == ProtectionType.ATK) {		
					SkillDisplayPresentation.AddPhysicalProtection (modelVisitor.GetProtectionOrCounterValue (skill));
					visitor.HasPhysicalProtection = true;
				}
			}
			return Routine2.Empty ();	
		}
		
		public static IEnumerator ClockbombProtection(ModelVisitor mVisitor,ISkill skill){
						
			// Nothing plays for a dead skill or when no SkillDisplay can be made.
			if (skill.IsDead)
				return Routine2.Empty ();
			
			var display = SkillDisplayPresentation.CreateSkillDisplay (SkillDisplayType.NO_VALUE, skill, mVisitor) as global::BraleZo.ReversiD.Skills.SkillDisplay;
			

			if (display == null)
				return Routine2.Empty ();
			
			UniSWFUtils.AddToDisplayList(display, true, Layer.OVERLAY);

			var cellView = GameBoardView.Instance.GetCellByLocation (skill.Location);
			

			var fx = ParticleManager.GetFxIdBySkill(skill, mVisitor.TrapComboStatusManager);
			// Fires the clock view, shows the display for 0.1 seconds, adds the keep-protection
			// mark on the acting side's UI, shows the board particle and adds the status icon,
			// then destroys the clock view.
			return Routine2.Serial (
				Routine2.Parallel (				
					cellView.FireClockView(),
					Routine2.Serial(
						display.Show(),
						Routine2.Wait(0.1f),
						display.Hide(),
						Routine2.Func(display.Destroy)),
					ShowKeepProtectionEffects(mVisitor, skill),
					ParticleManager.Instance.ShowOnBoardFX (fx, cellView, Vector3.zero, Vector3.one, Quaternion.identity, skill.UqId),
					StatusIconPresentation.AddStatusIcon (skill, mVisitor.PlayersRegion, true)
				),
				Routine2.Func (() => cellView.DestroyClockView ())
			);
		}
		#endregion
		#endregion
		
		#region ***Counter Trap***
		public static void CounterTrap (PresentationVisitor visitor, ModelVisitor modelVisitor, ISkill skill, ProtectionType protectionType)
		{
			IBattleUI battleUI = modelVisitor.IsPlayersTurn ? (IBattleUI)EnemyUI.Instance : PlayerUI.Instance;

			bool isFailedProtectionCounter = visitor.ReqCounterPresentation != ProtectionType.BOTH && visitor.ReqCounterPresentation != protectionType;
			
			//カウンターのどっちも受け側が持っている場合のために、presentation用のプロパティでリクエストを貰っている			
			AddCounterDMGEffect (visitor, modelVisitor, skill, protectionType, isFailedProtectionCounter);
			
			// An ATK counter already recorded here plays only the protection icon.
			bool isLockedATKCounter = visitor.InvokedATKCounter.Contains (skill.UqId);

			var counterTask = Routine2.Parallel (
				battleUI.AddProtection (protectionType, true),
				isLockedATKCounter ? Routine2.Empty () : InvokeTrap (visitor, skill, modelVisitor, false));
			
			// Queues on the physical or skill counter trap lists instead of a cell hook; BOTH and
			// NONE types are not queued.
			if (protectionType == ProtectionType.ATK) {
				visitor.AddPhysicalCounterTrapTask (new []{counterTask});
				
			} else if (protectionType == ProtectionType.SKILL) {
				visitor.AddSkillCounterTrapTask (new []{counterTask});
			}
			
			if (protectionType == ProtectionType.ATK) {
				visitor.InvokedATKCounter.Add (skill.UqId);
			}
		}
		#endregion
		#region ***Opponent may be Dead***
		public static IEnumerator OpponentDMGByATK (PresentationVisitor pVisitor, RoutingVisitor rVisitor, ModelVisitor mVisitor)
		{
			
			// Slides the UI in and plays the normal ATK task unless 5F invoked any skill, then
			// waits until the visitor is no longer summoning.
			return Routine2.Serial (
			ShowUI(),
			rVisitor.Invoked_5F.Count != 0 ? Routine2.Empty() :
			Routine2.Lazy(()=>NormalATKTask(pVisitor, rVisitor, mVisitor)),
			WaitSummonEffects (pVisitor));
		}
		
		public static IEnumerator ShowUI ()
		{
			// The slide-in for both sides gets EndTime(0.01f), so the following steps are not held
			// by the full slide.
			return ((Routine2)UIPresentation.SlideIn (PlayerType.PLAYER_AND_OPPONENT)).EndTime (0.01f);
		}
		
		static IEnumerator WaitSummonEffects (PresentationVisitor pVisitor)
		{
			// Polls once per frame and returns at once if no summon is running.
			while (pVisitor.IsSummoning) {
				yield return null;
			}
		}
		#endregion
		#region ***Heal Disp***

		/// <summary>
		/// 天使演出用のラベル生成
		/// </summary>
		/// <returns>The healing skill.</returns>
		/// <param name="mVisitor">M visitor.</param>
		/// <param name="sv">Sv.</param>
		/// <param name="timeKeeper">Time keeper.</param>
		public static IEnumerator CreateHealSkillDisplay (ModelVisitor mVisitor, IEnumerable<ISkillDisplay> sv, TimeKeeper timeKeeper, bool isHeal)
		{
			// A heal plays at once, while a non-heal first waits for the time keeper and then 0.1
			// seconds more. HealDisplayTask completes the keeper before the fly to the HP bar, so
			// a shared keeper orders the two.
			return isHeal? HealDisplayTask(mVisitor, sv, timeKeeper): Routine2.Serial(timeKeeper.Wait(), Routine2.Wait(0.1f),HealDisplayTask(mVisitor, sv, timeKeeper) );
		}
		
		static IEnumerator HealDisplayTask (ModelVisitor mVisitor, IEnumerable<ISkillDisplay> sv, TimeKeeper timeKeeper)
		{
			// Lazy, so the list and the displays are built when the task runs. Heals turn into
			// poison in undead turns before the keeper is completed.
			return Routine2.Lazy(()=>{
			var displays = new List<ISkillDisplay> ();
			return Routine2.Serial (
				Routine2.Parallel (
					sv.Select (skillDisp => {
						displays.Add (skillDisp);
						return skillDisp.Show ();
					})),
				Routine2.Parallel (
					from disp in displays
					select disp.EnhanceExpressions),
				displays.Count (disp => disp.HasOnBoardEffect) > 0
					? BoardFx (displays)
					: Routine2.Empty (),
					mVisitor.IsUndeadTurn ? Routine2.Lazy(()=>Routine2.Parallel(
						from skillDisp in displays
						select 
						skillDisp.HealToPoison()
					)):Routine2.Empty(),
				Routine2.Func(timeKeeper.Complete),
				Routine2.Parallel (
					from skillDisp in displays
					select skillDisp.GoToHPBar (mVisitor.TurnCount))
			);
			});
		}
		#endregion
		#region - FXOnBoard -

		public static IEnumerator FXOnBoard (Region playersRegion, bool isPlayersTurn, ISkill skill, string fxID, Vector3 localPos, Vector3 localScale, Quaternion localRot, bool isClock)
		{
			var cellView = GameBoardView.Instance.GetCellByLocation (skill.Location);
			// The particle plays only with an fxID and, for clock skills, only when the clock type
			// is LIFETIME. Clock skills also get a clock view.
			var showParticleTask = fxID != null && (!isClock || SkillUtils.GetClockSkillType (skill.SkillDef) == ClockViewType.LIFETIME);
			
			return Routine2.Parallel (
				 showParticleTask ? ParticleManager.Instance.ShowOnBoardFX (fxID, cellView, localPos, localScale, localRot, skill.UqId)
				 : Routine2.Empty (),
				StatusIconPresentation.AddStatusIcon (skill, playersRegion, false),
				isClock ? Routine2.Func (() => AddClockView (skill)) : Routine2.Empty ()
			);
		}

		public static void AddClockView(ISkill watcherSkill, int duration = -1){
			// Logs and returns for a null skill, a skill without a location, a definition that is
			// not an AbstractClockSkillDef, or a PARAM_CHANGE skill whose resolved type is
			// UNKNOWN.
			if (watcherSkill == null || !watcherSkill.HasLocation) {
				Debug.LogError ("clockViewの生成に失敗\nskillがnullまたはlocationがない");
				return;
			}
			
			var def = watcherSkill.SkillDef as AbstractClockSkillDef;
			if (def == null) {
				Debug.LogError (string.Format ("clockViewの生成に失敗\n{0}のスキル定義がAbstractClockSkillDefでなく{1}", watcherSkill.Id, watcherSkill.SkillDef));
				return;
			}
			
			// -1 means the definition's Duration is used; AddClockView(skill, 3) passes 3 whatever
			// the definition says.
			var freeze = duration != -1 ? duration : def.Duration;
			var location = watcherSkill.Location;
			var cellView = GameBoardView.Instance.GetCellByLocation (location);
			SkillType skillType;
			// PARAM_CHANGE skills are shown under the type SkillUtils resolves for them; every
			// other skill keeps its own type.
			if (watcherSkill.Type == SkillType.PARAM_CHANGE) {
				skillType = SkillUtils.GetSkillParamChangeType (watcherSkill);
				if (skillType == SkillType.UNKNOWN) {
					Debug.LogError (string.Format ("エンハンススキル[{0}]は\nHasSkillOnBoardが条件ではないため実行できない.", watcherSkill));
					return;
				}
			} else {
				skillType = watcherSkill.Type;
			}
			
			var cliViewType = SkillUtils.GetClockSkillType (watcherSkill.SkillDef);
			var protectionType = SkillUtils.GetProtectionType(watcherSkill.SkillDef);
			var penetrateType = SkillUtils.GetPenetrateType (watcherSkill.SkillDef);
			cellView.AddClockView (cliViewType, freeze, skillType, protectionType, penetrateType);
		}

		public static IEnumerator CreatePoisonSkillDisplay (ModelVisitor mVisitor, IEnumerable<ISkillDisplay> sv)
		{
			var displays = new List<ISkillDisplay> ();
			// Each display runs its own chain of show, enhance, poison-to-heal against an undead
			// opponent, and fly to the HP bar; all chains run in parallel.
			return Routine2.Parallel (
				sv.Select (skillDisp => {
					displays.Add (skillDisp);
					return (IEnumerator)Routine2.Serial (
						skillDisp.Show (),
						skillDisp.EnhanceExpressions,
						mVisitor.IsUndeadOpponent ? skillDisp.PoisonToHeal () : Routine2.Empty (),
						skillDisp.GoToHPBar (mVisitor.TurnCount));
				}));
		}

		public static IEnumerator UpdateDeadlyPoison (List<ISkill> poison, int growingCount)
		{
			// Each deadly poison that is not dead levels up its board particle, or creates one,
			// when its step runs. The whole update gets EndTime(1.5f).
			return Routine2.Parallel (
				from deadlyPoison in poison
				where !deadlyPoison.IsDead
				select Routine2.Lazy (
					() => CreateDeadlyPoisonLvUpEffect (
						GameBoardView.Instance.GetCellByLocation (deadlyPoison.Location), deadlyPoison.UqId))
			).EndTime (1.5f);
		}
		
		public static IEnumerator CreateDeadlyPoisonLvUpEffect (GameBoardCellView cell, string uqid){
			// No board particle for the uqid means the first stage, so the initial effect is
			// created; an existing one must carry a DeadlyPoison component.
			var go = ParticleManager.Instance.GetBoardParticle(uqid);
			if(go == null){
				return CreateDeadlyInitialEffect (cell, uqid);
			}else{
				var x =  go.GetComponent<DeadlyPoison>();
				return x.LvUp();
			}
		}
		
		public static IEnumerator CreateDeadlyInitialEffect (GameBoardCellView cell, string uqid){
			return ParticleManager.Instance.ShowOnBoardFX("B_PS_DEADLY",cell,Vector3.zero, Vector3.one, Quaternion.identity,uqid);
		}
		#endregion
		#region - Aura -
		public static IEnumerator PoisonAura (PresentationVisitor visitor, IEnumerable<ISkill> auras, ModelVisitor mVisitor)
		{
			var playerUI = PlayerUI.Instance as PlayerUI;
			var enemyUI = EnemyUI.Instance as EnemyUI;
			// The effect text is created hidden, positioned at run time by DispEffectText, then
			// played once. Each aura's display plays in parallel with it.
			var effectText = SkillEffectName.Create ("PS_A1_1");
			effectText.visible = false;
			return Routine2.Parallel (
				//effectTextの座標決定・setActiveするまで結構時間かかるので時間調整
				Routine2.Serial(Routine2.Lazy(()=>Routine2.Func(()=>DispEffectText(effectText,visitor))),effectText.PlayOneShoot(0)),
				Routine2.Parallel (					
					from skill in auras
					select DispPoisonEffects (visitor, auras, mVisitor, playerUI, enemyUI, skill)
				));
		}

		static void DispEffectText(SkillEffectName effectText, PresentationVisitor visitor){
			// Both axes are set to 80% of the vertical scale and the text is centred horizontally.
			// y is 20% of screen height without a display range (216 on a 1080 screen), otherwise
			// the range's top.
			effectText.scaleX = effectText.scaleY = effectText.scaleY*0.8f;
			effectText.x = Screen.width / 2;
			var displayRange = GetDisplayableRange(visitor);
			effectText.y = displayRange == null ? Screen.height * 0.2f : displayRange.Value.y;
		}
		
		static IEnumerator DispPoisonEffects (PresentationVisitor visitor, IEnumerable<ISkill> auras, ModelVisitor mVisitor, PlayerUI playerUI, EnemyUI enemyUI, ISkill skill)
		{
			// Uses the acting side's backstage piece for the aura; without one it logs and plays
			// nothing.
			var psBonusPlate = mVisitor.IsPlayersTurn ?
				(playerUI.GetBackStagePieceBySkillUqId (skill.UqId)) as DisplayObjectContainer :
				(enemyUI.GetBackStagePieceBySkillUqId (skill.UqId)) as DisplayObjectContainer;
			
			if (psBonusPlate == null) {
				Debug.LogError (string.Format ("毒オーラがあるが駒がない: {0}", skill));
				return Routine2.Empty ();
			}
			
			var psBonusDis = SkillDisplayPresentation.CreateSkillDisplay(SkillDisplayType.BACKSTAGE, skill, mVisitor) as Skills.SkillDisplay;
			var aloc = new Vector2 (psBonusPlate.x, psBonusPlate.y);
			
			// The display is placed one plate height from the plate, minus on the player's turn
			// and plus otherwise, then converted through global coordinates into the display's
			// parent.
			aloc.y = aloc.y + (mVisitor.IsPlayersTurn ? -psBonusPlate.height : psBonusPlate.height);
			var loc = psBonusDis.parent.globalToLocal (psBonusPlate.parent.localToGlobal (aloc));
			psBonusDis.Location = loc;
			
			UniSWFUtils.AddToDisplayList(psBonusDis, true, Layer.OVERLAY);
			
			return Routine2.Serial (
				psBonusDis.Show (),
				psBonusDis.EnhanceExpressions,
				mVisitor.IsUndeadOpponent ? psBonusDis.PoisonToHeal () : Routine2.Empty (),
				psBonusDis.GoToHPBar (mVisitor.TurnCount));
		}
		#endregion
		#region - Countdown -
		public static void CountDown (RoutingVisitor visitor, PresentationVisitor pVisitor)
		{
			// Queued onto TurnCompleteTask, which RevertUIAndLight plays. The group gets
			// EndTime(1.5f).
			pVisitor.TurnCompleteTask.Add (
				Routine2.Parallel (
					visitor.Invoked_10B
					.Where (skill => {
						// Skills without a location or a Clock effect are logged and skipped; only
						// clocks with a Duration of 9 or less count down.
						if (!skill.HasLocation) {
							Debug.LogError (string.Format ("{0}にLocationがない", skill));
							return false;
						}
						var clock = skill.Effect as Skills.Effects.Clock;
						if (clock == null) {
							Debug.LogError (string.Format ("{0}はClockスキルではない", skill));
							return false;
						}
						return clock.Duration <= 9;
					})
					.Select (skill => {
						var duration = ((Skills.Effects.Clock)skill.Effect).Duration;
						var cellView = GameBoardView.Instance.GetCellByLocation (skill.Location);
						// Every kept clock counts down its view. At Duration 0 its board particle
						// and status icon are also removed.
						return Routine2.Parallel (
							Routine2.Func (cellView.CountDownClockView), 
							duration == 0 ? 
							Routine2.Serial (
								Routine2.Func (()=>ParticleManager.Instance.DestroyBoardParticle(skill.Location)),
								StatusIconPresentation.RemoveStatusIcon (skill)
							) : Routine2.Empty ());
					})
				               ).EndTime (1.5f));
		}
		#endregion
		#region - Ｆinish -

		public static IEnumerator RevertUIAndLight (PresentationVisitor pVisitor)
		{
			// Lazy, so TurnCompleteTask is read after the turn has queued its tasks. Lights
			// revert, then icons and clocks reappear, the turn tasks play, and finally it waits
			// for long-lived overlay particles.
			return Routine2.Lazy (() => Routine2.Serial (
				LightsManager.Revert (),
				Routine2.Parallel (		 //CountDownEffect
					SkillIconLv.ShowAll (),
					AbstractClockView.ShowAll ()),
				pVisitor.TurnCompleteTask,
				WaitLongLifeEffect ()
			));
		}

		static IEnumerator WaitLongLifeEffect ()
		{
			// Waits until 1.8 seconds after the last overlay particle was created: created at
			// 10.0, it ends at 11.8, and at once if that time has passed.
			var lastTime = OverlayParticlesCamera.LastCreatedTime;
			var waitTo = lastTime + 1.8f;
			while (Time.time < waitTo) {
				yield return null;
			}

			yield break;
		}

		public static IEnumerator DisablePreventPoisonEffect (RoutingVisitor visitor, ModelVisitor mVisitor, bool isPlayers)
		{
			var ui = isPlayers ? (IBattleUI)PlayerUI.Instance : EnemyUI.Instance;
			var iconUi = !isPlayers ? (IBattleUI)PlayerUI.Instance : EnemyUI.Instance;
			Region region = mVisitor.TurnRegion;
			IEnumerable<ISkill> targetSkills =null;
			
			return Routine2.Serial (
			Routine2.Func (() => {	
				// Collects, when the step runs, the POISON skills of the acting region that are
				// not prevented.
				targetSkills = visitor.StateMachine.AllSkills.Where (s => s.Region == region && s.Type == SkillType.POISON && !s.IsPrevented);}),
			Routine2.Lazy (() => {
				// Un-prevents their backstage pieces on the chosen UI, their status icons on the
				// other UI, and the region's board pieces whose primary non-aura POISON skill is
				// among them. Each aura found must have a backstage piece, since FirstOrDefault's
				// result is used directly.
				return Routine2.Parallel (
				Routine2.Parallel (
					from s in targetSkills
					where s.IsAura
					select 
					ui.BackStagePieces.FirstOrDefault (bsp => bsp.SkillUqId_Primary == s.UqId).UnPrevent ()),
				Routine2.Parallel(from s in targetSkills select
				                  iconUi.Icon_status.SetPrevent (false, s.UqId)),
				Routine2.Parallel (
					from c in mVisitor.Board.FilledCells
					where c.Region == region && c.HasCard && c.Card.Skill_Primary != null
					where c.Card.Skill_Primary.Type == SkillType.POISON && !c.Card.Skill_Primary.IsAura
					where targetSkills.Any (s => s.UqId == c.Card.Skill_Primary.UqId)
					select  GameBoardView.Instance.GetCellByLocation (c.Location).Piece.UnPrevent ())
				);
				}));
		}

		public static IEnumerator EnablePreventPoisonEffect (ModelVisitor mVisitor, bool isPlayers)
		{
			// Mirrors DisablePreventPoisonEffect with the UIs swapped. It targets invoked avoid
			// skills that are POISON of the non-acting region and prevents their backstage pieces,
			// icons and board pieces.
			var ui = !isPlayers ? (IBattleUI)PlayerUI.Instance : EnemyUI.Instance;
			Region region = Utils.BattleUtils.InvertRegion (mVisitor.TurnRegion);
			IEnumerable<ISkill > targetSkills = null;
			var iconUi = isPlayers ? (IBattleUI)PlayerUI.Instance : EnemyUI.Instance;
			
			return Routine2.Serial (
				Routine2.Func (() => {
					targetSkills = mVisitor.InvokedAvoidSkills.Where (s => s.Region == region && s.Type == SkillType.POISON);}),
				Routine2.Lazy (() => Routine2.Parallel (
					Routine2.Parallel (
						from s in targetSkills
						where s.IsAura
						select 
						ui.BackStagePieces.FirstOrDefault (bsp => bsp.SkillUqId_Primary == s.UqId).Prevent ()),
					Routine2.Parallel(from s in targetSkills select
					                  iconUi.Icon_status.SetPrevent (true, s.UqId)),
					Routine2.Parallel (
						from c in mVisitor.Board.FilledCells
						where c.Region == region && c.HasCard && c.Card.Skill_Primary != null
						where c.Card.Skill_Primary.Type == SkillType.POISON && !c.Card.Skill_Primary.IsAura
						where targetSkills.Any (s => s.UqId == c.Card.Skill_Primary.UqId)
						select  GameBoardView.Instance.GetCellByLocation (c.Location).Piece.Prevent ()))));
		}

		public static IEnumerator RemoveProtectionEffects (RoutingVisitor visitor, ModelVisitor mVisitor, bool isPlayers)
		{
			var battleUI = (isPlayers ? (IBattleUI)PlayerUI.Instance : EnemyUI.Instance);
			// isPlayers picks both the UI and the region: the player's region, or its inverse for
			// the enemy.
			Region region = isPlayers ? mVisitor.PlayersRegion : BattleUtils.InvertRegion (mVisitor.PlayersRegion);
			// Keeps living, unprevented PROTECTION skills of the region, excluding LifeTimeWatcher
			// skills and non-aura protections that are traps or conditioned on FlippedSelf. The
			// display is removed only when none remain.
			var invokeSkill = visitor.StateMachine.AllSkills
							.Where (skill => !(skill.SkillDef is LifeTimeWatcherDef) && skill.Region == region && 
							       !skill.IsDead && !skill.IsPrevented)
							.Where (skill => skill.IsAura || 
							        skill.Type == SkillType.PROTECTION && !skill.IsTrap && 
							        	skill.GetSkillCondition<FlippedSelf>() == null)
							.Where(s=>s.Type==SkillType.PROTECTION);
			return invokeSkill.Any ()
							? Routine2.Empty ()
							: battleUI.RemoveProtection ();
		}
		
		public static IEnumerator ShowKeepProtectionEffects (ModelVisitor modelVisitor, ISkill skill)
		{			
			// Keep protection is added on the acting side's UI, while RemoveKeepProtectionEffects
			// uses the other side's UI.
			var battleUI = (modelVisitor.IsPlayersTurn ? (IBattleUI)PlayerUI.Instance : EnemyUI.Instance);
			return Routine2.Parallel(
				battleUI.AddKeepProtection(skill)
			);
		}
		
		public static IEnumerator RemoveKeepProtectionEffects(ModelVisitor modelVisitor, ISkill skill){
			var battleUI = (modelVisitor.IsPlayersTurn ? (IBattleUI)EnemyUI.Instance : PlayerUI.Instance);
			return Routine2.Parallel(battleUI.RemoveKeepProtection(skill));
		}

		public static IEnumerator RefreshKeepProtectionEffects(){
			// Removes protection displays on both sides at once.
			return Routine2.Parallel(
				PlayerUI.Instance.RemoveProtection(),EnemyUI.Instance.RemoveProtection());
		}

		public static IEnumerator ShowUndeadEffects (ModelVisitor modelVisitor, ISkill skill)
		{
			Region playersRegion = modelVisitor.PlayersRegion;
			Region opponentsRegion = modelVisitor.OpponentsRegion;
			Region target = Region.UNKNOWN;
			
			if (skill.Effect is Skills.Effects.Undead) {
				// Region is combined as flags: the undead target regions are ORed into target, and
				// a side's effect is added only when all of that side's region bits are in target.
				target |= BattleUtils.GetUndeadRegion (skill.Region, (skill.Effect as Skills.Effects.Undead).Target);
			}
			
			return Routine2.Parallel (
				(target & playersRegion) == playersRegion
					? PlayerUI.Instance.AddUndeadEffect (skill)
					: Routine2.Empty (),
				(target & opponentsRegion) == opponentsRegion
					? EnemyUI.Instance.AddUndeadEffect (skill)
					: Routine2.Empty ());
		}

		public static IEnumerator RemoveUndeadEffects (ModelVisitor modelVisitor, ISkill skill)
		{
			Region playersRegion = modelVisitor.PlayersRegion;
			Region opponentsRegion = modelVisitor.OpponentsRegion;
			Region target = Region.UNKNOWN;
			
			if (skill.Effect is Skills.Effects.Undead) {
				target |= BattleUtils.GetUndeadRegion (skill.Region, (skill.Effect as Skills.Effects.Undead).Target);
			}
			
			// Uses the same region test as ShowUndeadEffects and removes the effect on each side
			// that matches.
			return Routine2.Parallel (
				(target & playersRegion) == playersRegion
					? PlayerUI.Instance.RemoveUndeadEffect (skill)
					: Routine2.Empty (),
				(target & opponentsRegion) == opponentsRegion
					? EnemyUI.Instance.RemoveUndeadEffect (skill)
					: Routine2.Empty ());
		}
		
		public static IEnumerator RefreshUndeadEffects(){
			// Refreshes the undead effect on both UIs together.
			return Routine2.Parallel(
				PlayerUI.Instance.RefreshUndeadEffect(), EnemyUI.Instance.RefreshUndeadEffect());
		}
		#endregion

	}
}
