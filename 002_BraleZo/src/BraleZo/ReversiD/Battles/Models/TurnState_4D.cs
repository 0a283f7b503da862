/*
 * Applies the buff, max-HP and penetrate effects of the placed skill, or of its invoked composite
 * children, once they have started. HasToBeExec collects the qualifying skills into Invoked_4D.
 * Exec invokes each of them, and Presentation shows the display for a single skill.
 */
using System.Collections;
using System.Linq;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models
{
    internal class TurnState_4D : TurnState
    {
        public TurnState_4D() : base("4D", "バフ（スキル）/ 最大HP増加（スキル）/ 貫通 (スキル)") { IsConditional = true; }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // A skill qualifies only if it is not an aura, has started, and is either the placed
            // skill (matched by UqId) or an invoked composite child. It must also have one of the
            // three types and pass CanInvoke.
            visitor.Invoked_4D = InvokingSkills
                .Where((skill) => !skill.IsAura && skill.IsStarted && (mVisitor.PlacedSkill.UqId == skill.UqId || mVisitor.IsInvokedCompositeChild(skill))
                       && (skill.Type == SkillType.BUFF || skill.Type == SkillType.EXPAND_HP || skill.Type == SkillType.PENETRATE) && skill.CanInvoke(mVisitor, visitor))
                .ToList();

            return visitor.Invoked_4D.Count > 0;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            visitor.Invoked_4D.ForEach((skill) =>
            {
                skill.Invoke(skill, mVisitor, stateMachine);

                if (skill.Type == SkillType.BUFF || skill.Type == SkillType.PENETRATE)
                {
                    // Kept buff and penetrate skills leave InvokingSkills after this invocation,
                    // so later steps that read the list no longer see them.
                    if (skill.IsKeep) InvokingSkills.Remove(skill);
                }

                if (SkillUtils.IsChargeType(skill.SkillDef))
                {
                    // Charge-type skills have their charge entry removed by UqId once invoked.
                    mVisitor.ChargedValueRegistry.RemoveChargeSkill(skill.UqId);
                }
            });
        }

        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            ISkill placedSkill = modelVisitor.PlacedSkill;
            // For a composite placed skill only the first collected child is shown. The list is
            // non-empty because the step runs only when HasToBeExec found at least one skill.
            ISkill skill = SkillUtils.IsCompositeSkill(placedSkill) ? visitor.Invoked_4D[0] : placedSkill;

            bool isBuffType = skill.Type == SkillType.BUFF;
            bool isPenetrateType = skill.Type == SkillType.PENETRATE;

            if (isBuffType || isPenetrateType)
            {
                // Reads the buff registered for the card's UqId and this skill.
                return BattlePresentation.BuffDisplay(pVisitor, modelVisitor, BuffRegistry.GetBuffAt(modelVisitor.Card.UqId, skill), skill);
            }
            else if (skill.Type == SkillType.EXPAND_HP)
            {
                return BattlePresentation.ExpandHP(pVisitor, modelVisitor, skill);
            }

            return Routine2.Empty();
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_4D());
        }
    }
}
