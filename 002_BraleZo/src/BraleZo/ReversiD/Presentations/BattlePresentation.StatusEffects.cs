/*
 * Builds the battle screen's status-effect visuals as coroutine enumerators, composed with
 * Routine2 Serial, Parallel, Lazy and Empty, and returned for callers to run. Most helpers choose
 * the player-side or enemy-side UI from the turn, an isPlayers flag or a Region mask built from
 * the skill's type and owner. CountDown queues its clock animations into the presentation
 * visitor's TurnCompleteTask. RevertUIAndLight later runs that task after lights and icons are
 * restored, then waits for recent overlay particles. Lazy wrappers defer building inner routines,
 * so model and visitor state is read when they run rather than when they are created.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Skills.Effects;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

using Models = BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Presentations
{
	public static partial class BattlePresentation
	{
		/// <summary>
		/// Scales both axes to 80% of the current vertical scale, so an uneven scaleX is
		/// overwritten; 1.0 becomes 0.8. The text is centred horizontally and placed at the
		/// displayable range's y, or at 20% of screen height when there is no range.
		/// </summary>
		private static void DispEffectText(SkillEffectName effectText, PresentationVisitor visitor)
		{
			effectText.scaleX = effectText.scaleY = effectText.scaleY * 0.8f;
			effectText.x = Screen.width / 2f;
			var displayableRange = GetDisplayableRange(visitor);
			effectText.y = displayableRange == null ? Screen.height * 0.2f : displayableRange.Value.y;
		}

		/// <summary>
		/// The skill display is created and added to the overlay layer at call time; only the
		/// animation waits until the returned routine runs. A missing backstage piece logs an error
		/// and yields an empty routine.
		/// </summary>
		private static IEnumerator DispPoisonEffects(
			PresentationVisitor visitor, IEnumerable<ISkill> auras, Models.ModelVisitor mVisitor, PlayerUI playerUI, EnemyUI enemyUI, ISkill skill)
		{
			var backStagePiece = mVisitor.IsPlayersTurn
				? playerUI.GetBackStagePieceBySkillUqId(skill.UqId)
				: enemyUI.GetBackStagePieceBySkillUqId(skill.UqId);

			var backStageDispObj = backStagePiece as DisplayObjectContainer;

			if (backStageDispObj == null)
			{
				Debug.LogError(string.Format("毒オーラがあるが駒がない: {0}", skill));
				return Routine2.Empty();
			}

			var skillDisp = SkillDisplayPresentation.CreateSkillDisplay(
				SkillDisplayType.BACKSTAGE, skill, mVisitor) as SkillDisplay;

			// Offsets by the piece's height: upward on the player's turn, downward otherwise. For
			// example, y=300 and height 80 gives 220 on the player's turn and 380 on the enemy's.
			var glob = new Vector2(backStageDispObj.x, backStageDispObj.y);
			glob.y += mVisitor.IsPlayersTurn ? -backStageDispObj.height : backStageDispObj.height;

			// The two objects have different parents, so the point goes through global space into
			// the skill display's parent space to land on the same screen spot.
			var smallLoc = ((DisplayObject)skillDisp.parent).globalToLocal(
				((DisplayObject)backStageDispObj.parent).localToGlobal(glob));

			skillDisp.Location = smallLoc;

			UniSWFUtils.AddToDisplayList(skillDisp, true, Layer.OVERLAY);

			// Turns poison into healing only against an undead opponent, before the display flies
			// to the HP bar.
			return Routine2.Serial(
				skillDisp.Show(),
				skillDisp.EnhanceExpressions,
				mVisitor.IsUndeadOpponent ? skillDisp.PoisonToHeal() : Routine2.Empty(),
				skillDisp.GoToHPBar(0, 0)
				);
		}

		/// <summary>
		/// Adds to TurnCompleteTask rather than playing at once. Skills without a location or a
		/// Clock effect are logged and dropped, and so are clocks above 9. Duration 3 only counts
		/// down; Duration 0 also destroys the board particle and the status icons; Duration 12 is
		/// skipped. The whole group is given a 1.5 s end time.
		/// </summary>
		public static void CountDown(RoutingVisitor visitor, PresentationVisitor pVisitor)
		{
			pVisitor.TurnCompleteTask.Add(
				Routine2.Parallel(visitor.Invoked_10B
					.Where(skill =>
					{
						if (skill.HasLocation == false)
						{
							Debug.LogError(string.Format("{0}にLocationがない", skill));
							return false;
						}

						var clock = skill.Effect as Clock;

						if (clock == null)
						{
							Debug.LogError(string.Format("{0}はClockスキルではない", skill));
							return false;
						}

						var skillDur = clock.Duration;

						return skillDur <= 9;
					})
					.Select(skill =>
					{
						// The direct cast relies on the Where filter having already rejected
						// effects that are not Clock.
						var skillDur = ((Clock)skill.Effect).Duration;
						var cell = GameBoardView.Instance.GetCellByLocation(skill.Location);

						return Routine2.Parallel(
							Routine2.Func(cell.CountDownClockView),
							skillDur != 0 ? Routine2.Empty() : Routine2.Serial(
								Routine2.Func(() => ParticleManager.Instance.DestroyBoardParticle(skill.Location)),
								RemoveStatusIcons(skill)
								)
							);
					})
					.Cast<IEnumerator>()
					)
					.EndTime(1.5f));
		}

		/// <summary>
		/// Lazy matters here: TurnCompleteTask is read only when the routine runs, so anything
		/// added to it after this call still plays. Lights revert first, then icons and clocks
		/// reappear, then the queued turn tasks play, then lingering particles are waited out.
		/// </summary>
		public static IEnumerator RevertUIAndLight(PresentationVisitor pVisitor)
		{
			return Routine2.Lazy(() => Routine2.Serial(
				LightsManager.Revert(),
				Routine2.Parallel(SkillIconLv.ShowAll(), ClockView.ShowAll()),
				pVisitor.TurnCompleteTask,
				WaitLongLifeEffect()
			));
		}

		/// <summary>
		/// LastCreatedTime is read on the first iteration. If it is 10.0, this waits until
		/// Time.time reaches 11.8; if that time has already passed, it finishes at once.
		/// </summary>
		private static IEnumerator WaitLongLifeEffect()
		{
			float lastTime = OverlayParticlesCamera.LastCreatedTime;
			float waitTo = lastTime + 1.8f;
			while (Time.time < waitTo)
			{
				yield return null;
			}
		}

		public static IEnumerator AddStatusIcon(ISkill skill, Region playersRegion, bool isForced = false)
		{
			// Traps owned by the other side stay hidden unless forced.
			if (skill.IsTrap && skill.Region != playersRegion && !isForced)
			{
				return Routine2.Empty();
			}

			var oppRegion = BattleUtils.InvertRegion(playersRegion);
			var displayRegion = Region.UNKNOWN;

			// `&&` binds tighter than `||`, so the PercentDown test applies only to PARAM_CHANGE.
			// Harmful effects appear on the side opposite the skill's owner: an opponent's poison
			// inverts to the player's region, so the player's UI shows it.
			if (
				skill.Type == SkillType.AVOID ||
				skill.Type == SkillType.POISON ||
				skill.Type == SkillType.DEBUFF ||
				skill.Type == SkillType.LOCK_BS ||
				skill.Type == SkillType.PARAM_CHANGE && Skill.GetSkillCalcMethod<PercentDown>(skill) != null)
			{
				displayRegion |= BattleUtils.InvertRegion(skill.Region) != playersRegion ? oppRegion : playersRegion;
			}
			else if (
				skill.Type == SkillType.BUFF && skill.IsKeep ||
				skill.Type == SkillType.PROTECTION ||
				skill.Type == SkillType.COUNTER ||
				skill.Type == SkillType.HEAL && skill.IsKeep  ||
				skill.Type == SkillType.PENETRATE && skill.IsKeep ||
				skill.Type == SkillType.PARAM_CHANGE && Skill.GetSkillCalcMethod<PercentUp>(skill) != null)
			{
				displayRegion |= skill.Region != playersRegion ? oppRegion : playersRegion;
			}
			else if (skill.Type == SkillType.UNDEAD)
			{
				var undead = skill.Effect as Undead;
				if (undead != null)
				{
					displayRegion |= BattleUtils.GetUndeadRegion(skill.Region, undead.Target);
				}
			}
			else
			{
				return Routine2.Empty();
			}

			var addIconTask = Routine2.Parallel();
			// Tests the full region bits, so a combined mask adds the icon to both UIs. Poison
			// icons also get their prevented flag.
			if ((displayRegion & playersRegion) == playersRegion)
			{
				addIconTask.Add(PlayerUI.Instance.Icon_status.AddIcon(skill.Id, skill.UqId));

				if (skill.Type == SkillType.POISON)
				{
					addIconTask.Add(PlayerUI.Instance.Icon_status.SetPrevent(skill.IsPrevented, skill.UqId));
				}
			}
			if ((displayRegion & oppRegion) == oppRegion)
			{
				addIconTask.Add(EnemyUI.Instance.Icon_status.AddIcon(skill.Id, skill.UqId));

				if (skill.Type == SkillType.POISON)
				{
					addIconTask.Add(EnemyUI.Instance.Icon_status.SetPrevent(skill.IsPrevented, skill.UqId));
				}
			}
			return addIconTask;
		}

		/// <summary>
		/// Chooses the player UI when isPlayers is true, otherwise the enemy UI, and flashes the
		/// icon with that unique id.
		/// </summary>
		public static IEnumerator FlashStatusIcon(string skillUqid, bool isPlayers)
		{
			var ui = isPlayers
				? (IBattleUI) PlayerUI.Instance
				: EnemyUI.Instance;

			return ui.Icon_status.FlashIcon(skillUqid);
		}

		public static IEnumerator RemoveStatusIcons(List<ISkill> deadSkills)
		{
			// An empty list produces an empty parallel group.
			return Routine2.Parallel(deadSkills.Select(skill => RemoveStatusIcons(skill)).ToArray());
		}

		/// <summary>
		/// Removes by UqId from both UIs, because AddStatusIcon may have placed the icon on either
		/// side or both.
		/// </summary>
		public static IEnumerator RemoveStatusIcons(ISkill deadSkill)
		{
			return Routine2.Lazy(
				() => Routine2.Parallel(
					PlayerUI.Instance.Icon_status.RemoveIcon(deadSkill.UqId),
					EnemyUI.Instance.Icon_status.RemoveIcon(deadSkill.UqId)
					));
		}

		/// <summary>
		/// The poison-effect UI is the isPlayers side, while icons are removed from the opposite
		/// side. The effect loop is killed first. Then, at run time, each alive poisoned target in
		/// the turn's region is refreshed, unless a protection targets it: remove backstage poison
		/// effects, drop its icon, re-add effects if it is attackable, and re-add its status icon.
		/// </summary>
		public static IEnumerator DisablePreventPoisonEffect(RoutingVisitor visitor, Models.ModelVisitor mVisitor, bool isPlayers)
		{
			var ui = isPlayers
				? (IBattleUI) PlayerUI.Instance
				: EnemyUI.Instance;
			var iconUi = !isPlayers
				? (IBattleUI) PlayerUI.Instance
				: EnemyUI.Instance;
			var region = mVisitor.TurnRegion;

			IEnumerable<ISkill> targetSkills = null;

			return Routine2.Serial(
				Routine2.Func(() => ui.PoisonEffectLoop.KillAndClear()),
				Routine2.Lazy(() => Routine2.Parallel(
					visitor.CausedDestroyTargets
						.Where(s => s.CausedTarget.Region == region && s.CausedTarget.IsPoison() && !s.CausedTarget.IsDead
						            && (!s.ProtectedTargets.Any() || s.Protections.All(p => p.TargetSkill.UniqueKey != s.CausedTarget.UniqueKey)))
						.Select(target =>
						{
							var bs = mVisitor.Board.GetCellAt(target.CausedTarget.Location)
								.Skill_BackStage as ISkill;

							return Routine2.Serial(
								bs != null ? ui.RemovePoisonEffects(bs) : Routine2.Empty(),
								iconUi.Icon_status.RemoveIcon(target.CausedTarget.UniqueKey),
								target.CausedTarget.IsAttackable ? ui.AddPoisonEffects(target.CausedTarget) : Routine2.Empty(),
								AddStatusIcon(target.CausedTarget, mVisitor.PlayersRegion)
								);
						})
				)));
		}

		/// <summary>
		/// Stops poison effects on the enemy UI when isPlayers is true, and on the player UI
		/// otherwise.
		/// </summary>
		public static IEnumerator EnablePreventPoisonEffect(Models.ModelVisitor mVisitor, bool isPlayers)
		{
			var ui = isPlayers
				? (IBattleUI)EnemyUI.Instance
				: PlayerUI.Instance;
			var iconUi = isPlayers
				? (IBattleUI)PlayerUI.Instance
				: EnemyUI.Instance;
			var region = BattleUtils.InvertRegion(mVisitor.TurnRegion);

			IEnumerable<ISkill> targetSkills = null;

			return Routine2.Serial(
				Routine2.Func(() => ui.StopPoisonEffects()),
				Routine2.Lazy(() => Routine2.Empty())
				);
		}

		/// <summary>
		/// The region follows isPlayers. The shield is removed only when no live, unprevented,
		/// non-LifeTimeWatcher PROTECTION skill in that region passes the filters, which require an
		/// aura or a non-trap protection without a FlippedSelf condition. RemoveProtection is
		/// called only on that branch.
		/// </summary>
		public static IEnumerator RemoveProtectionEffects(RoutingVisitor visitor, Models.ModelVisitor mVisitor, bool isPlayers)
		{
			var ui = isPlayers
				? (IBattleUI)PlayerUI.Instance
				: EnemyUI.Instance;
			var region = isPlayers
				? mVisitor.PlayersRegion
				: BattleUtils.InvertRegion(mVisitor.PlayersRegion);

		    // 相手の盤上に、護身獣・防御オーラ・護身の動物達の何れかが残っている状態で盾を消すことはありえない
		    return visitor.StateMachine.AllSkills
		        .Where(skill => !((skill.SkillDef as LifeTimeWatcherDef) is LifeTimeWatcherDef)
		                        && skill.Region == region
                                && !skill.IsDead
                                && !skill.IsPrevented)
                .Where(skill => skill.IsAura
                                || (skill.Type == SkillType.PROTECTION && !skill.IsTrap && Skill.GetSkillCondition<FlippedSelf>(skill) == null))
                .Where(s => s.Type == SkillType.PROTECTION)
                .Any()
		        ? (IEnumerator) Routine2.Empty()
		        : ui.RemoveProtection();
		}

		public static IEnumerator ShowKeepProtectionEffects(Models.ModelVisitor modelVisitor, ISkill skill)
		{
			// Adds the kept protection to the UI of the side whose turn it is.
			var ui = modelVisitor.IsPlayersTurn
				? (IBattleUI) PlayerUI.Instance
				: EnemyUI.Instance;

			return Routine2.Parallel(
				ui.AddKeepProtection(skill)
				);
		}

		public static IEnumerator RemoveKeepProtectionEffects(Models.ModelVisitor modelVisitor, ISkill skill)
		{
			// Removal targets the side opposite the turn, so on the player's turn the enemy UI
			// loses it.
			var ui = modelVisitor.IsPlayersTurn
				? (IBattleUI) EnemyUI.Instance
				: PlayerUI.Instance;

			return Routine2.Parallel(
				ui.RemoveKeepProtection(skill)
				);
		}

		public static IEnumerator RefreshKeepProtectionEffects()
		{
			// Clears protection visuals on both sides at once.
			return Routine2.Parallel(
				PlayerUI.Instance.RemoveProtection(),
				EnemyUI.Instance.RemoveProtection()
				);
		}

		/// <summary>
		/// Uses the same undead region mask as AddStatusIcon and adds the effect to each UI whose
		/// region bits are fully contained.
		/// </summary>
		public static IEnumerator ShowUndeadEffects(Models.ModelVisitor modelVisitor, ISkill skill)
		{
			var playerReg = modelVisitor.PlayersRegion;
			var oppReg = modelVisitor.OpponentsRegion;
			var displayReg = Region.UNKNOWN;
			
			var undead = skill.Effect as Undead;
			if (undead != null)
			{
				displayReg |= BattleUtils.GetUndeadRegion(skill.Region, undead.Target);
			}
			
			return Routine2.Parallel(
				(displayReg & playerReg) == playerReg
					? PlayerUI.Instance.AddUndeadEffect(skill)
					: Routine2.Empty(),
				(displayReg & oppReg) == oppReg
					? EnemyUI.Instance.AddUndeadEffect(skill)
					: Routine2.Empty());
		}

		/// <summary>
		/// Mirrors ShowUndeadEffects with the same mask, so removal hits the same sides as the add.
		/// </summary>
		public static IEnumerator RemoveUndeadEffects(Models.ModelVisitor modelVisitor, ISkill skill)
		{
			var playerReg = modelVisitor.PlayersRegion;
			var oppReg = modelVisitor.OpponentsRegion;
			var displayReg = Region.UNKNOWN;

			var undead = skill.Effect as Undead;
			if (undead != null)
			{
				displayReg |= BattleUtils.GetUndeadRegion(skill.Region, undead.Target);
			}

			return Routine2.Parallel(
				(displayReg & playerReg) == playerReg
					? PlayerUI.Instance.RemoveUndeadEffect(skill)
					: Routine2.Empty(),
				(displayReg & oppReg) == oppReg
					? EnemyUI.Instance.RemoveUndeadEffect(skill)
					: Routine2.Empty());
		}

		public static IEnumerator RefreshUndeadEffects()
		{
			// Refreshes undead effects on both UIs in parallel, regardless of region.
			return Routine2.Parallel(
				PlayerUI.Instance.RefreshUndeadEffect(),
				EnemyUI.Instance.RefreshUndeadEffect()
				);
		}
	}

}
