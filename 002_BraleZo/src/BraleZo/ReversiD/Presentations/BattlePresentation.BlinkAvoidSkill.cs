/*
 * Switches the shown prevented state of poison skills in one region on or off. It builds three
 * groups of UI routines and hands them to Routine2.Parallel: backstage pieces of aura skills,
 * status icons for every matched skill, and board pieces whose primary non-aura poison skill has
 * the UqId of a matched skill. BlinkAvoidSkill takes its skills from the state machine and calls
 * UnPrevent or SetPrevent(false). UnBlinkAvoidSkill takes them from the model visitor's
 * InvokedAvoidSkills and calls Prevent or SetPrevent(true).
 */
using System;
using System.Collections;
using System.Linq;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Presentations
{
    public static partial class BattlePresentation
    {
        /// <summary>
        /// Rユニットの毒スキルを発動させるナメてんのか何なのかわかんねぇやつ
        /// </summary>
        public static IEnumerator BlinkAvoidSkill(Common.Region region, IBattleUI ui, IBattleUI iconUi, RoutingVisitor visitor, Models.ModelVisitor mVisitor)
        {
            // Skills already flagged IsPrevented are left out. The query is lazy, so it runs again
            // each time it is enumerated below, including once per board cell inside Any.
            var targetSkills = visitor.StateMachine.AllSkills.Where(s => s.Region == region && s.Type == SkillType.POISON && !s.IsPrevented);

            return Routine2.Parallel(
                Routine2.Parallel(targetSkills.Where(s => s.IsAura).Select(s => ui.BackStagePieces.FirstOrDefault(bsp => bsp.SkillUqId_Primary == s.UqId).UnPrevent())),
                Routine2.Parallel(targetSkills.Select(s => iconUi.Icon_status.SetPrevent(false, s.UqId))),
                Routine2.Parallel(mVisitor.Board.FilledCells.Where(c => c.Region == region && c.HasCard && c.Card.Skill_Primary != null)
                    .Where(c => c.Card.Skill_Primary.Type == SkillType.POISON && !c.Card.Skill_Primary.IsAura)
                    .Where(c => targetSkills.Any(s => s.UqId == c.Card.Skill_Primary.UqId))
                    .Select(c => GameBoardView.Instance.GetCellByLocation(c.Location).Piece.UnPrevent())));
        }

        /// <summary>
        /// Rユニットの毒スキルの発動を停止させるナメてんのか何なのかわかんねぇやつ
        /// </summary>
        public static IEnumerator UnBlinkAvoidSkill(Common.Region region, IBattleUI ui, IBattleUI iconUi, Models.ModelVisitor mVisitor)
        {
            // Unlike BlinkAvoidSkill, this has no IsPrevented filter: every poison skill of the
            // region in InvokedAvoidSkills is matched.
            var targetSkills = mVisitor.InvokedAvoidSkills.Where(s => s.Region == region && s.Type == SkillType.POISON);

            return Routine2.Parallel(
                Routine2.Parallel(targetSkills.Where(s => s.IsAura).Select(s => ui.BackStagePieces.FirstOrDefault(bsp => bsp.SkillUqId_Primary == s.UqId).Prevent())),
                Routine2.Parallel(targetSkills.Select(s => iconUi.Icon_status.SetPrevent(true, s.UqId))),
                Routine2.Parallel(mVisitor.Board.FilledCells.Where(c => c.Region == region && c.HasCard && c.Card.Skill_Primary != null)
                    .Where(c => c.Card.Skill_Primary.Type == SkillType.POISON && !c.Card.Skill_Primary.IsAura)
                    .Where(c => targetSkills.Any(s => s.UqId == c.Card.Skill_Primary.UqId))
                    .Select(c => GameBoardView.Instance.GetCellByLocation(c.Location).Piece.Prevent())));
        }
    }
}
