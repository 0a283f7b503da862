/*
 * Applies the effect of a special board cell at the head of the flip lines for the side taking the
 * turn. HasToBeExec decides which effect applies and stores it in the routing visitor's
 * Invoke_3H_Reason. Exec reads that stored reason to apply a stat bonus, heal, damage or skill
 * cancellation through the model visitor. Presentation reads it again to choose the animation.
 * HasToBeExec therefore has to run before Exec and Presentation in the same pass.
 */
using System;
using System.Collections;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models
{
    class TurnState_3H : TurnState
    {
        public TurnState_3H() : base("3H", "特殊マス") { IsConditional = true; }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // Without a board or a flip-line head there is no cell to inspect, so the step is
            // skipped.
            if (mVisitor.Board == null) return false;
            if (mVisitor.FLines == null || mVisitor.FLines.Head == null) return false;

            ILocation location = mVisitor.FLines.Head.Location;
            if (location == null) return false;

            ICell cell = mVisitor.Board.GetCellByLocation(location);
            // A question cell draws its effect at random, and this branch never looks at who owns
            // the cell.
            if (cell.SpecialCellType == SpecialCellType.QUESTION)
            {
                // Simulated turns skip question cells entirely, so a simulation never consumes the
                // seed.
                if (mVisitor.IsSimulation) return false;

                // Next(0, 4) excludes its upper bound and yields 0 to 3, one value for each of the
                // four cases below. A Random built from the same seed value repeats the same draw,
                // so the effect chosen for a given seed is reproducible.
                RandomSeed seed = mVisitor.GetRandomSeedForQuestionCell();
                var random = new Random(seed.Seed);
                var type = random.Next(0, 4);
                switch (type)
                {
                    case 0:
                        visitor.Invoke_3H_Reason = Reason.HAS_CELL_CHARA_BUFF;
                        break;
                    case 1:
                        visitor.Invoke_3H_Reason = Reason.HAS_CELL_HEAL;
                        break;
                    case 2:
                        visitor.Invoke_3H_Reason = Reason.HAS_CELL_DMG_A;
                        break;
                    case 3:
                        visitor.Invoke_3H_Reason = Reason.HAS_CELL_DMG_B;
                        break;
                }
            }
            else if (cell.SpecialCellOwner == Region.BOTH || cell.SpecialCellOwner == mVisitor.TurnRegion)
            {
                // Other cells act only when owned by both sides or by the side taking the turn.
                // The checks run in order and the first match wins: a tribe bonus of ALL beats the
                // cell's type, and a matching tribe bonus beats HEAL, DMG_A, DMG_B and SAVOID.
                if (cell.TribeBonus == Tribe.ALL)
                {
                    visitor.Invoke_3H_Reason = Reason.HAS_CELL_CHARA_BUFF;
                }
                else if (cell.TribeBonus != Tribe.UNKNOWN && cell.TribeBonus == mVisitor.Card.Tribe)
                {
                    // Reached only when the bonus is not UNKNOWN, so a card whose tribe is also
                    // UNKNOWN never gets the tribe bonus.
                    visitor.Invoke_3H_Reason = Reason.HAS_CELL_TRIBE;
                }
                else if (cell.SpecialCellType == SpecialCellType.HEAL)
                {
                    visitor.Invoke_3H_Reason = Reason.HAS_CELL_HEAL;
                }
                else if (cell.SpecialCellType == SpecialCellType.DMG_A)
                {
                    visitor.Invoke_3H_Reason = Reason.HAS_CELL_DMG_A;
                }
                else if (cell.SpecialCellType == SpecialCellType.DMG_B)
                {
                    visitor.Invoke_3H_Reason = Reason.HAS_CELL_DMG_B;
                }
                else if (cell.SpecialCellType == SpecialCellType.SAVOID)
                {
                    visitor.Invoke_3H_Reason = Reason.HAS_CELL_SAVOID;
                }
            }

            // The step runs only when the reason chosen above compares greater than zero.
            return visitor.Invoke_3H_Reason > 0;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            // Each reason maps to one model call. SAVOID instead marks the placed skill dead, and
            // the later steps read that through IsDead (4A, 4B and 4C all check it).
            switch (visitor.Invoke_3H_Reason)
            {
                case Reason.HAS_CELL_CHARA_BUFF: mVisitor.AddBonusByCharaBuffCell(); break;
                case Reason.HAS_CELL_TRIBE: mVisitor.AddBonusByTribeCell(); break;
                case Reason.HAS_CELL_HEAL: mVisitor.AddHealByCellBonus(); break;
                case Reason.HAS_CELL_DMG_A: mVisitor.AddDMGByCellDMG_A(); break;
                case Reason.HAS_CELL_DMG_B: mVisitor.AddDMGByCellDMG_B(); break;
                case Reason.HAS_CELL_SAVOID:
                    mVisitor.PlacedSkill.IsDead = true;
                    break;
            }

            // Cell damage can bring the acting side's HP to zero. In a real battle that ends the
            // traversal and clears Flip_Bonus, while simulations carry on.
            if (mVisitor.Self_CurrentHP <= 0 && !mVisitor.IsSimulation)
            {
                visitor.QuitTraverse = true;
                mVisitor.Flip_Bonus = 0F;
            }
        }

        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            // Both bonus kinds use the tribe-bonus animation at the head location and differ only
            // in the tribe shown. Every other reason goes to ShowSpecialCellFX.
            if (visitor.Invoke_3H_Reason == Reason.HAS_CELL_CHARA_BUFF)
            {
                return BattlePresentation.ShowTribeCellBonus(pVisitor, modelVisitor.FLines.Head.Location, Tribe.ALL, modelVisitor.EnhancedATKInBackStage);
            }
            else if (visitor.Invoke_3H_Reason == Reason.HAS_CELL_TRIBE)
            {
                return BattlePresentation.ShowTribeCellBonus(pVisitor, modelVisitor.FLines.Head.Location, modelVisitor.Card.Tribe, modelVisitor.EnhancedATKInBackStage);
            }

            return BattlePresentation.ShowSpecialCellFX(pVisitor, modelVisitor, visitor.Invoke_3H_Reason);
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_3H());
        }
    }
}
