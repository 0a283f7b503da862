/*
 * Decides whether the placed skill counts as invoked and zooms the camera to match. The flag is
 * false for a NullSkill or a dead skill. It is stored on the routing visitor because later steps,
 * 4B among them, read it.
 */
using System.Collections;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models
{
    internal class TurnState_4A : TurnState
    {
        public TurnState_4A() : base("4A", "カメラズームイン") { }

        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            ISkill skill = modelVisitor.PlacedSkill;
            bool invokedPlacedSkill = !(skill is NullSkill) && !skill.IsDead;
            visitor.InvokedPlacedSkill = invokedPlacedSkill;
            return BattlePresentation.CameraZoom(pVisitor, invokedPlacedSkill);
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_4A());
        }
    }
}
