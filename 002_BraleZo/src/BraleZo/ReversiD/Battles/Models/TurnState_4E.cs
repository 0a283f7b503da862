/*
 * Fires one combo skill per pass. HasToBeExec picks the next combo and appends it to
 * Invoked_Combos. That is how Exec and Presentation find it, as the last entry, and how later
 * checks avoid picking it again. Exec records the combo's location, adds it to Invoked_4E and
 * Invoked_AllSkills, and invokes it directly only when it is composite.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models
{
    internal class TurnState_4E : TurnState
    {
        public TurnState_4E() : base("4E", "コンボ発動") { IsConditional = true; }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            if (InvokingSkills == null || InvokingSkills.Count == 0) return false;
            if (visitor.Flines == null) return false;

            // A candidate must be in InvokingSkills, not yet in Invoked_Combos, and on a flip-line
            // tail cell. It must also pass its test: CanStart for curse or composite skills,
            // CanInvoke for the rest. Finally it must not be prevented or dead, and the trap-combo
            // manager must report it active.
            var nextComboSkill = InvokingSkills
                .Except(visitor.Invoked_Combos)
                .Where((invokingSkill) => 
                    visitor.Flines.Tails.Any((cell) => cell.Location.Equals(invokingSkill.Location)
                ))
                .Where((invokingSkill) => (invokingSkill.Type == SkillType.CURSE ? invokingSkill.CanStart(mVisitor, visitor) : (
                    !invokingSkill.SkillDef.IsComposite ? invokingSkill.CanInvoke(mVisitor, visitor) : invokingSkill.CanStart(mVisitor, visitor)
                  )) && !invokingSkill.IsPrevented && !invokingSkill.IsDead)
                .Where(mVisitor.TrapComboStatusManager.IsComboActive)
                .ToList();

            if (nextComboSkill.Count == 0) return false;

            // When several qualify, the first in InvokingSkills order is taken. Only that one is
            // added to Invoked_Combos, so the others stay eligible for a later check.
            ISkill skill = nextComboSkill[0];
            visitor.Invoked_Combos.Add(skill);
            return true;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            ISkill skill = visitor.Invoked_Combos.Last();
            mVisitor.InvokedComboLoc.Add(skill.Location);

            visitor.Invoked_4E.Add(skill);
            visitor.Invoked_AllSkills.Add(skill);

            // Only composite combos are invoked here; 4F invokes a plain combo.
            if (SkillUtils.IsCompositeSkill(skill))
            {
                skill.Invoke(skill, mVisitor, stateMachine);
            }

            // Confusion and curse combos log a KPI entry with value 0.
            if (skill.Type == SkillType.CONFUSION || skill.Type == SkillType.CURSE)
            {
                mVisitor.AddKPILog(skill, 0F);
            }
        }

        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor mVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            return BattlePresentation.Combo(pVisitor, visitor.Invoked_Combos.Last(), mVisitor);
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_4E());
        }
    }
}
