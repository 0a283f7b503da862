/*
 * Applies the effects of the latest combo chosen by 4E. For a plain combo the collected list holds
 * just that skill, if it is still in InvokingSkills. For a composite combo it holds the invoked
 * composite children found there. Exec invokes every collected skill whatever its type, and
 * Presentation runs their displays in parallel.
 */
using System.Collections;
using System.Linq;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models
{
    internal class TurnState_4F : TurnState
    {
        public TurnState_4F() : base("4F", "バフ（コンボ）/ 最大HP増加（コンボ）/ 貫通（スキル）") { IsConditional = true; }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            if (InvokingSkills == null || InvokingSkills.Count == 0) return false;

            // Last() throws on an empty list, so this relies on 4E having added a combo first.
            ISkill lastCombo = visitor.Invoked_Combos.Last();
            visitor.Invoked_4F = !lastCombo.IsComposite ? 
                InvokingSkills.Where((skill) => skill == lastCombo).ToList() :
                InvokingSkills.Where((skill) => mVisitor.IsInvokedCompositeChild(skill)).ToList();

            return visitor.Invoked_4F.Count > 0;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            visitor.Invoked_4F.ForEach((skill) =>
            {
                skill.Invoke(skill, mVisitor, stateMachine);
            });
        }

        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            return Routine2.Parallel(visitor.Invoked_4F.Select((skill) =>
            {
                // Skills of other types are still invoked in Exec but show nothing here.
                if (skill.Type == SkillType.BUFF || skill.Type == SkillType.PENETRATE)
                {
                    return BattlePresentation.BuffDisplay(pVisitor, modelVisitor, BuffRegistry.GetBuffAt(modelVisitor.Card.UqId, skill), skill);
                }
                else if (skill.Type == SkillType.EXPAND_HP)
                {
                    return BattlePresentation.ExpandHP(pVisitor, modelVisitor, skill);
                }

                return Routine2.Empty();
            }));
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_4F());
        }
    }
}
