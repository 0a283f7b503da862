/*
 * Tells whether the server is in maintenance, reading a status and a message from a JSON node
 * under keys the caller chooses. The parameterless constructor gives a non-maintenance status with
 * no message.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    public class ImmutableStatusModel : AppModel
    {
        private string mStatusKey;
        private string mMessageKey;

        public ImmutableStatusModel()
        {
            IsMaintenance = false;
        }

        public ImmutableStatusModel(string statusKey, string messageKey, JSONNode node)
        {
            mStatusKey = statusKey;
            mMessageKey = messageKey;

            Parse(node);
        }

        public bool IsMaintenance { get; private set; }

        public string MaintenanceMessage { get; private set; }

        public override string ToString()
        {
            return
                string.Format(
                    "[ImmutableStatusModel: IsMaintenance={0}, MaintenanceMessage={1}]",
                    IsMaintenance,
                    MaintenanceMessage);
        }

        private void Parse(JSONNode node)
        {
            // Any status other than "ok" counts as maintenance; a missing status key defaults to
            // "ok", so a missing key means no maintenance.
            IsMaintenance = ParseJSONValue<string>(node, mStatusKey, "ok") != "ok";
            // A missing message key gets a fixed Japanese maintenance notice.
            MaintenanceMessage = ParseJSONValue<string>(node, mMessageKey, "ただいまメンテナンス中です。");
        }
    }
}
