/*
 * Applies skill-based debuffs (state "2F"). The decision to run is left to the base class, except
 * during a pass traverse. Exec builds its own list of DEBUFF skills that are not auras, are kept,
 * belong to the side opposite the turn region and can fire. It invokes them and records them in
 * visitor.Invoked_2F.
 */
using System.Linq;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models
{
    // デバフ(スキル)
    class TurnState_2F : TurnState
    {
        public TurnState_2F() : base("2F", "デバフ(スキル)")
        {
            IsConditional = true;
        }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            if (mVisitor.IsPassTraverse) return false;
            return base.HasToBeExec(visitor, mVisitor);
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            // The list is built here rather than in HasToBeExec, so Invoked_2F is only set when
            // Exec actually runs.
            var invoked2F =
                InvokingSkills
                    .Where(skill => skill.Type == SkillType.DEBUFF && !skill.IsAura && skill.IsKeep && skill.Region == BattleUtils.InvertRegion(mVisitor.TurnRegion) && skill.CanInvoke(mVisitor, visitor))
                    .ToList();
            invoked2F.ForEach(skill => skill.Invoke(skill, mVisitor, stateMachine));
            // Invoked_2F is assigned after invoking, so it lists exactly the skills that fired.
            visitor.Invoked_2F = invoked2F;
            mVisitor.UpdateBackStageBuffInfo();
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_2F());
        }
    }
}
