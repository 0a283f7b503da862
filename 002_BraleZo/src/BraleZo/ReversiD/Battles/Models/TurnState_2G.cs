/*
 * Runs back-stage lock skills (state "2G"). HasToBeExec selects started, live, invokable skills
 * only when the player's own back stage holds more than one card. Exec invokes each selected skill
 * once and then marks it dead. If the back stage ends up locked, the front entry's id is recorded
 * as the forced entry.
 */
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models
{
    // 手駒ロック(スキル)
    class TurnState_2G : TurnState
    {
        public TurnState_2G() : base("2G", "手駒ロック(スキル)実行")
        {
            IsConditional = true;
        }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            if (mVisitor.IsPassTraverse) return false;
            // A missing deck or back stage counts as an empty list, so the check below returns no
            // skills.
            var backStages = mVisitor.Deck_self?.BackStage?.AllEntries ?? new List<ICard>();
            // With one card or none in the back stage, no skill is selected, so this state does
            // not run.
            visitor.Invoked_2G = backStages.Count > 1 ?
                InvokingSkills
                    .Where(skill => skill.IsStarted && !skill.IsDead && skill.CanInvoke(mVisitor, visitor))
                    .ToList()
                    : new List<ISkill>();
            return visitor.Invoked_2G.Count > 0;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            visitor.Invoked_2G.ForEach(skill =>
            {
                skill.Invoke(skill, mVisitor, stateMachine);
                // Marking the skill dead means later HasToBeExec calls filter it out, and End
                // removes it.
                skill.IsDead = true; // 戦闘中一度しか効果を発動しない
            });

            if (mVisitor.Deck_self.BackStage.IsLocked)
            {
                // スキルで入れ替えの制御が入っている場合 置いたキャラにIDを入れる。
                mVisitor.ForceEntrieUqID = mVisitor.Deck_self.BackStage.Entries[0].UqId;
            }
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_2G());
        }
    }
}
