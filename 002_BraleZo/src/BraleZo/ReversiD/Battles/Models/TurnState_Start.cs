/*
 * Marks the start of the turn (state "START"), with no model work. Its Presentation resets the
 * skill display at once and returns an empty routine.
 */
using System.Collections;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models
{
    class TurnState_Start : TurnState
    {
        public TurnState_Start() : base("START", "スタートポイント")
        {
        }

        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            // Initialize runs as soon as Presentation is called, before anything iterates the
            // returned routine.
            SkillDisplayPresentation.Initialize();
            return Routine2.Empty();
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_Start());
        }
    }
}
