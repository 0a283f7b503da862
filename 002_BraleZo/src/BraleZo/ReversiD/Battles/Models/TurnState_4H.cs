/*
 * Plays an on-board particle effect for the skill started in 4C, and runs only when Invoked_4C is
 * set. ParticleManager picks the effect id from that skill and the trap-combo state. The last flag
 * passed to FXOnBoard is true only for kept skills that are not traps.
 */
using System.Collections;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Utils;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    internal class TurnState_4H : TurnState
    {
        public TurnState_4H() : base("4H", "盤上スキルパーティクル") { IsConditional = true; }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            return visitor.Invoked_4C != null;
        }

        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            var skill = visitor.Invoked_4C;
            var fxId = ParticleManager.GetFxIdBySkill(skill, modelVisitor.TrapComboStatusManager);

            return Routine2.Parallel(
                BattlePresentation.FXOnBoard(modelVisitor.PlayersRegion, modelVisitor.IsPlayersTurn, skill, fxId, Vector3.zero, Vector3.one, Quaternion.identity, skill.IsKeep && !skill.IsTrap)
            );
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_4H());
        }
    }
}
