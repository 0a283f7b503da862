/*
 * Runs the in-battle chat of a computer opponent, and Initialize puts either this proxy or an
 * EmptyChatProxy in the shared static instance. The constructor picks an NPC and tunes it and a
 * fixed list of chat actions from the battle's enemy stamp data. Each CheckCondition call tests
 * every action and pools the ones that hold, tagged with the turn they may fire on. FindAction
 * then picks the pooled action for the current turn by priority, records it in the NPC history and
 * returns it only if the NPC speaks.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using Newtonsoft.Json;
using BraleZo.ReversiD.Chat.NPC;
using BraleZo.ReversiD.Battles.Models;


namespace BraleZo.ReversiD.Chat
{
	public class NPCChatProxy: BaseChatProxy
	{
		private NPCClass nPC;

        /// <summary>
        /// Every action here is tested on each CheckCondition call, and the list order sets the
        /// order in which actions that hold on the same turn are pooled.
        /// </summary>
        private List<INPCAction> ActionList = new List<INPCAction>(){
            new ID01_Reply2HelloA(),
            new ID03_HPLessThan20Percent(),
            new ID04_FarewellLose(),
            new ID05_FarewellWin(),
            new ID06_PlayerComboSkillDamage(),
            new ID07_NPCComboSkillDamage(),
            new ID08_Reply2O02(),
            new ID10_ReversalCount(),
            new ID11_MyTurn(),
            new ID13()
        };

        public NPCChatProxy(GameMaster gameMaster)
            : base()
		{
            nPC = (NPCClass)NPCClass.ChoiceNPC();

            // A failure while reading or applying the stamp list is only logged, so the proxy is
            // still built and runs with the settings its actions and NPC already had.
            try
            {
                var jsonString = gameMaster.BattleEnv.GetEnv(gameMaster.Battle.BattleID).EnemyStampList;
                if (jsonString != null)
                {
                    Update(jsonString);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
		}

        public static IChatProxy Instance
        {
            get
            {
                // Reading this before Initialize installs an EmptyChatProxy and logs a hint; a
                // later Initialize call replaces it.
                if (_instance == null)
                {
                    _instance = new EmptyChatProxy();
                    Debug.Log("Call 'Initialize' method first.");
                }

                return _instance;
            }
        }

        public static IChatProxy Initialize(bool isNPCChatEnable, GameMaster gameMaster)
        {
			// With NPC chat disabled, the instance is an EmptyChatProxy, which adds nothing to
			// BaseChatProxy.
			if (isNPCChatEnable)
			{
				_instance = new NPCChatProxy(gameMaster);
			}
			else
			{
				_instance = new EmptyChatProxy();
			}

			return _instance;
        }

        /// <summary>
        /// ChatActionとNPCのReactionRateを更新
        /// </summary>
        /// <param name="enemyStampList"></param>
        private void Update(List<EnemyStampVO> enemyStampList)
        {
            UpdateActionList(enemyStampList);
            UpdateReactionRateList(enemyStampList);
        }

        /// <summary>
        /// ChatActionを更新
        /// EnemyStampListから、該当するNPCActionIDに一致するChatActionの係数を更新する
        /// </summary>
        /// <param name="enemyStampList"></param>
        private void UpdateActionList(List<EnemyStampVO> enemyStampList)
        {
            ActionList.ForEach(action =>
            {
                // List.Find returns the first stamp whose ActionID matches, or null when none
                // does, so an action with no stamp entry receives null.
                action.UpdateActionList(enemyStampList.Find(enemyStamp =>
                enemyStamp.ActionID == action.ActionID));
            });
        }

        /// <summary>
        /// NPCのReactionRateを更新
        /// EnemyStampListから、該当するStampIDに一致するReactionRateを更新する
        /// </summary>
        /// <param name="enemyStampList"></param>
        private void UpdateReactionRateList(List<EnemyStampVO> enemyStampList)
        {
            nPC.UpdateReactionRateList(enemyStampList);
        }

        public override void SetPlayerChatHistory(string actionType)
        {
            // The stored TurnCount is the history length before the add, so entries are numbered
            // 0, 1, 2 in order of arrival, not by game turn.
            this.PlayerChatHistory.Add(new PlayerChatHistoryDataObject(this.PlayerChatHistory.Count, actionType));
        }

        /// <summary>
        /// ActionList内のすべてのChatActionのチェックを行う
        /// </summary>
        /// <param name="gameMaster"></param>
        /// <param name="modelVisitor"></param>
        public override void CheckCondition(GameMaster gameMaster, ModelVisitor modelVisitor = null)
        {
            // An action whose condition holds on several calls is pooled once per call, and this
            // class only ever adds to ActionPool.
            ActionList.ForEach(x =>
            {
                // 成立の対象ターン数を求める
                if (x.CheckConditions(this, gameMaster, modelVisitor))
                {
                    // Immidiately actions may fire on the turn their condition held. Every other timing
                    // is deferred to the following turn, so FindAction only sees it once TurnCount
                    // has advanced.
                    int targetTurn;
                    switch (x.Timing)
                    {
                        case ExecuteTiming.Immidiately:
                            targetTurn = gameMaster.TurnCount;
                            break;
                        default:
                            targetTurn = gameMaster.TurnCount + 1;
                            break;
                    }

					// Example: at TurnCount 5 a deferred action is pooled for turn 6, while an
					// Immidiately action is pooled for turn 5 and can be picked by a FindAction
					// call on that same turn.
					var action = new NPCActionValueObject(x, targetTurn);
					this.ActionPool.Add(action);
                }
            });
        }

        /// <summary>
        /// 発言履歴を確認し該当するNPCActionを見つける
        /// 未実装、未発言、を検索しポップアップ
        /// </summary>
        public override NPCChatHistoryDataObject FindAction(GameMaster gameMaster)
        {
            // Only entries whose target turn equals the current turn match, so an entry not picked
            // on its turn is not returned on later turns.
            var action = this.FindActionByPriority(gameMaster.TurnCount);
            //未発言でtargetTurnに達しているActionが見つかったら
            if (action != null)
            {
                var historyData = new NPCChatHistoryDataObject(gameMaster.TurnCount, action.NPCAction);
                // The history entry is added before Speak is tried, so a turn where the NPC stays
                // silent is still recorded with Done left false, and the caller gets null.
                this.NPCChatHistory.Add(historyData);

                if (nPC.Speak(action.NPCAction.ActionID))
                {
                    historyData.Done = true;
                    return historyData;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// 優先順位にしたがって、targetTurnCountが寄稿の且つ、Doneがfalseなactionを返す
        /// </summary>
        /// <param name="targetTurnCount">targetTurnCount</param>
        /// <param name="priority">priority</param>
        private NPCActionValueObject FindActionByPriority(int targetTurnCount, ChatActionPriority priority = ChatActionPriority.HIGH)
        {
            // LastOrDefault prefers the most recently pooled match, so among actions of the same
            // priority for a turn, the one added last wins.
            var action = ActionPool.LastOrDefault(x => x.TargetTurnCount == targetTurnCount && x.NPCAction.Priority == priority);
            if (action == null)
            {
                // The search falls through by integer value: HIGH first, then the member one above
                // it, and so on. It stops at the first value the enum does not define, so
                // priorities beyond a gap in the values are never searched.
                var nextPriority = ((int)priority) + 1;
                if(Enum.IsDefined(typeof(ChatActionPriority),nextPriority))
                {
                    return FindActionByPriority(targetTurnCount, (ChatActionPriority)Enum.ToObject(typeof(ChatActionPriority), nextPriority));
                }
                else
                {
                    return null;
                }
            }

            return action;
        }

	}

    /// <summary>
    /// プレイヤーのチャット履歴を保存するデータ
    /// </summary>
    public class PlayerChatHistoryDataObject
    {
        /// <summary>
        /// ターン数
        /// </summary>
        public int TurnCount { get; private set; }
        /// <summary>
        /// 発言時の条件
        /// </summary>
        public string ChatActionType { get; private set; }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="turnCount"></param>
        /// <param name="chatActionType"></param>
        public PlayerChatHistoryDataObject(int turnCount, string chatActionType)
        {
            TurnCount = turnCount;
            ChatActionType = chatActionType;
        }

        public override string ToString()
        {
            return string.Format("[PlayerChatHistoryDataObject: TurnCount={0}, ChatActionType={1}]",
                                 TurnCount, ChatActionType);
        }

    }

    /// <summary>
    /// NPCのチャット履歴を保存するデータ
    /// </summary>
    public class NPCChatHistoryDataObject
    {
        /// <summary>
        /// ターン数
        /// </summary>
        public int TurnCount { get; private set; }
        /// <summary>
        /// 発言するID
        /// </summary>
        public INPCAction NPCAction { get; private set; }
        /// <summary>
        /// 発言時の条件
        /// </summary>
        public string ChatActionType { get; private set; }
        /// <summary>
        /// 完了処理をする
        /// </summary>
        public bool Done { get; set; }

        public NPCChatHistoryDataObject(int turnCount, INPCAction action)
        {
            TurnCount = turnCount;
            NPCAction = action;
            // The chat action type is read from the action once, at construction.
            ChatActionType = NPCAction.ChatAction();
            Done = false;
        }

        public override string ToString()
        {
            return string.Format("[NPCChatHistoryDataObject: TurnCount={0}, NPCAction={1}, ChatActionType={2}, Done={3}]",
               TurnCount, NPCAction, ChatActionType, Done);
        }
    }

    /// <summary>
    /// NPCとチャット成立ターンを保存するデータ
    /// </summary>
	public class NPCActionValueObject
	{
		/// <summary>
		/// NPCActionを保存している
		/// </summary>
		public INPCAction NPCAction { get; private set; }

		/// <summary>
		/// チャット成立になるターン数
		/// </summary>
		public int TargetTurnCount { get; private set; }

		public NPCActionValueObject(INPCAction action, int turnCount)
		{
			NPCAction = action;
			TargetTurnCount = turnCount;
		}

		public override string ToString()
		{
			return string.Format("[NPCActionValueObject: NPCAction={0}, TargetTurnCount={1}]", NPCAction, TargetTurnCount);
		}
	}

    /// <summary>
    /// Has only a constructor, so every chat call uses BaseChatProxy's behaviour; it is used when
    /// NPC chat is off or Instance is read before Initialize.
    /// </summary>
    public class EmptyChatProxy: BaseChatProxy
    {
        public EmptyChatProxy()
        {
        }
    }

    /// <summary>
    /// 敵から受けたスタンプ情報
    /// Timing   :吹き出しの発声タイミングを表すイベント
    /// Stamp_id :制御対象スタンプのID
    /// 発生確率 :制御対象のスタンプを発言する確率 小数値0.0～1.0で表現 例：0.4=40%
    /// 信頼度   :NPCが敵をどれだけ信用するかを表す
    /// </summary>
    public class EnemyStampVO
    {
        public NPC.NPCActionID ActionID { get; private set; }
        public string StampID { get; private set; }
        public float Weight { get; private set; }

        public EnemyStampVO(SimpleJSON.JSONNode node)
        {
            // The timing value is resolved before the null check on node["timing"]. A missing or
            // unknown timing falls back to UNKNOWN rather than throwing on the enum cast.
            var id = (int)Utils.BattleUtils.ResolveParamAbsolute(node["timing"].AsFloat);
            this.ActionID = node["timing"] != null && Enum.IsDefined(typeof(NPCActionID), id) ? ((NPCActionID)id) : NPCActionID.UNKNOWN;
            // stamp_id is taken as its string value, and a missing probability gives a weight of
            // 0.
            this.StampID = node["stamp_id"].Value;
            this.Weight = node["probability"] == null ? 0 : node["probability"].AsFloat;
        }

        /// <summary>
        /// Newtonsoft.Json calls this constructor when deserializing and matches JSON property
        /// names to these parameter names, so JSON holding ActionID, StampID and Weight can fill
        /// the private-set properties.
        /// </summary>
        [JsonConstructor]
        public EnemyStampVO(NPCActionID actionID, string stampID, float weight)
        {
            this.ActionID = actionID;
            this.StampID = stampID;
            this.Weight = weight;
        }

        public override string ToString()
        {
            return string.Format("[EnemyStampVO: ActionID={0}, StampID={1}, Weight={2}]",
                                 ActionID, StampID, Weight);
        }

    }
}
