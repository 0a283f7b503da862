/*
 * Status of one PvP battle, keyed by a battle number the caller passes in. It holds the start
 * time, both user ids, an NPC flag, the PvP type and the raw result string, and IsWin judges that
 * result for the logged-in user.
 */
using SimpleJSON;

using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
    public class ImmutablePvPBattleCheckModel : AppModel
    {
        public ImmutablePvPBattleCheckModel(string pvpBattleNo, JSONNode node)
        {
            this.BattleNo = pvpBattleNo;
            Parse(node);
        }

        public string BattleNo { get; private set; }

        /// <summary>
        /// 開始日時
        /// </summary>
        public double StartTime { get; private set; }

        /// <summary>
        /// 対戦結果
        /// </summary>
        public string Result { get; private set; }

        /// <summary>
        /// 主催者
        /// </summary>
        public ulong OwnerUserId { get; private set; }

        /// <summary>
        /// 参加者
        /// </summary>
        public ulong OpponentUserId { get; private set; }

        /// <summary>
        /// True only when the current user is the owner and the result is owner_win, or is the
        /// opponent and the result is opponent_win. E.g. owner 10, current user 10 and result
        /// opponent_win gives false; any other result string also gives false.
        /// </summary>
        public bool IsWin
        {
            get
            {
                var currentUserId = UserManager.Instance.User.UserId;
                return (this.OwnerUserId == currentUserId && this.Result == "owner_win")
                        || (this.OpponentUserId == currentUserId && this.Result == "opponent_win");
            }
        }

        /// <summary>
        /// 対戦相手が NPC かどうかを取得します。
        /// </summary>
        public bool IsNPC { get; private set; }

        public string PvPType { get; private set; }

        private void Parse(JSONNode node)
        {
            StartTime = ParseJSONValue(node, "start_time", 0.0);
            // User ids arrive as strings and go through ulong.Parse, which throws on non-numeric
            // text. A missing key uses "0".
            OwnerUserId = ulong.Parse(ParseJSONValue(node, "owner_user_id", "0"));
            OpponentUserId = ulong.Parse(ParseJSONValue(node, "opponent_user_id", "0"));
            IsNPC = ParseJSONValue(node, "opponent_is_npc", false);
            Result = node["result"].Value;
            PvPType = node["pvp_type"].Value;
        }
    }
}
