/*
 * Runs turn state 6A exactly as the base does. Then, when the model visitor is both recording and
 * in an undead turn, it has the battle records convert drain-skill entries. Clone keeps this
 * recordable type.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills.Effects;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>
    /// リコーダブルターンステート_6A
    /// </summary>
    internal class RecordableTurnState_6A : TurnState_6A
    {
        public RecordableTurnState_6A()
            : base()
        {
        }

        /// <summary>
        /// 実行
        /// </summary>
        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            // The base step runs first, and the conversion below is applied afterwards to the
            // records as that step left them.
            base.Exec(visitor, mVisitor, stateMachine);

            if (mVisitor.IsRecording && mVisitor.IsUndeadTurn)
            {
                // ダメージ与えたり与えられたり、などの行動の起点は進軍とは違って常に１マスの移動に限定されない。記録の都合上アンデッドターンはすべて一マスの移動にリネームして記録する必要がある。
                mVisitor.BattleRecords.ConvertDrainSkillByUndead();
            }
        }

        /// <summary>
        /// クローン
        /// </summary>
        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_6A());
        }
    }
}
