/*
 * Runs turn state 7A as the base does. While the model visitor is recording, it passes each skill
 * in visitor.Invoked_7A to SetInvokedClockBombProtectionSkill on the battle records. Clone keeps
 * the recordable type.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills.Effects;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>
    /// リコーダブルターンステート_7A
    /// </summary>
    internal class RecordableTurnState_7A : TurnState_7A
    {
        public RecordableTurnState_7A()
            : base()
        {
        }

        /// <summary>
        /// 実行
        /// </summary>
        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            // Invoked_7A is read only after this base step, so it holds whatever the step left in
            // it. If the list is empty, nothing is recorded.
            base.Exec(visitor, mVisitor, stateMachine);

            if (mVisitor.IsRecording)
            {
                // In7A周りはあんまし複雑な効果も混じっていないことが分かっているので、とにかく呼ばれたスキルを全部記録してしまう。
                visitor.Invoked_7A.ForEach(skill =>
                {
                    mVisitor.BattleRecords.SetInvokedClockBombProtectionSkill(skill);
                });
            }
        }

        /// <summary>
        /// クローン
        /// </summary>
        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_7A());
        }
    }
}
