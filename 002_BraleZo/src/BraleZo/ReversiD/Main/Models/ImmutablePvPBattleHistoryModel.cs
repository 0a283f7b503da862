/*
 * Parses one PvP battle record: the battle number, time and result, plus nested models for the
 * player and the opponent built from the me and opponent sub-nodes.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// PvPの戦歴一覧を返す不変モデルクラス
    /// </summary>
    public class ImmutablePvPBattleHistoryModel : AppModel
    {
        /// <summary>
        /// 不変データ初期化コンストラクタ
        /// </summary>
        public ImmutablePvPBattleHistoryModel(JSONNode node)
        {
            Parse(node);
        }

        /// <summary>
        /// バトルNo
        /// </summary>
        public string BattleNo { get; private set; }

        /// <summary>
        /// バトル日時
        /// </summary>
        public double BattleTime { get; private set; }

        /// <summary>
        /// 勝敗結果
        /// </summary>
        public BattleResult Result { get; private set; }

        /// <summary>
        /// 自分のデータ
        /// </summary>
        public ImmutablePvPBattleHistoryMeModel Me { get; private set; }

        /// <summary>
        /// 相手のデータ
        /// </summary>
        public ImmutablePvPBattleHistoryOpponentModel Opponent { get; private set; }

        public override string ToString()
        {
            return string.Format("[ImmutablePvPBattleHistoryModel: BattleNo={0}, BattleTime={1}, Result={2}, Me={3}, Opponent={4}]", BattleNo, BattleTime, Result, Me, Opponent);
        }

        /// <summary>
        /// 構文解析をして、不変データに格納する
        /// </summary>
        /// <param name="node">解析する構文の塊</param>
        private void Parse(JSONNode node)
        {
            // ▼構文解析を開始

            BattleNo = ParseJSONValue<string>(node, "pvp_battle_no", string.Empty);
            // Kept as the raw number from JSON; 0.0 when the key is absent.
            BattleTime = ParseJSONValue<double>(node, "battle_time", 0.0);
            // BattleResult.UNKNOWN is passed as the fallback for this field.
            Result = ParseEnum<BattleResult>(node, "result", BattleResult.UNKNOWN);
            // Both sub-models are always created, even when the sub-nodes are missing, so Parse
            // never leaves Me or Opponent null.
            Me = new ImmutablePvPBattleHistoryMeModel(node["me"]);
            Opponent = new ImmutablePvPBattleHistoryOpponentModel(node["opponent"]);

            // ▲構文解析を終了
        }
    }
}
