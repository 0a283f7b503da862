/*
 * Reads PvP server status from JSON. A missing status counts as ok and any other value marks
 * maintenance; a missing message falls back to a built-in maintenance notice.
 */
using BraleZo.ReversiD.Models;

using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    public class ImmutablePvPBattleStatusModel : AppModel
    {
        public ImmutablePvPBattleStatusModel(JSONNode node)
        {
            Parse(node);
        }

        public bool IsMaintenance { get; private set; }

        public string MaintenanceMessage { get; private set; }

        private void Parse(JSONNode node)
        {
            this.IsMaintenance = ParseJSONValue(node, "status", "ok") != "ok";
            this.MaintenanceMessage = ParseJSONValue(node, "message", "ただいまメンテナンス中です。");
        }
    }
}
