/*
 * Wraps battle presentations with tutorial panels for particular stages. AddPresentation passes
 * each presentation through GetRoutine. GetRoutine checks the position code and a tutorial
 * condition: the tutorial bit is still needed, the area and stage match, and for some panels the
 * placed skill and whose turn it is also match. On a match it substitutes a wrapper, and the
 * result goes to the base class. A wrapper either shows its panel, waits for it to close and then
 * runs the presentation, or runs the presentation first and shows the panel afterwards, with
 * StartInteraction and StopInteraction around the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Presentations
{
	public class TutorialPresentationVisitor : PresentationVisitor
	{
		public TutorialPresentationVisitor(
			int battleId,
			IFlipLines fList,
			bool isPlayersTurn,
			bool isDrawPhase,
			BattleInitialInfo battleEnv
			) :
				base(
					battleId,
					fList,
					isPlayersTurn,
					isDrawPhase,
					battleEnv
				)
		{
		}

		/// <summary>
		/// Every presentation goes through GetRoutine first; unmatched ones reach the base
		/// unchanged.
		/// </summary>
		public override void AddPresentation(string at, IEnumerator presentation, int turnCount, RoutingVisitor visitor)
		{
			var routine = GetRoutine(at, presentation, turnCount, visitor);
			base.AddPresentation(at, routine, turnCount, visitor);		
		}

		/// <summary>
		/// The first matching check wins; the three 2K checks require different stages (1-4, 2-3,
		/// 2-4), so at most one of them matches in a given battle.
		/// </summary>
		private IEnumerator GetRoutine(string at, IEnumerator presentation, int turnCount, RoutingVisitor visitor)
		{
			var result = presentation;

			if (at == "9A"
				&& NeedPoisonTutorial(visitor))
				return PoisonTutorial(presentation);

			if (at == "2K"
				&& NeedAttributeCellTutorial())
				return AttributeCellTutorial(presentation);

			if (at == "4G"
				&& NeedSetTrapTutorial(visitor))
				return SetTrapTutorial(presentation);

			if (at == "7D"
				&& NeedInvokeTrapTutorial(visitor))
				return InvokeTrapTutorial(presentation);

			if (at == "2K"
				&& NeedHealCellTutorial())
				return HealCellTutorial(presentation);

			if (at == "2K"
				&& NeedDamageCellTutorial())
				return DamageCellTutorial(presentation);
			return result;
		}

		/// <summary>
		/// Applies in area 1, stage 1-1, on the opponent's turn, when the placed skill passes the
		/// PS_S verification.
		/// </summary>
		private bool NeedPoisonTutorial(RoutingVisitor visitor)
		{
			return MainBattleBridge.NeedTutorial(TutorialStatusBit.BATTLE_1)
				&& _battleEnv.AreaID == 1
				&& _battleEnv.StageID == "1-1"
				&& visitor.MVisitor.PlacedSkill != null
				&& SkillUtils.SkillVerification(visitor.MVisitor.PlacedSkill, SkillVerificationType.PS_S)
				&& !visitor.MVisitor.IsPlayersTurn;
		}

		private bool NeedAttributeCellTutorial()
		{
			return MainBattleBridge.NeedTutorial(TutorialStatusBit.BATTLE_2)
				&& _battleEnv.AreaID == 1
				&& _battleEnv.StageID == "1-4";
		}

		/// <summary>
		/// Applies in stage 2-1 when the opponent has just placed a trap skill.
		/// </summary>
		private bool NeedSetTrapTutorial(RoutingVisitor visitor)
		{
			return MainBattleBridge.NeedTutorial(TutorialStatusBit.BATTLE_3)
				&& _battleEnv.AreaID == 2
				&& _battleEnv.StageID == "2-1"
				&& visitor.MVisitor.PlacedSkill != null
				&& visitor.MVisitor.PlacedSkill.IsTrap
				&& !visitor.MVisitor.IsPlayersTurn;
		}

		/// <summary>
		/// Applies on the player's turn in stage 2-1, and only once NeedTutorial no longer reports
		/// BATTLE_3 as needed.
		/// </summary>
		private bool NeedInvokeTrapTutorial(RoutingVisitor visitor)
		{
			return MainBattleBridge.NeedTutorial(TutorialStatusBit.BATTLE_4)
				&& _battleEnv.AreaID == 2
				&& _battleEnv.StageID == "2-1"
				&& visitor.MVisitor.IsPlayersTurn
				&& !MainBattleBridge.NeedTutorial(TutorialStatusBit.BATTLE_3);
		}

		private bool NeedHealCellTutorial()
		{
			return MainBattleBridge.NeedTutorial(TutorialStatusBit.BATTLE_5)
				&& _battleEnv.AreaID == 2
				&& _battleEnv.StageID == "2-3";
		}

		private bool NeedDamageCellTutorial()
		{
			return MainBattleBridge.NeedTutorial(TutorialStatusBit.BATTLE_6)
				&& _battleEnv.AreaID == 2
				&& _battleEnv.StageID == "2-4";
		}

		/// <summary>
		/// Panel after presentation: the presentation and then the panel are started on a separate
		/// coroutine, and this iterator waits only for the panel callback, so the caller resumes
		/// when the panel closes.
		/// </summary>
		private IEnumerator PoisonTutorial(IEnumerator presentation)
		{
			// Captured by the panel callback, which clears it when the panel closes.
			bool waitingPanel = true;
			UnityUtils.StartCoroutine(Routine.Serial(
				presentation,
				Routine2.Func(() =>
				{
					UniSWFUtils.StartInteraction();
					MainBattleBridge.CreateTutorialPanel(TutorialStatusBit.BATTLE_1, () => {
						waitingPanel = false;
						UniSWFUtils.StopInteraction();
					}, 1.0f);
				})
			));

			while (waitingPanel)
				yield return null;
		}

		/// <summary>
		/// Panel before presentation: input is blocked, the panel is shown and awaited, and then
		/// the presentation runs as its own coroutine, which this iterator yields on until it ends.
		/// </summary>
		private IEnumerator AttributeCellTutorial(IEnumerator presentation)
		{
			UniSWFUtils.StartInteraction();

			bool waitingPanel = true;
			MainBattleBridge.CreateTutorialPanel(TutorialStatusBit.BATTLE_2, () => {
				waitingPanel = false;
				UniSWFUtils.StopInteraction();
			}, 1.0f);

			while (waitingPanel)
				yield return null;

			yield return UnityUtils.StartCoroutine(presentation);
		}

		/// <summary>
		/// Same panel-before pattern as AttributeCellTutorial, for the BATTLE_3 panel.
		/// </summary>
		private IEnumerator SetTrapTutorial(IEnumerator presentation)
		{
			bool waitingPanel = true;
			UniSWFUtils.StartInteraction();
			MainBattleBridge.CreateTutorialPanel(TutorialStatusBit.BATTLE_3, () => {
				waitingPanel = false;
				UniSWFUtils.StopInteraction();
			}, 1.0f);

			while (waitingPanel)
				yield return null;

			yield return UnityUtils.StartCoroutine(presentation);
		}

		/// <summary>
		/// Same panel-after pattern as PoisonTutorial, for the BATTLE_4 panel.
		/// </summary>
		private IEnumerator InvokeTrapTutorial(IEnumerator presentation)
		{
			bool waitingPanel = true;
			UnityUtils.StartCoroutine(Routine.Serial(
				presentation,
				Routine2.Func(() =>
				{
					UniSWFUtils.StartInteraction();
					MainBattleBridge.CreateTutorialPanel(TutorialStatusBit.BATTLE_4, () => {
						waitingPanel = false;
						UniSWFUtils.StopInteraction();
					}, 1.0f);
				})
			));

			while (waitingPanel)
				yield return null;
		}

		/// <summary>
		/// Same panel-before pattern, for the BATTLE_5 panel.
		/// </summary>
		private IEnumerator HealCellTutorial(IEnumerator presentation)
		{
			UniSWFUtils.StartInteraction();

			bool waitingPanel = true;
			MainBattleBridge.CreateTutorialPanel(TutorialStatusBit.BATTLE_5, () => {
				waitingPanel = false;
				UniSWFUtils.StopInteraction();
			}, 1.0f);

			while (waitingPanel)
				yield return null;

			yield return UnityUtils.StartCoroutine(presentation);
		}

		/// <summary>
		/// Same panel-before pattern, for the BATTLE_6 panel.
		/// </summary>
		private IEnumerator DamageCellTutorial(IEnumerator presentation)
		{
			UniSWFUtils.StartInteraction();

			bool waitingPanel = true;
			MainBattleBridge.CreateTutorialPanel(TutorialStatusBit.BATTLE_6, () => {
				waitingPanel = false;
				UniSWFUtils.StopInteraction();
			}, 1.0f);

			while (waitingPanel)
				yield return null;

			yield return UnityUtils.StartCoroutine(presentation);
		}
	}
}
