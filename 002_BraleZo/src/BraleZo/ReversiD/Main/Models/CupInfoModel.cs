/*
 * Builds a cup event's details from one JSON node: its battle area, its result titles, a CUP deck
 * type info and its daily battle limit. Parse first tags the node with the CP event type, then
 * parses the parts. It then links the deck type info onto the battle area, so both hold the same
 * object. A missing limit (-1) means battles are unlimited, which the two count queries report as
 * -1 remaining and as never reached.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    public class CupInfoModel : AppModel
    {
        public CupInfoModel(JSONNode node)
        {
            this.Parse(node);
        }

        /// <summary>
        /// バトルエリアに関する情報（開催期間など）
        /// </summary>
        public BattleAreaModel BattleArea { get; private set; }

        /// <summary>
        /// バトルエリアに紐づいたデッキタイプ情報
        /// </summary>
        public DeckTypeInfoModel DeckTypeInfo { get; private set; }

        /// <summary>
        /// 対戦結果タイトルリスト.
        /// </summary>
        public ResultMessageListModel ResultMessageList { get; private set; }

        public bool IsCountLimited { get; private set; }
        public int TodayBattleCount { get; private set; }
        public int TodayBattleCountLimit { get; private set; }
        public long BattleCountResetTime { get; private set; }

        /// <summary>
        /// 結果ページからデータ取得する前提.
        /// </summary>
        public void ClearResultMessageList()
        {
            // Nothing in this class refills the list afterwards, so readers must handle null once
            // this has run.
            this.ResultMessageList = null;
        }

        /// <summary>
        /// 当日の対戦残数が定員未満である場合に1以上を返すことが可能.
        /// </summary>
        /// <returns></returns>
        public int GetTodayBattleRestCount()
        {
            // Returns -1 when unlimited; otherwise limit minus today's count, which can reach zero
            // or below. With limit 5 and 3 played it gives 2; with 5 played it gives 0.
            if (!this.IsCountLimited)
            {
                return -1; // 無制限.
            }

            return this.TodayBattleCountLimit - this.TodayBattleCount;
        }

        /// <summary>
        /// 当日の対戦回数が上限に達したか
        /// </summary>
        /// <returns></returns>
        public bool IsReachTodayBattleLimitCount()
        {
            // The unlimited check must come first, because the -1 returned for unlimited would
            // otherwise satisfy <= 0.
            if (!this.IsCountLimited)
                return false;
            return this.GetTodayBattleRestCount() <= 0;
        }

        private void Parse(JSONNode node)
        {
            // Writes into the caller's node, so the change is visible to anyone holding it. It is
            // done before BattleAreaModel.Create and the other parsers read the node.
            node["event_type"] = EventBattleType.CP.ToString().ToLower();
            //----------------------------------------
            //	バトルエリアに関する情報
            //----------------------------------------
            this.BattleArea = BattleAreaModel.Create(node);
            //----------------------------------------
            //	対戦結果タイトルリスト.
            //----------------------------------------
            this.ResultMessageList = new ResultMessageListModel(node: node);
            //----------------------------------------
            //	デッキタイプ情報
            //----------------------------------------
            this.DeckTypeInfo = new DeckTypeInfoModel(type: DeckType.CUP, node: node);

            // BattleAreaModel が答えを持つべきだったと思い直す.
            this.BattleArea.DeckTypeInfo = this.DeckTypeInfo;

            //************************************************************/ 
            //  二重保持
            //************************************************************/ 
            this.TodayBattleCount = ParseJSONValue<int> (node: node, key: "today_battle_cnt", defaultValue: -1);
            this.TodayBattleCountLimit = ParseJSONValue<int>(node: node, key: "battle_cnt_limit", defaultValue: -1);

            // Only the limit decides the limited state: a limit of 3 with a missing count (-1) is
            // still limited and gives 4 remaining.
            this.IsCountLimited = (this.TodayBattleCountLimit != -1);

            // A missing reset time is stored as -1.
            this.BattleCountResetTime = ParseJSONValue<long>(node: node, key: "battle_cnt_reset_time", defaultValue: -1);
        }
    } // class
} // namespace
