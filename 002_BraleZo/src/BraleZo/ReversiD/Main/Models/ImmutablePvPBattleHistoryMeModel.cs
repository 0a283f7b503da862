/*
 * Parses one side's summary in a PvP history entry: rank, total HP, total attack and the leader
 * card. Missing numeric fields default to 0.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// PvPの個々の戦歴（自身のデータ）を返す不変モデルクラス
    /// </summary>
    public class ImmutablePvPBattleHistoryMeModel : AppModel
    {
        /// <summary>
        /// 不変データ初期化コンストラクタ
        /// </summary>
        public ImmutablePvPBattleHistoryMeModel(JSONNode node)
        {
            Parse(node);
        }

        /// <summary>
        /// プレイヤーランク
        /// </summary>
        public int Rank { get; private set; }

        /// <summary>
        /// 総HP
        /// </summary>
        public int TotalHP { get; private set; }

        /// <summary>
        /// 総ATK
        /// </summary>
        public int TotalATK { get; private set; }

        /// <summary>
        /// リーダーカード
        /// </summary>
        public ImmutableCardModel LeaderCard { get; private set; }

        public override string ToString()
        {
            return string.Format("[ImmutablePvPBattleHistoryMeModel: Rank={0}, TotalHP={1}, TotalATK={2}, LeaderCard={3}]", Rank, TotalHP, TotalATK, LeaderCard);
        }

        /// <summary>
        /// 構文解析をして、不変データに格納する
        /// </summary>
        /// <param name="node">解析する構文の塊</param>
        private void Parse(JSONNode node)
        {
            // ▼構文解析を開始

            Rank = ParseJSONValue<int>(node, "rank", 0);
            TotalHP = ParseJSONValue<int>(node, "total_hp", 0);
            // The JSON key is total_attack, while the property is named TotalATK.
            TotalATK = ParseJSONValue<int>(node, "total_attack", 0);
            // leader_card is passed to ImmutableCardModel without a presence check, so that
            // constructor's handling of a missing node decides what LeaderCard holds.
            LeaderCard = new ImmutableCardModel(node["leader_card"]);

            // ▲構文解析を終了
        }
    }
}
