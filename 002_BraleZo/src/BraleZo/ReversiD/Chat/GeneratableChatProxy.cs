/*
 * Chat proxy for NPC conversation built on EmptyChatProxy. It holds a fixed, ordered set of ten
 * NPC action objects, along with lists for player chat history, NPC chat history and an action
 * pool.
 */
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

using BraleZo.ReversiD.Battles;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Chat
{
    public class GeneratableChatProxy : EmptyChatProxy
    {
        /// <summary>
        /// Each proxy instance gets its own new list of these action objects, in the order written.
        /// </summary>
        private List<INPCAction> ActionList = new List<INPCAction>
        {
            new ID01_Reply2HelloA(),       // O01に対する返答
            new ID03_HPLessThan20Percent(),// 20%以下のダメージを受けた台詞
            new ID04_FarewellLose(),       // 敗北時の挨拶
            new ID05_FarewellWin(),        // 勝利時の挨拶
            new ID06_PlayerComboSkillDamage(),       // プレイヤーがコンボスキルでダメージを受けた場合の台詞
            new ID07_NPCComboSkillDamage(),          // NPCがコンボスキルでダメージを受けた場合の台詞
            new ID08_Reply2O02(),          // 「困った」や「手加減して」が送信された時
            new ID10_ReversalCount(),      // ひっくり返せない
            new ID11_MyTurn(),             // 自分の番
            new ID13(),
        };
        /// <summary>
        /// The setters are private, so only this class can replace these lists.
        /// </summary>
        public List<PlayerChatHistoryDataObject> PlayerChatHistory { get; private set; }

        public List<NPCChatHistoryDataObject> NPCChatHistory { get; private set; }

        public List<NPCActionValueObject> ActionPool { get; private set; }
    }
}
