/*
 * Closes the skill phase of the turn. Exec calls FixPenetrateFlag and marks dead every skill in
 * KillingSkills except those that are both kept and started. Presentation reverts the camera zoom
 * for the skill recorded by 4C.
 */
using System.Linq;
using System.Collections;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models
{
    internal class TurnState_4G : TurnState
    {
        public TurnState_4G() : base("4G", "カメラズームアウト") { }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            mVisitor.FixPenetrateFlag();
            // For example, a kept skill that never started is killed, while a kept skill that did
            // start survives.
            KillingSkills.Where((skill) => !(skill.IsKeep && skill.IsStarted)).ToList().ForEach((skill) => skill.IsDead = true);
        }

        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            return BattlePresentation.RevertCamZoom(pVisitor, visitor.Invoked_4C);
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_4G());
        }
    }
}
