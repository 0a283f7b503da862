/*
 * Levels up deadly poison: it gathers this state's live, unprevented skills belonging to the
 * region opposite the turn's region, and when the opponent still has HP it presents their update.
 * It defines no Exec of its own.
 */
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Effects;

internal partial class TurnState
{
    #region "9C:猛毒のレベルアップ"
    internal class TurnState_9C : TurnState
    {
        public TurnState_9C()
            : base("9C", "猛毒のレベルアップ")
        {
            IsConditional = true;
        }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            var invertedRegion = BattleUtils.InvertRegion(mVisitor.TurnRegion);
            // InvertRegion of the turn region selects the skills of the side whose turn it isn't,
            // and dead or prevented ones are dropped.
            visitor.Invoked_9C = (from deadlyPoison in InvokingSkills
                                  where (deadlyPoison.Region == invertedRegion && deadlyPoison.IsPrevented == false && deadlyPoison.IsDead == false)
                                  select deadlyPoison).ToList();
            return (visitor.Invoked_9C.Count > 0
                && mVisitor.Opponent_CurrentHP > 0);
        }
        internal override System.Collections.IEnumerator Presentation(
            RoutingVisitor visitor,
            ModelVisitor modelVisitor,
            PresentationVisitor pVisitor,
            TurnStateMachine stateMachine)
        {
            var invokedSD = visitor.Invoked_9C;
            // Passes the next turn number, so on TurnCount 3 the update receives 4.
            return BattlePresentation.UpdateDeadlyPoison(invokedSD, modelVisitor.TurnCount + 1);
        }

        #region ILiveAssets

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_9C());
        }

        #endregion
    }
    #endregion
}
