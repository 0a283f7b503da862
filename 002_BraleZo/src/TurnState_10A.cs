/*
 * Handles the cell-change step of a turn: it picks this state's skills that fired and aren't
 * prevented, runs them, retires the primary ones, and hands presentation of the board to the
 * model's cell-change registry.
 */
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;

internal partial class TurnState
{
    #region "10A:マス変更"
    internal class TurnState_10A : TurnState
    {
        public TurnState_10A()
            : base("10A", "マス変更")
        {
            IsConditional = true;
        }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            if (mVisitor.IsPassTraverse)
            {
                return false;
            }
            // The filtered list is stored on the visitor before the HP check because Exec reads it
            // from there instead of filtering again; it keeps only skills found both in the
            // visitor's Invoked_AllSkills and in this state's InvokingSkills.
            visitor.Invoked_10A = visitor.Invoked_AllSkills.Where(
                skill => (InvokingSkills.Contains(skill) && skill.IsPrevented == false)
            ).ToList();
            return (mVisitor.Self_CurrentHP > 0
                &&  visitor.Invoked_10A.Count > 0);
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            var invokedSD = visitor.Invoked_10A;
            invokedSD.ForEach(
                skill =>
                {
                    skill.Invoke(skill, mVisitor, stateMachine);
                    // Primary skills are flagged IsDead right after being invoked; non-primary
                    // skills are left as they are.
                    if (skill.IsPrimary == true)
                    {
                        skill.IsDead = true;
                    }
                });
        }

        internal override System.Collections.IEnumerator Presentation(
            RoutingVisitor visitor,
            ModelVisitor modelVisitor,
            PresentationVisitor pVisitor,
            TurnStateMachine stateMachine)
        {
            // The registry's Presentation call is wrapped in a lambda handed to Routine2.Lazy
            // rather than being made while this method runs.
            return Routine2.Lazy(() => {
                return modelVisitor.CellModifyRegistroy.Presentation(modelVisitor.Board);
            });
        }

        #region ILiveAssets

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_10A());
        }

        #endregion
    }
    #endregion
}
