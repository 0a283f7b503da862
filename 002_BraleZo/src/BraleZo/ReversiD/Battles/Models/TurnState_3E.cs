/*
 * Fires the seal skills in the region opposite the current turn that pass CanInvoke, giving each
 * the state machine's full skill list. Presentation, in parallel, plays a sound, adds a status
 * icon for the placed skill and shows the invoke effect of the first fired skill.
 */
using System.Linq;
using System.Collections;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>封印スキル発動</summary>
    class TurnState_3E : TurnState
    {
        public TurnState_3E() : base("3E", "封印(スキル)（毒）")
        {
            IsConditional = true;
        }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // 封印は置いた盤面にハマったときに対象なので、3Dで置いたときに発動。
            visitor.Invoked_3E = InvokingSkills.Where(s => s.Region == BattleUtils.InvertRegion(mVisitor.TurnRegion) && s.CanInvoke(mVisitor, visitor)).ToList();
            return visitor.Invoked_3E.Count > 0;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            // This Invoke overload also receives stateMachine.AllSkills alongside the usual
            // arguments.
            visitor.Invoked_3E.ForEach(s => s.Invoke(s, mVisitor, stateMachine, stateMachine.AllSkills));
        }

        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            return Routine2.Parallel(
                Routine2.Func(() => AudioManager.PlayAudioEvent("sfx_btl025")),
                StatusIconPresentation.AddStatusIcon(modelVisitor.PlacedSkill, modelVisitor.PlayersRegion, false),
                BattlePresentation.SkillInvokeEffect(visitor.Invoked_3E.FirstOrDefault(), modelVisitor));
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_3E());
        }
    }
}
