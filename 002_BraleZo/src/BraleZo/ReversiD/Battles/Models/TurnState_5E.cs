/*
 * Runs skill enhancement for the current turn, but only while the acting side had HP above zero
 * before physical counter damage and at least one skill in InvokingSkills passes CanInvoke. Each
 * enhancing skill must have a HasSkillOnBoard condition. That condition's filter selects matching
 * skills from all skills on the board, the result is narrowed to the side the condition targets,
 * and the list is passed into the skill's Invoke.
 */
using System.Linq;
using UnityEngine;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Battles.Views;

namespace BraleZo.ReversiD.Battles.Models
{
    internal class TurnState_5E : TurnState
    {
        public TurnState_5E() : base("5E", "スキル強化")
        {
            IsConditional = true;
        }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            visitor.Invoked_5E = InvokingSkills.Where(s => s.CanInvoke(mVisitor, visitor)).ToList();
            return mVisitor.Self_CurrentHP_BeforePhysicalCounterDMG > 0 && visitor.Invoked_5E.Count > 0;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            visitor.Invoked_5E.ForEach(skill =>
            {
                var cond = skill.GetCondition<HasSkillOnBoard>();
                if (cond == null)
                {
                    // A skill without HasSkillOnBoard is skipped with an error, and the remaining
                    // skills still run.
                    UnityEngine.Debug.LogError($"エンハンススキル[{skill}]は\nHasSkillOnBoardが条件ではないため実行できない.");
                    return;
                }

                var skillTarget = cond.Target;
                // SELF maps to the skill's own region and ENEMY maps to the opposite region. For
                // example, an ENEMY-target skill owned by one side filters the other side's
                // skills.
                var targetRegion = (skillTarget == SkillTarget.SELF) ? skill.Region : (skillTarget == SkillTarget.ENEMY) ? skill.Region.InvertRegion() : Region.BOTH;

                var filteredSkills = cond.SkillFilter
                .Filter(
                    stateMachine.AllSkills
                    , mVisitor.FLines
                    , mVisitor.TrapComboStatusManager
                    , mVisitor.IsClockBombTraverse
                    , mVisitor.SummonInfos
                )
                .Where(s => skillTarget == SkillTarget.BOTH || s.Region == targetRegion);

                skill.Invoke(skill, mVisitor, stateMachine, filteredSkills.ToList());
            });
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_5E());
        }
    }
}
