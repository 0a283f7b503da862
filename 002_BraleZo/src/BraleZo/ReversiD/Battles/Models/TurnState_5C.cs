namespace BraleZo.ReversiD.Battles.Models
{
    using System.Collections;
    using System.Linq;
    using Common;
    using Presentations;
    using Skills;
    using Utils;

    internal class TurnState_5C : TurnState
    {
        public TurnState_5C() : base("5C", "駒防御")
        {
            IsConditional = true;
        }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            if (mVisitor.IsPassTraverse) return false;

            // The FlippedSelf check is called with false as its last argument.
            var _5C = InvokingSkills
                .Where(skill => skill.Location.Equals(visitor.Flipped.Last().Location))
                .Where(skill => skill.GetSkillCondition<FlippedSelf>() != null)
                .Where(skill => skill.GetSkillCondition<FlippedSelf>().CanInvoke(skill, mVisitor, visitor, false))
                .ToList();
            var pieceProtections = _5C
                .Where(skill => skill.SkillVerification(SkillVerificationType.PR_S))
                .Where(skill => skill.GetSkillCalcMethod<BySkillDamaged>() == null)
                .ToList();
            var skillPreventables = pieceProtections
                .Where(skill => skill.CanInvoke(mVisitor, visitor))
                .ToList();
            // Only the first invocable protection is kept. With two invocable and one
            // non-invocable, the first is chosen. Only the non-invocable one is reported failed,
            // because Except removes both invocable ones, so the second invocable is neither
            // chosen nor reported.
            visitor.Invoked_5C_PieceProtection = skillPreventables.FirstOrDefault();
            visitor.AddFailedPieceProtection(pieceProtections.Except(skillPreventables).ToList());

            return visitor.Invoked_5C_PieceProtection != null;
        }


        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            // Pass4C is set here and never cleared, so this batch runs on the first Exec only.
            // That batch invokes each PR_S FlippedSelf skill on any cell of the flip line.
            if (!visitor.Pass4C)
            {
                visitor.Pass4C = true;
                InvokingSkills.Where(skill => skill.SkillVerification(SkillVerificationType.PR_S))
                    .Where(skill => skill.GetCondition<FlippedSelf>() != null)
                    .Where(skill => mVisitor.FLines.Flips.Any(cell => skill.Location.Equals(cell.Location)))
                    .ToList()
                    .ForEach(skill => skill.Invoke(skill, mVisitor, stateMachine));
            }

            // Marking the chosen protection dead uses it up, so it cannot protect again.
            if (visitor.Invoked_5C_PieceProtection != null)
                visitor.Invoked_5C_PieceProtection.IsDead = true;
        }

        internal override IEnumerator Presentation(RoutingVisitor visitor,
            ModelVisitor modelVisitor,
            PresentationVisitor pVisitor,
            TurnStateMachine stateMachine)
        {
            // With no protection chosen, an empty routine is played.
            return Routine2.Parallel(
                visitor.Invoked_5C_PieceProtection == null
                    ? Routine2.Empty()
                    : BattlePresentation.PieceProtection(pVisitor, modelVisitor, visitor.Invoked_5C_PieceProtection)
            );
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_5C());
        }
    }
}
