/*
 * Builds a table of battle counts per RecordType from a JSON node and serves lookups from it. The
 * constructor parses once. For each RecordType value it reads the child keyed by the lowercased
 * enum name, takes battle_count and battle_won_count from it, and derives a win rate. A type with
 * no valid child is left out of the table.
 */
using System.Collections.Generic;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// 戦績のレコード
	/// </summary>
	public class RecordCount
	{
		public RecordCount()
		{

		}

        /// <summary>
        /// 対戦回数
        /// </summary>
        public int BattleCount { get; set; }
        /// <summary>
        /// 勝利数
        /// </summary>
        public int BattleWonCount { get; set; }
        /// <summary>
        /// 勝率
        /// </summary>
        public float WonRate { get; set; }
	}

    /// <summary>
    /// 戦績取得モデル
    /// </summary>
    public class ImmutableBattleRecordModel : AppModel
    {
		private Dictionary<RecordType, RecordCount> mRecordCounts;

        public ImmutableBattleRecordModel(JSONNode node)
        {
			Parse(node);
        }

        public RecordCount GetBattleCount(RecordType type)
        {
			// A type missing from the table gets a fresh all-zero RecordCount, so callers never
			// receive null.
			if (mRecordCounts.ContainsKey(type)) {
				return mRecordCounts [type];
			}
			return new RecordCount();
        }

		private void Parse(JSONNode node)
		{
			mRecordCounts = new Dictionary<RecordType, RecordCount>();

			foreach (RecordType type in System.Enum.GetValues(typeof(RecordType))) {
				SetRecordCount(type, node);
			}
		}

		private void SetRecordCount(RecordType type, JSONNode node)
		{
			string key = type.ToString().ToLower();

			if (!AppModel.ValidateJSONValue(node, key)) {
				return;
			}

			RecordCount rc = new RecordCount();
			rc.BattleCount = ParseJSONValue<int>(node[key], "battle_count", 0);
			rc.BattleWonCount = ParseJSONValue<int>(node[key], "battle_won_count", 0);

			// This guard keeps WonRate at 0 when there were no battles; for example, 3 wins in 4
			// battles gives 0.75.
			if (rc.BattleCount > 0) {
				rc.WonRate = (float)rc.BattleWonCount / (float)rc.BattleCount;
			}
			mRecordCounts.Add(type, rc);
		}
    }
}
