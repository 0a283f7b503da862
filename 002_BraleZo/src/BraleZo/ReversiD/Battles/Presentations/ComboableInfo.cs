/*
 * Holds three groups of board cell views computed for one selected card and turns them into board
 * blinking and skill-icon highlights. The groups are fixed at construction. Blinking also reads
 * ComboablePresentation.puttableCellViews, so that presentation must be initialized first.
 */
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Battles.Presentations
{
    public class ComboableInfo
    {
        internal ComboableInfo(IEnumerable<GameBoardCellView> skillTriggerCells, IEnumerable<GameBoardCellView> comboTriggerCells, IEnumerable<GameBoardCellView> comboableCells)
        {
            SkillTriggerCells = skillTriggerCells;
            ComboTriggerCells = comboTriggerCells;
            ComboableCells = comboableCells;
        }

        internal IEnumerable<GameBoardCellView> SkillTriggerCells { get; private set; }

        internal IEnumerable<GameBoardCellView> ComboTriggerCells { get; private set; }

        internal IEnumerable<GameBoardCellView> ComboableCells { get; private set; }

        internal void BlinkPuttableCells()
        {
            // Splits the cells into three groups: puttable cells that trigger nothing, skill
            // triggers that are not combo triggers, and combo triggers. For example, puttable
            // {A,B,C}, skill triggers {B,C} and combo triggers {C} give {A}, {B} and {C}.
            GameBoardView.Instance.BlinkCells(
                ComboablePresentation.puttableCellViews.Except(SkillTriggerCells),
                SkillTriggerCells.Except(ComboTriggerCells),
                ComboTriggerCells
                );
        }

        internal void HighlightBSSkillIcons(ICard selected)
        {
            // The backstage icon blinks only when placing the card can trigger its skill on at
            // least one cell.
            if (SkillTriggerCells.Count() <= 0)
            {
                return;
            }

            PlayerUI.Instance.StartBlinkBSSkillIcon(selected.UqId);
        }

        internal void HighlightComboSkillIcons()
        {
            // Only comboable cells that already hold a piece have an icon to blink; empty cells
            // are skipped.
            ComboableCells.Where(cell => cell.HasPiece)
                          .Select(cell => cell.Piece)
                          .ToList()
                          .ForEach(piece => piece.StartBlinkSkillIcon());
        }
    }
}
