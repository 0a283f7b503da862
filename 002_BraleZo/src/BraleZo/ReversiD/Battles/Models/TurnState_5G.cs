/*
 * A conditional step that never runs in pass traversals and otherwise runs only when Invoked_4C is
 * null. It changes no state here, and its presentation is an empty routine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Battles.Models
{
    internal class TurnState_5G : TurnState
    {
        public TurnState_5G() : base("5G", "スキルなしキャラの時間調整")
        {
            IsConditional = true;
        }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            if (mVisitor.IsPassTraverse) { return false; }

            return visitor.Invoked_4C == null;
        }

        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            return Routine2.Empty();
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_5G());
        }
    }
}
