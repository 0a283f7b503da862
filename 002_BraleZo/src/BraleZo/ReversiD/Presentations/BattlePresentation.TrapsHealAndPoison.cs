/*
 * Builds the coroutine sequences that show trap, protection, counter, heal and poison skills
 * during a battle. The protection and counter builders sort each skill into BOTH, SKILL or ATK by
 * its damage calc method. They push the effect value to SkillDisplayPresentation and queue the
 * trap routine on the PresentationVisitor instead of running it, then return an empty routine.
 * InvokeTrap is the shared trap animation, and its cleanup runs either inline or from the
 * visitor's TearDownTask. Board particles are stored and found by the skill's UqId, at the board
 * cell for the skill's location.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Models.Cards;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Presentations
{
	public static partial class BattlePresentation
	{
		public static IEnumerator ProtectionTrap(PresentationVisitor visitor, ModelVisitor modelVisitor, ISkill skill)
		{
			// The UI is the side opposite the one whose turn it is, so on the player's turn the
			// protection is added to the enemy UI.
			IBattleUI battleUI = modelVisitor.IsPlayersTurn ? (IBattleUI)EnemyUI.Instance : PlayerUI.Instance;
			// ByTotalDamaged is checked first, so a skill that has it maps to BOTH even if it also
			// has another calc method. A skill with none of the three gets 0, which matches no
			// branch below, so nothing is pushed or queued.
			ProtectionType protectionType = Skill.GetSkillCalcMethod<ByTotalDamaged>(skill) != null ? ProtectionType.BOTH :
											Skill.GetSkillCalcMethod<BySkillDamaged>(skill) != null ? ProtectionType.SKILL :
											Skill.GetSkillCalcMethod<ByPhysicalDamaged>(skill) != null ? ProtectionType.ATK : 0;

			// The routine is only built here, and it runs when the visitor plays the queue it is
			// added to below.
			Routine2 protectionTask = Routine2.Parallel(
				battleUI.AddProtection(protectionType, false),
				InvokeTrap(visitor, skill, modelVisitor, false)
			);

			if (protectionType == ProtectionType.BOTH || protectionType == ProtectionType.SKILL)
			{
				// The skill protection value is applied later, as a queued task, while the
				// physical value below is applied at once. The key is UqId followed by the text of
				// IsPrimary (for example "abc" + true gives "abcTrue"), and it must already be in
				// EffectToValue.
				visitor.AddSkillProtectionTask(Routine2.Func(()=> {
					SkillDisplayPresentation.AddSkillProtection(modelVisitor.EffectToValue[skill.UqId + skill.IsPrimary]);
				}));

			}
			if (protectionType == ProtectionType.BOTH || protectionType == ProtectionType.ATK)
			{
				SkillDisplayPresentation.AddPhysicalProtection(modelVisitor.EffectToValue[skill.UqId + skill.IsPrimary]);
			}

			// SKILL goes only on the skill queue and BOTH only on the physical queue, so the one
			// animation is never queued twice.
			if(protectionType == ProtectionType.SKILL)
			{
				visitor.AddSkillProtectionTask(protectionTask);
			}
			if (protectionType == ProtectionType.BOTH || protectionType == ProtectionType.ATK)
			{
				visitor.AddPhysicalProtectionTrapTask(protectionTask);
			}

			return Routine2.Empty();
		}

		/// <summary>
		/// With cleanAtEndOfPresentation true, the cleanup is deferred to the visitor's
		/// TearDownTask. With it false, the cleanup runs 1.2 seconds into the trap itself. Every
		/// caller in this file passes false.
		/// </summary>
		private static IEnumerator InvokeTrap(PresentationVisitor visitor, ISkill trap, ModelVisitor modelVisitor, bool cleanAtEndOfPresentation)
		{
			ISkillDisplay skillDisp = SkillDisplayPresentation.CreateTrapDisplay(trap, modelVisitor);
			GameBoardCellView cell = GameBoardView.Instance.GetCellByLocation(trap.Location);

            if (cleanAtEndOfPresentation) visitor.TearDownTask.Add(CleanInvokeTrap(trap, skillDisp));

			// The first branch darkens the lights and, at 0.8 seconds, plays the sound and the
			// effect text. It uses the live ATK display's text if one exists, and otherwise a
			// standalone effect display. The second branch shows the trap display, highlights the
			// piece without camera zoom and removes the trap's board particle. It adds a status
			// icon at 0.3 seconds on the player's turn only, and at 1.2 seconds clears the trap
			// status and reverts the highlight. EndTime(2.0f) sets the whole routine's end time to
			// 2 seconds.
			return Routine2.Parallel
					(
						Routine2.Parallel
						(
							Routine2.Lazy(LightsManager.ToDark),
							LoadBiteParticle(),
							Routine2.Then(0.8f,
								Routine2.Parallel
								(
									Routine2.Func(() => AudioManager.PlayAudioEvent("sfx_btl023")),
									visitor.ATKDisp == null || visitor.ATKDisp.IsGone ? SkillPresentation.ShowSkillEffectDisplay(trap.SkillDef)
																					  : visitor.ATKDisp.ShowSkillEffectText(trap.Id, trap.Type, true)
								)
							)
						),

						Routine2.Parallel
						(
							skillDisp.Show(),
							CharaSubstantialTask(cell.Piece, cell.Chara, new Location(cell.Col, cell.Row), SubstanceMode.WITHOUT_CAMERAZOOM),
							Routine2.Func(() => ParticleManager.Instance.DestroyBoardParticle(trap.UqId)),
							Routine2.Then(0.3f,
								modelVisitor.IsPlayersTurn ? AddStatusIcon(trap, modelVisitor.PlayersRegion, true) : Routine2.Empty()
							),
							Routine2.Then(1.2f,
								Routine2.Parallel
								(
									Routine2.Serial(
										Routine2.Func(() => cell.Piece.SetTrapStatus(false, true)),
										RevertCharaSubstantial(cell.Piece, cell.Chara, SubstanceMode.WITHOUT_CAMERAZOOM, true)
									),
									cleanAtEndOfPresentation ? Routine2.Empty() : CleanInvokeTrap(trap, skillDisp)
								)
							)
						)
					).EndTime(2.0f);
		}

		/// <summary>
		/// Removes the trap's status icons, hides the display and destroys it, all started
		/// together.
		/// </summary>
		private static IEnumerator CleanInvokeTrap(ISkill trap, IDisplay skillDisp)
		{
			return Routine2.Parallel(RemoveStatusIcons(trap),
									 skillDisp.Hide(),
									 Routine2.Func(() => skillDisp.Destroy()));
		} 

		private static IEnumerator LoadBiteParticle()
		{
			yield break;
		}

		/// <summary>
		/// Used for protection without a trap, so no trap animation or UI icon is shown. The skill
		/// value is still deferred through the visitor's skill protection queue.
		/// </summary>
		public static IEnumerator Protection(PresentationVisitor visitor, ModelVisitor modelVisitor, ISkill skill)
		{
			ProtectionType protectionType = Skill.GetSkillCalcMethod<ByTotalDamaged>(skill) != null ? ProtectionType.BOTH:
											Skill.GetSkillCalcMethod<BySkillDamaged>(skill) != null ? ProtectionType.SKILL : 
											Skill.GetSkillCalcMethod<ByPhysicalDamaged>(skill) != null ? ProtectionType.ATK : 0;

			

			if (protectionType == ProtectionType.BOTH || protectionType == ProtectionType.SKILL)
			{

				visitor.AddSkillProtectionTask(Routine2.Func(() => {
					SkillDisplayPresentation.AddSkillProtection(modelVisitor.EffectToValue[skill.UqId + skill.IsPrimary]);
				}));
			}
			// A penetrating attack skips the physical value and leaves HasPhysicalProtection
			// unset, but the skill protection above is still queued.
			if (!modelVisitor.IsPenetrating)
			{
				if (protectionType == ProtectionType.BOTH || protectionType == ProtectionType.ATK)
				{
					SkillDisplayPresentation.AddPhysicalProtection(modelVisitor.EffectToValue[skill.UqId + skill.IsPrimary]);
					visitor.HasPhysicalProtection = true;
				}
			}

			return Routine2.Empty();
		}

		public static IEnumerator CounterTrap(PresentationVisitor visitor, ModelVisitor modelVisitor, 
											  ISkill skill, bool isPieceCounter)
		{

			IBattleUI battleUI = modelVisitor.IsPlayersTurn ? (IBattleUI)EnemyUI.Instance : PlayerUI.Instance;
			ProtectionType protectionType = Skill.GetSkillCalcMethod<ByTotalDamaged>(skill) != null	? ProtectionType.BOTH :
											Skill.GetSkillCalcMethod<BySkillDamaged>(skill) != null	? ProtectionType.SKILL :
											Skill.GetSkillCalcMethod<ByPhysicalDamaged>(skill) != null	? ProtectionType.ATK : 0;
			

			// BOTH adds two counter effects, one for skill damage and one for ATK.
			if (protectionType == ProtectionType.BOTH || protectionType == ProtectionType.SKILL)
			{
				AddCounterDMGEffect(visitor, modelVisitor, skill, SkillDisplayType.COUNTER_SKILLDMG);
			}
			if (protectionType == ProtectionType.BOTH || protectionType == ProtectionType.ATK)
			{
				AddCounterDMGEffect(visitor, modelVisitor, skill, SkillDisplayType.COUNTER_ATK);
			}

			
			Routine2 trapTask = Routine2.Parallel(
				battleUI.AddProtection(protectionType, true),
				InvokeTrap(visitor, skill, modelVisitor, false)
			);

			// A piece counter hands the routine back to the caller, and Lazy returns the task
			// already built. Any other counter is queued: BOTH and ATK go on the physical counter
			// queue, and SKILL or 0 go on the skill counter queue.
			if (isPieceCounter)
			{
				return Routine2.Lazy(() => { return trapTask; });
			}
			else
			{
				if (protectionType == ProtectionType.BOTH || protectionType == ProtectionType.ATK)
				{
					visitor.AddPhysicalCounterTrapTask(trapTask);
				}
				else
				{
					visitor.AddSkillCounterTrapTask(trapTask);
				}
			}

			return Routine2.Empty();
		}

		public static IEnumerator OpponentDMGByATK(PresentationVisitor pVisitor, RoutingVisitor rVisitor, ModelVisitor mVisitor)
		{
			// The steps run in order: slide in both UIs, then the normal attack unless Invoked_5F
			// has entries, then wait for summons. Lazy delays building NormalATKTask until its
			// step is reached.
			return Routine2.Serial
			(
				ShowUI(),

				rVisitor.Invoked_5F.Count > 0 ?
					Routine2.Empty() :
					Routine2.Lazy(() => NormalATKTask(pVisitor, rVisitor, mVisitor)),

				WaitSummonEffects(pVisitor)
			); 
		}

		public static IEnumerator ShowUI()
		{
			return ((Routine2)UIPresentation.SlideIn(PlayerType.PLAYER_AND_OPPONENT)).EndTime(0.01f);
		}

		private static IEnumerator WaitSummonEffects(PresentationVisitor pVisitor)
		{
			// Checks the flag once per frame and ends only after IsSummoning turns false.
			while (pVisitor.IsSummoning)
			{
				yield return null;
			}
		}

		public static IEnumerator CreateHealSkillDisplay(ModelVisitor mVisitor, IEnumerable<ISkillDisplay> sv, TimeKeeper timeKeeper, bool isHeal)
		{
			// A heal runs its displays at once. Otherwise the routine first runs timeKeeper.Wait()
			// and a 0.1-second pause. HealDisplayTask calls timeKeeper.Complete partway through
			// its steps.
			if (isHeal)
			{
				return HealDisplayTask(mVisitor, sv, timeKeeper);
			}
			else
			{
				return Routine2.Serial
				(
					timeKeeper.Wait(),
					Routine2.Wait(0.1f),
					HealDisplayTask(mVisitor, sv, timeKeeper)
				);
			}
		}

		private static IEnumerator HealDisplayTask(ModelVisitor mVisitor, IEnumerable<ISkillDisplay> sv, TimeKeeper timeKeeper)
		{
			// Lazy builds a fresh displays list each time the routine starts. The list is filled
			// only as the first selector shows each display, and the later steps read that list.
			return Routine2.Lazy(() =>
			{
				List<ISkillDisplay> displays = new List<ISkillDisplay>();
				return Routine2.Serial
				(
					Routine2.Parallel
					(
						sv.Select(skillDisp => { displays.Add(skillDisp); return skillDisp.Show(); })
					),
					Routine2.Parallel
					(
						displays.Select(disp => disp.EnhanceExpressions)
					),
					displays.Count(disp => disp.HasOnBoardEffect) > 0 ? BoardFx(displays)
																  : Routine2.Empty(),
					!mVisitor.IsUndeadTurn ? Routine2.Empty() : Routine2.Lazy(() =>
					{
						return Routine2.Parallel
						(
							displays.Select(skillDisp => skillDisp.HealToPoison())
						);
					}),
					Routine2.Func(() => timeKeeper.Complete()),
					Routine2.Parallel
					(
						displays.Select(skillDisp => skillDisp.GoToHPBar(0))
					)
				);
			});
		}

        /// <summary>
        /// A null fxID skips the particle. The particle is registered under UqId so that InvokeTrap
        /// and the deadly poison routines can find it later. The clock view is added only when
        /// isClock is true.
        /// </summary>
        public static IEnumerator FXOnBoard(Common.Region playersRegion, bool isPlayersTurn, ISkill skill, string fxID, Vector3 localPos, Vector3 localScale, Quaternion localRot, bool isClock)
        {
            var cell = GameBoardView.Instance.GetCellByLocation(skill.Location);
            return Routine2.Parallel(
            	fxID != null ? ParticleManager.Instance.ShowOnBoardFX(fxID, cell, localPos, localScale, localRot, skill.UqId) : Routine2.Empty(),
            	IsRequiredStatusIcon(skill, isPlayersTurn) ? AddStatusIcon(skill, playersRegion, false) : Routine2.Empty(),
            	!isClock ? Routine2.Empty() : Routine2.Func(() => AddClockView(skill))
            );
        }

        static bool IsRequiredStatusIcon(ISkill skill, bool isPlayersTurn)
        {
			// A trap placed while it is not the player's turn gets no icon, whatever its type.
			if((skill.IsTrap && !isPlayersTurn))
			{
				return false;
			}

            switch (skill.Type)
            {
                case SkillType.DEBUFF:
                case SkillType.PROTECTION:
                case SkillType.COUNTER:
                case SkillType.POISON:
                case SkillType.UNDEAD:
                    return true;
                // A heal shows an icon only when it is kept on the board. For example, a non-kept
                // HEAL returns false.
                case SkillType.HEAL:
                    return skill.IsKeep;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A duration of -1 means the clock's duration comes from the skill's
        /// AbstractClockSkillDef. Any other value overrides it, so 3 shows a 3-turn clock.
        /// </summary>
        public static void AddClockView(ISkill skill, int duration = -1)
        {
            // Each failed check below logs an error and adds no clock.
            if (skill == null || !skill.HasLocation)
            {
                Debug.LogError("clockViewの生成に失敗\nskillがnullまたはlocationがない");
                return;
            }
            var skillDef = skill.SkillDef as AbstractClockSkillDef;
            if (skillDef == null)
            {
                Debug.LogError(string.Format("clockViewの生成に失敗\n{0}のスキル定義がAbstractClockSkillDefでなく{1}", skill.Id, skill.SkillDef));
                return;
            }
            var time = duration != -1 ? duration : skillDef.Duration;
            var location = skill.Location;
            var cell = GameBoardView.Instance.GetCellByLocation(location);

            SkillType type;
            // A PARAM_CHANGE skill shows the clock for the skill type it targets, read from its
            // HasSkillOnBoard condition filter. Other skills use their own type.
            if (skill.Type == SkillType.PARAM_CHANGE)
            {
                var condition = SkillUtils.GetCondition<HasSkillOnBoard>(skill);
                if (condition == null)
                {
                    Debug.LogError(string.Format("エンハンススキル[{0}]は\nHasSkillOnBoardが条件ではないため実行できない.", skill));
                    return;
                }
                type = condition.SkillFilter.TargetSkillType;
            }
            else
            {
                type = skill.Type;
            }

            cell.AddClockView(time, type);
        }

        public static IEnumerator CreatePoisonSkillDisplay(ModelVisitor mVisitor, IEnumerable<ISkillDisplay> sv)
        {
            List<ISkillDisplay> displays = new List<ISkillDisplay>();
            // Each display runs its own chain in order (show, enhance, optional conversion, move
            // to the HP bar), and all the chains run in parallel. Against an undead opponent,
            // poison is shown turning into heal.
            return Routine2.Parallel(
                sv.Select(skillDisp =>
                {
                    displays.Add(skillDisp);
                    return Routine2.Serial(
                        skillDisp.Show(),
						skillDisp.EnhanceExpressions,
						mVisitor.IsUndeadOpponent ? skillDisp.PoisonToHeal() : Routine2.Empty(),
						skillDisp.GoToHPBar(0));
                })
            );
        }

        public static IEnumerator UpdateDeadlyPoison(List<ISkill> poison, int growingCount)
        {
            // Dead poisons are skipped. Lazy delays the particle lookup until each routine starts.
            // EndTime(1.5f) sets the group's end time to 1.5 seconds.
            return Routine2.Parallel(
                poison.Where(deadlyPoison => !deadlyPoison.IsDead)
                      .Select(deadlyPoison =>
                              Routine2.Lazy(
                                  () =>
                                  CreateDeadlyPoisonLvUpEffect(
                                      GameBoardView.Instance.GetCellByLocation(deadlyPoison.Location),
                                      deadlyPoison.UqId)
                              )
                      ).Cast<IEnumerator>()
            ).EndTime(1.5f);
        }

        public static IEnumerator CreateDeadlyPoisonLvUpEffect(GameBoardCellView cell, string uqid)
        {
            // With no particle stored under uqid, the initial effect is created under that uqid.
            // Otherwise the existing DeadlyPoison component levels up.
            var particle = ParticleManager.Instance.GetBoardParticle(uqid);
            if (particle == null)
            {
                return CreateDeadlyInitialEffect(cell, uqid);
            }
            var deadly = particle.GetComponent<DeadlyPoison>();
            return deadly.LvUp();
        }

        public static IEnumerator CreateDeadlyInitialEffect(GameBoardCellView cell, string uqid)
        {
            return ParticleManager.Instance.ShowOnBoardFX("B_PS_DEADLY", cell, Vector3.zero, Vector3.one,
                                                   Quaternion.identity, uqid);
        }

        public static IEnumerator PoisonAura(PresentationVisitor visitor, IEnumerable<ISkill> auras, ModelVisitor mVisitor)
        {
            var playerUI = PlayerUI.Instance as PlayerUI;
            var enemyUI = EnemyUI.Instance as EnemyUI;

            // The effect text is created hidden. DispEffectText shows it when its step is reached,
            // and then it plays once.
            SkillEffectName effectText = SkillEffectName.Create("PS_A1_1");
            effectText.visible = false;

            return Routine2.Parallel(
                Routine2.Serial(
                    Routine2.Lazy(delegate () { return Routine2.Func(() => DispEffectText(effectText, visitor)); }),
                    effectText.PlayOneShoot(0)
                ),
                Routine2.Parallel(auras.Select(delegate (ISkill skill, int index) { return DispPoisonEffects(visitor, auras, mVisitor, playerUI, enemyUI, skill); }))
            );
        }
    }
}
