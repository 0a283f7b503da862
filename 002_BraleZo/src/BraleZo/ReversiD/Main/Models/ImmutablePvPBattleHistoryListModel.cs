/*
 * Wraps the PvP battle history array from JSON as a read-only list that can be indexed and
 * enumerated. Parse builds one ImmutablePvPBattleHistoryModel per element of battle_history, in
 * array order. A missing or invalid key yields an empty list, so Count is 0 rather than an error.
 */
using System.Collections;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// PvPの戦歴一覧リストを返す不変モデルクラス
    /// </summary>
    public class ImmutablePvPBattleHistoryListModel : AppModel, IEnumerable
    {
        /// <summary>
        /// 戦歴一覧
        /// </summary>
        protected List<ImmutablePvPBattleHistoryModel> mHistories;

        /// <summary>
        /// 不変データ初期化コンストラクタ
        /// </summary>
        public ImmutablePvPBattleHistoryListModel(JSONNode node)
        {
            // Parse is virtual and called from the constructor, so a subclass override runs before
            // that subclass's constructor body.
            Parse(node);
        }

        /// <summary>
        /// PvP戦歴の件数を返す
        /// </summary>
        public int Count
        {
            get
            {
                // Never throws for a constructed instance, because Parse always assigns the list
                // before it can be read.
                return mHistories.Count;
            }
        }

        /// <summary>
        /// PvP戦歴を返す
        /// </summary>
        public ImmutablePvPBattleHistoryModel this[int index]
        {
            get
            {
                // There is no bounds check here; an index outside 0 to Count-1 throws from the
                // underlying List.
                return mHistories[index];
            }
        }

        public IEnumerator GetEnumerator()
        {
            // Enumerates the backing list directly, so callers walk the same entries in the same
            // order as the indexer.
            return new ListEnumerator<ImmutablePvPBattleHistoryModel>(mHistories);
        }

        public override string ToString()
        {
            return string.Format("[ImmutablePvPBattleHistoryListModel: Count={0}]", Count);
        }

        /// <summary>
        /// 構文解析をして、不変データに格納する
        /// </summary>
        /// <param name="node">解析する構文の塊</param>
        protected virtual void Parse(JSONNode node)
        {
            // ▼構文解析を開始

            mHistories = new List<ImmutablePvPBattleHistoryModel>();

            // 戦歴を解析する
            if (ValidateJSONValue(node, "battle_history"))
            {
                JSONArray histories = node["battle_history"].AsArray;
                // Each element is parsed eagerly, so an element that cannot be parsed surfaces
                // here, at construction.
                foreach (JSONNode subChild in histories)
                {
                    ImmutablePvPBattleHistoryModel model = null;
                    model = new ImmutablePvPBattleHistoryModel(subChild);
                    mHistories.Add(model);
                }
            }

            // ▲構文解析を終了
        }
    }
}
