/*
 * Applies aura debuffs (state "2E"). HasToBeExec keeps the invoking skills that are DEBUFF auras
 * on the side opposite the turn region and can fire, and stores them in visitor.Invoked_2E. Exec
 * invokes them and then refreshes the back-stage buff info.
 */
using System.Linq;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models
{
    class TurnState_2E : TurnState
    {
        public TurnState_2E() : base("2E", "デバフ(オーラ)")
        {
            IsConditional = true;
        }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            if (mVisitor.IsPassTraverse) return false;
            // The region test selects debuffs that belong to the non-turn side, so they act on the
            // player whose turn it is.
            visitor.Invoked_2E =
                InvokingSkills
                    .Where(skill => skill.Type == SkillType.DEBUFF && skill.IsAura && skill.Region == BattleUtils.InvertRegion(mVisitor.TurnRegion) && skill.CanInvoke(mVisitor, visitor))
                    .ToList();
            return visitor.Invoked_2E.Count > 0;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            visitor.Invoked_2E.ForEach(skill => skill.Invoke(skill, mVisitor, stateMachine));
            mVisitor.UpdateBackStageBuffInfo();
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_2E());
        }

    }
}
