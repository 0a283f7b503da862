namespace BraleZo.ReversiD.Battles.Models
{
    using System.Collections;
    using System.Linq;
    using Battles.Presentations;
    using Common;
    using Skills;
    using UnityEngine;
    using Utils;

    internal class TurnState_5B : TurnState
    {
        public TurnState_5B() : base("5B", "駒反転")
        {
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            if (mVisitor.IsPassTraverse) return;

            var flipLoc = visitor.Flipped.Last().Location;
            var changedSkills = stateMachine.AllSkills
                .Where(skill => skill.HasLocation && skill.Location.Equals(flipLoc))
                .Where(skill => skill.GetSkillCondition<FlippedSelf>() == null)
                .ToList();
            // Skills with a FlippedSelf condition are left alive; the protection step handles them
            // instead.
            changedSkills.ForEach(changed => changed.IsDead = true);
            mVisitor.UpdateProtectionCounterValue();
            visitor.Invoked_5B = changedSkills;
        }

        internal override IEnumerator Presentation(RoutingVisitor visitor,
            ModelVisitor modelVisitor,
            PresentationVisitor pVisitor,
            TurnStateMachine stateMachine)
        {
            if (modelVisitor.IsPassTraverse) return Routine2.Empty();

            // Three removal groups run in parallel. Non-curse skills lose their icons whenever
            // they fail CTR_T or lack FlippedSelf, and Exec stored only skills without
            // FlippedSelf, so every non-curse skill qualifies. Curse skills lose their icons only
            // when IsKeep is set. Protection effects go for PR_S skills and undead effects for
            // UND_S skills, in both cases excluding LifeTimeWatcherDef skills.
            return Routine2.Parallel(
                StatusIconPresentation.RemoveStatusIcons(
                    visitor.Invoked_5B.Where(skill => skill.Type != SkillType.CURSE
                        ? !skill.SkillVerification(SkillVerificationType.CTR_T) ||
                            skill.GetSkillCondition<FlippedSelf>() == null
                        : skill.IsKeep).ToList()),
                Routine2.Parallel(visitor.Invoked_5B
                    .Where(skill => skill.SkillDef is LifeTimeWatcherDef == false)
                    .Where(skill => skill.SkillVerification(SkillVerificationType.PR_S))
                    .Where(skill => skill.GetSkillCondition<FlippedSelf>() == null)
                    .Select(skill => BattlePresentation.RemoveKeepProtectionEffects(modelVisitor, skill))),
                Routine2.Parallel(visitor.Invoked_5B
                    .Where(skill => skill.SkillDef is LifeTimeWatcherDef == false)
                    .Where(skill => skill.SkillVerification(SkillVerificationType.UND_S))
                    .Select(skill => BattlePresentation.RemoveUndeadEffects(modelVisitor, skill))));
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_5B());
        }
    }
}
