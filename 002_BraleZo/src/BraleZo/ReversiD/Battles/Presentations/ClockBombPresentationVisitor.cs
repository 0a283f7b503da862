/*
 * Gathers the presentation routines a clock-bomb turn produces into fixed named slots and plays
 * them in one preset order. AddPresentation stores each routine in the slot for its key, and the
 * chain built in the constructor reads those slots only when it reaches them, so routines added
 * after construction still play. After the slots, protection effects refresh alongside a lights
 * revert followed by showing skill icons and clocks together.
 */
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;


namespace BraleZo.ReversiD.Battles.Presentations
{
    public class ClockBombPresentationVisitor : PresentationVisitor
    {
        /// <summary>
        /// Each slot starts as an empty routine, so a slot that never receives a presentation still
        /// holds a routine instead of null.
        /// </summary>
        private IEnumerator presentation_2D = Routine2.Empty();
        private IEnumerator presentation_5H = Routine2.Empty();
        private IEnumerator presentation_5F = Routine2.Empty();
        private IEnumerator presentation_7A = Routine2.Empty();
        private IEnumerator presentation_8F = Routine2.Empty();
        private IEnumerator presentation_9A = Routine2.Empty();

        public ClockBombPresentationVisitor(int battleId, bool isPlayersTurn, bool isPassTraverse)
            : base(battleId, null, isPlayersTurn, false, null)
        {
            // The lambdas read the slot fields when they run, not when the chain is built, so any
            // AddPresentation call made before a slot is reached takes effect. The order is 5H,
            // 5F, 7A, 8F, 9A, then 2D last. A one-second wait is appended only when it is neither
            // the player's turn nor a pass traverse.
            Presentation = Routine2.Serial(
                Routine2.Lazy(() => presentation_5H),
                Routine2.Lazy(() => presentation_5F),
                Routine2.Lazy(() => presentation_7A),
                Routine2.Lazy(() => presentation_8F),
                Routine2.Lazy(() => presentation_9A),
                Routine2.Lazy(() => presentation_2D),
                Routine2.Parallel(
                    Routine2.Lazy(BattlePresentation.RefreshKeepProtectionEffects),
                    Routine2.Lazy(() => Routine2.Serial(
                        LightsManager.Revert(),
                        Routine2.Parallel(
                            SkillIconLv.ShowAll(),
                            AbstractClockView.ShowAll()
                            )))),
                isPlayersTurn || isPassTraverse ? Routine2.Empty() : Routine2.Wait(1f));
        }

        public override void AddPresentation(string at, IEnumerator presentation, int turnCount, RoutingVisitor visitor)
        {
            // Keys other than the six listed are ignored, and a second call with the same key
            // replaces the routine stored earlier.
            switch (at)
            {
                case "2D":
                    presentation_2D = presentation;
                    break;

                case "5H":
                    presentation_5H = presentation;
                    break;

                case "5F":
                    presentation_5F = presentation;
                    break;

                case "7A":
                    presentation_7A = presentation;
                    break;

                case "8F":
                    presentation_8F = presentation;
                    break;

                case "9A":
                    presentation_9A = presentation;
                    break;
            }
        }
    }
}
