/*
 * Invokes skill damage and drain for skills already in the invoked set, or invoked as composite
 * children, that still pass CanInvoke, in the order they were invoked. Pass traversals skip it
 * unless they are also clock bomb traversals. The stored Invoked_5F is also what step 5D checks
 * before reacting in a clock bomb traversal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Battles.Models
{
    internal class TurnState_5F : TurnState
    {
        public TurnState_5F() : base("5F", "ダメージ（スキル）ドレイン（スキル）")
        {
            IsConditional = true;
        }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            if (mVisitor.IsPassTraverse && !mVisitor.IsClockBombTraverse) { return false; }
            visitor.Invoked_5F = InvokingSkills
                                    .Where(skill => visitor.Invoked_AllSkills.Contains(skill) || mVisitor.IsInvokedCompositeChild(skill))
                                    .Where(skill => skill.CanInvoke(mVisitor, visitor))
                                    .ToList();
            // Nothing runs if the acting side had no HP left before physical counter damage.
            return mVisitor.Self_CurrentHP_BeforePhysicalCounterDMG > 0 && visitor.Invoked_5F.Count > 0;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            // Sorts the list in place, so Presentation shows the skills in the same order they
            // were invoked.
            visitor.SortAsInvokedOrder(visitor.Invoked_5F);
            visitor.Invoked_5F.ForEach(skill => skill.Invoke(skill, mVisitor, stateMachine));
        }

        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            // In a clock bomb traversal, each invoked skill's board cell also plays its clock
            // effect.
            var clockPresentation = modelVisitor.IsClockBombTraverse
                                  ? Routine2.Parallel(visitor.Invoked_5F.Select(skill => GameBoardView.Instance.GetCellByLocation(skill.Location).FireClockView()))
                                  : Routine2.Empty();

            // The UI, the skill displays and any clock effects all start together.
            return Routine2.Parallel(
                BattlePresentation.ShowUI(),
                BattlePresentation.CreateSkillDisplay(modelVisitor, pVisitor, visitor, SkillDisplayPresentation.CreateSkillDisplays(visitor.Invoked_5F, modelVisitor)),
                clockPresentation
            );
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_5F());
        }
    }
}
