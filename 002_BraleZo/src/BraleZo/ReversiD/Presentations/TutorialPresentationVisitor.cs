/*
 * Wraps battle presentations with one-off tutorial panels. Each presentation given to
 * AddPresentation first goes through GetRoutine, which matches the state label and a Need
 * predicate, then returns an iterator that combines the presentation with a panel before
 * base.AddPresentation receives it. The predicates read the stage from _battleEnv, tutorial flags
 * from MainBattleBridge and turn data from the visitor's MVisitor. Every panel routine uses a
 * local waitingPanel flag that the panel's close callback clears, and polls it each frame so the
 * wrapped routine does not end until the panel is closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Presentations
{
    public class TutorialPresentationVisitor : PresentationVisitor {

        /// <summary>
        /// Passes every argument to the base unchanged; the subclass keeps no fields of its own,
        /// and the _battleEnv read below comes from the base.
        /// </summary>
        public TutorialPresentationVisitor(int battleId, IFlipLines fList, bool isPlayersTurn, bool isDrawPhase, BattleInitialInfo battleEnv)
            : base(battleId, fList, isPlayersTurn, isDrawPhase, battleEnv)
        {
        }

        public override void AddPresentation(string at, IEnumerator presentation, int turnCount, RoutingVisitor visitor)
        {
            // Wrapping happens before registration, so the base only sees the wrapped routine;
            // when no tutorial applies, GetRoutine returns presentation itself and this behaves
            // like the base.
            var newPresentation = GetRoutine(at, presentation, turnCount, visitor);
            base.AddPresentation(at, newPresentation, turnCount, visitor);
        }

        /// <summary>
        /// ステートごとチュートリアル演出を取得する
        /// </summary>
        private IEnumerator GetRoutine(string at, IEnumerator presentation, int turnCount, RoutingVisitor visitor)
        {
            // Checks run top to bottom and the first match wins. Three branches share label "2K",
            // but each needs a different stage (1-4, 2-3, 2-4), so at most one of them can match
            // in a battle. For example, in area 2 stage 2-3 with BATTLE_5 still needed, the
            // attribute check fails on AreaID and the heal check returns HealCellTutorial.
            if (at == "9A" && NeedPoisonTutorial(visitor))
            {
                // ポイズンチュートリアル
                return PoisonTutorial(presentation);
            }
            else if (at == "2K" && NeedAttributeCellTutorial())
            {
                // 特殊マスチュートリアル
                return AttributeCellTutorial(presentation);
            }
            else if (at == "4G" && NeedSetTrapTutorial(visitor))
            {
                // トラップ設置チュートリアル
                return SetTrapTutorial(presentation);
            }
            else if (at == "7D" && NeedInvokeTrapTutorial(visitor))
            {
                // トラップ発動チュートリアル
                return InvokeTrapTutorial(presentation);
            }
            else if (at == "2K" && NeedHealCellTutorial())
            {
                // 回復マスチュートリアル
                return HealCellTutorial(presentation);
            }
            else if (at == "2K" && NeedDamageCellTutorial())
            {
                // ダメージセルチュートリアル
                return DamageCellTutorial(presentation);
            }

            // Unknown labels, and labels whose predicate is false, leave the presentation
            // untouched.
            return presentation;
        }

        #region NeedTutorial

        /// <summary>
        /// ポイズンチュートリアルが必要かどうか
        /// </summary>
        private bool NeedPoisonTutorial(RoutingVisitor visitor)
        {
            // All conditions must hold: BATTLE_1 still needed, area 1 stage 1-1, a placed skill
            // passing SkillVerification with PS_S, and not the player's turn; the null check comes
            // first so SkillVerification never gets a null skill.
            return MainBattleBridge.NeedTutorial(TutorialStatusBit.BATTLE_1)
                   && _battleEnv.AreaID == 1 && _battleEnv.StageID == "1-1" //ステージ1-1
                   && visitor.MVisitor.PlacedSkill != null
                   && SkillUtils.SkillVerification(visitor.MVisitor.PlacedSkill, SkillVerificationType.PS_S)
                   && !visitor.MVisitor.IsPlayersTurn;
        }

        /// <summary>
        /// 特殊セルチュートリアルが必要かどうか
        /// </summary>
        private bool NeedAttributeCellTutorial()
        {
            return MainBattleBridge.NeedTutorial(TutorialStatusBit.BATTLE_2) &&
                   _battleEnv.AreaID == 1 && _battleEnv.StageID == "1-4";
        }

        /// <summary>
        /// トラップ設置チュートリアルが必要かどうか
        /// </summary>
        private bool NeedSetTrapTutorial(RoutingVisitor visitor)
        {
            return MainBattleBridge.NeedTutorial(TutorialStatusBit.BATTLE_3)
                && _battleEnv.AreaID == 2 && _battleEnv.StageID == "2-1"
                && visitor.MVisitor.PlacedSkill != null
                && visitor.MVisitor.PlacedSkill.IsTrap
                && !visitor.MVisitor.IsPlayersTurn;
        }

        /// <summary>
        /// トラップ発動チュートリアルが必要かどうか
        /// </summary>
        private bool NeedInvokeTrapTutorial(RoutingVisitor visitor)
        {
            // Requires BATTLE_3 to be no longer needed, so in stage 2-1 this panel can only follow
            // the set-trap tutorial, and only on the player's turn, whereas the set-trap check
            // needs the opponent's turn.
            return MainBattleBridge.NeedTutorial(TutorialStatusBit.BATTLE_4)
                && _battleEnv.AreaID == 2 && _battleEnv.StageID == "2-1"
                && visitor.MVisitor.IsPlayersTurn
                && !MainBattleBridge.NeedTutorial(TutorialStatusBit.BATTLE_3);
        }

        /// <summary>
        /// 回復セルチュートリアルが必要かどうか
        /// </summary>
        private bool NeedHealCellTutorial()
        {
            return MainBattleBridge.NeedTutorial(TutorialStatusBit.BATTLE_5) &&
                   _battleEnv.AreaID == 2 && _battleEnv.StageID == "2-3";
        }

        /// <summary>
        /// ダメージセルチュートリアルが必要かどうか
        /// </summary>
        private bool NeedDamageCellTutorial()
        {
            return MainBattleBridge.NeedTutorial(TutorialStatusBit.BATTLE_6) &&
                   _battleEnv.AreaID == 2 && _battleEnv.StageID == "2-4";
        }
        #endregion

        #region Tutorial

        /// <summary>
        /// ポイズンチュートリアル
        /// </summary>
        private IEnumerator PoisonTutorial(IEnumerator presentation)
        {
            // The presentation runs first and the panel opens after it: a separate coroutine runs
            // Routine.Serial of the presentation and the panel step, while this iterator only
            // waits on the flag. As an iterator, nothing here starts until the returned enumerator
            // is first advanced.
            var waitingPanel = true;
            
            UnityUtils.StartCoroutine((IEnumerator)Routine.Serial(
                presentation,
                Routine2.Func(() => {
                        UniSWFUtils.StartInteraction();
                        MainBattleBridge.CreateTutorialPanel(TutorialStatusBit.BATTLE_1, () => {
                            // waitingPanel is a captured local shared by this callback and the
                            // loop below, so clearing it here ends the wait.
                            waitingPanel = false;
                            UniSWFUtils.StopInteraction();
                        }, 1f);
                })));

            // Yields null each frame until the panel closes; the presentation itself runs in the
            // coroutine started above, not through this iterator.
            while (waitingPanel) { yield return null; }
        }

        /// <summary>
        /// 特殊セルチュートリアル
        /// </summary>
        private IEnumerator AttributeCellTutorial(IEnumerator presentation)
        {
            // Panel first: interaction starts before the panel and stops in its close callback,
            // and the presentation starts only after the panel is dismissed.
            UniSWFUtils.StartInteraction();
            var waitingPanel = true;
            MainBattleBridge.CreateTutorialPanel(TutorialStatusBit.BATTLE_2, () => {
                waitingPanel = false;
                UniSWFUtils.StopInteraction();
            }, 1f);

            while (waitingPanel) { yield return null; }

            yield return UnityUtils.StartCoroutine(presentation);
        }

        /// <summary>
        /// トラップ設置チュートリアル
        /// </summary>
        private IEnumerator SetTrapTutorial(IEnumerator presentation)
        {
            // Same panel-first order as AttributeCellTutorial, with the BATTLE_3 panel.
            var waitingPanel = true;
            UniSWFUtils.StartInteraction();
            MainBattleBridge.CreateTutorialPanel(TutorialStatusBit.BATTLE_3, () => {
                waitingPanel = false;
                UniSWFUtils.StopInteraction();
            }, 1f);

            while (waitingPanel) { yield return null; }

            yield return UnityUtils.StartCoroutine(presentation);
        }

        /// <summary>
        /// トラップ発動チュートリアル
        /// </summary>
        private IEnumerator InvokeTrapTutorial(IEnumerator presentation)
        {
            // Same presentation-then-panel order as PoisonTutorial, with the BATTLE_4 panel.
            var waitingPanel = true;

            UnityUtils.StartCoroutine((IEnumerator)Routine.Serial(
                presentation,
                Routine2.Func(() => {
                    UniSWFUtils.StartInteraction();
                    MainBattleBridge.CreateTutorialPanel(TutorialStatusBit.BATTLE_4, () => {
                        waitingPanel = false;
                        UniSWFUtils.StopInteraction();
                    }, 1f);
                })));

            while (waitingPanel) { yield return null; }
        }

        /// <summary>
        /// 回復セルチュートリアル
        /// </summary>
        private IEnumerator HealCellTutorial(IEnumerator presentation)
        {
            // Panel-first order, with the BATTLE_5 panel.
            UniSWFUtils.StartInteraction();
            var waitingPanel = true;
            MainBattleBridge.CreateTutorialPanel(TutorialStatusBit.BATTLE_5, () => {
                waitingPanel = false;
                UniSWFUtils.StopInteraction();
            }, 1f);
            while (waitingPanel) { yield return null; }
            yield return UnityUtils.StartCoroutine(presentation);
        }

        /// <summary>
        /// ダメージセルチュートリアル
        /// </summary>
        private IEnumerator DamageCellTutorial(IEnumerator presentation)
        {
            // Panel-first order, with the BATTLE_6 panel.
            UniSWFUtils.StartInteraction();
            var waitingPanel = true;
            MainBattleBridge.CreateTutorialPanel(TutorialStatusBit.BATTLE_6, () => {
                waitingPanel = false;
                UniSWFUtils.StopInteraction();
            }, 1f);
            while (waitingPanel) { yield return null; }
            yield return UnityUtils.StartCoroutine(presentation);
        }
        #endregion
    }
}
