/*
 * Parses gacha availability from a JSON node. Any status other than "ok" marks maintenance, and a
 * missing status defaults to "ok".
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// ガチャステータス用不変モデルクラス
    /// </summary>
    public class ImmutableGachaStatusModel : AppModel
    {
        /// <summary>
        /// 不変モデルを初期化する
        /// </summary>
        /// <param name="node">ノードJSONオブジェ</param>
        public ImmutableGachaStatusModel(JSONNode node)
        {
            Parse(node);
        }
        
        /// <summary>
        /// メンテナンス中かどうか
        /// </summary>
        public bool IsMaintenance { get; private set; }

        /// <summary>
        /// メンテナンスメッセージ
        /// </summary>
        public string MaintenanceMessage { get; private set; }

        public override string ToString() {
            return string.Format("[ImmutableGachaStatusModel: IsMaintenance={0}, MaintenanceMessage={1}]", IsMaintenance, MaintenanceMessage);
        }

        private void Parse(JSONNode node)
        {
            // Only the exact string "ok" means open; for example, "OK" or "stop" both set
            // IsMaintenance.
            IsMaintenance = ParseJSONValue<string>(node, "status", "ok") != "ok";
            // A default Japanese notice fills MaintenanceMessage when the message is absent,
            // whether or not maintenance is on.
            MaintenanceMessage = ParseJSONValue<string>(node, "message", "ただいまメンテナンス中です。");
        }
    }
}
