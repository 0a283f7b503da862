namespace BraleZo.ReversiD.Battles.Models
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Presentations;
    using Utils;

    internal class TurnState_5A : TurnState
    {
        public TurnState_5A() : base("5A", "ショット")
        {
            IsConditional = true;
        }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // With no flip line, or an empty one, there is nothing to shoot.
            if (visitor.Flines == null) return false;

            var flips = visitor.Flines.Flips;
            if (flips == null || flips.Count == 0) return false;

            // Except keeps the order of flips. For flips [A,B,C] with Flipped [A], next is B and
            // the count is 2 of 3. On the following pass C brings the count to 3, which sets
            // ShootEnd. Once all are recorded, next is null and the step stops.
            var next = flips.Except(visitor.Flipped).FirstOrDefault();

            if (next != null) visitor.Flipped.Add(next);

            if (flips.Count == visitor.Flipped.Count) visitor.ShootEnd = true;

            return next != null;
        }

        internal override IEnumerator Presentation(RoutingVisitor visitor,
            ModelVisitor modelVisitor,
            PresentationVisitor pVisitor,
            TurnStateMachine stateMachine)
        {
            // These values are captured now because the routine is deferred. The deferred routine
            // then uses this pass's cell, its zero-based index and the end flag, even if later
            // passes change Flipped or ShootEnd.
            var flip = visitor.Flipped.Last();
            var fcount = visitor.Flipped.Count - 1;
            var shootEnd = visitor.ShootEnd;
            return Routine2.Lazy(() => LazyPresentation(visitor, modelVisitor, pVisitor, flip, fcount, shootEnd));
        }

        IEnumerator LazyPresentation(RoutingVisitor visitor,
            ModelVisitor modelVisitor,
            PresentationVisitor pVisitor,
            ICell cell,
            int flipCount,
            bool shootEnd)
        {
            // A null PieceCounters list counts as no counter. Otherwise the cell is a counter if
            // any counter skill sits on its location.
            var isCounter = visitor.PieceCounters != null &&
                            visitor.PieceCounters.Count(skill => skill.Location.Equals(cell.Location)) > 0;
            return BattlePresentation.ShootAndFlip(pVisitor, modelVisitor, visitor, cell, flipCount, isCounter,
                shootEnd);
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_5A());
        }
    }
}
