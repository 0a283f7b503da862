/*
 * Holds the invite screen data parsed from JSON: the user's invite code and message, whether an
 * invite was accepted, how many people were invited, and the rewards for inviter and invitee.
 * MutableInviteDispModel reuses the same parsing and only adds a way to flip Invited after a code
 * is registered. That is why Invited alone has a protected setter.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// 招待画面情報用不変モデルクラス
    /// </summary>
    public class ImmutableInviteDispModel : AppModel
    {
        /// <summary>
        /// 招待情報を初期化するコンストラクタ
        /// </summary>
        public ImmutableInviteDispModel(JSONNode node)
        {
            Parse(node);
        }

        /// <summary>
        /// 招待コード
        /// </summary>
        public string InviteCode { get; private set; }

        /// <summary>
        /// 招待メッセージ
        /// </summary>
        public string InviteMessage { get; private set; }

        /// <summary>
        /// 招待を受付済みかどうか
        /// </summary>
        public bool Invited { get; protected set; }

        /// <summary>
        /// 招待した人数
        /// </summary>
        public int InviteCount { get; private set; }
        
        /// <summary>
        /// 招待者向けインセンティブ一覧
        /// </summary>
        public List<ImmutableRewardModel> InviteIncentives { get; private set; }
        
        /// <summary>
        /// 被招待者向けインセンティブ
        /// </summary>
        public ImmutableRewardModel InvitedIncentive { get; private set; }
        
        public override string ToString() {
            return string.Format("[ImmutableInviteDispModel: InviteCode={0}, InviteMessage={1}, Invited={2}, InviteCount={3}, InviteIncentives={4}, InvitedIncentive={5}]", InviteCode, InviteMessage, Invited, InviteCount, InviteIncentives, InvitedIncentive);
        }

        private void Parse(JSONNode node)
        {
            // A missing code or message stays null rather than becoming an empty string.
            InviteCode = ParseJSONValue<string>(node, "invite_code", null);
            InviteMessage = ParseJSONValue<string>(node, "invite_message", null);
            Invited = ParseJSONValue<bool>(node, "invited", false);
            InviteCount = ParseJSONValue<int>(node, "invite_count", 0);

            // InvitedIncentive stays null when this key is absent or fails validation, so readers
            // must allow for null.
            if (ValidateJSONValue(node, "invited_incentive"))
            {
                InvitedIncentive = new ImmutableRewardModel(0, node["invited_incentive"]);
            }

            // Each inviter reward receives its position in the array as its index: 0, 1, 2 and so
            // on.
            var index = 0;
            InviteIncentives = new List<ImmutableRewardModel>();
            // Rewards are added in array order, so InviteIncentives[i] matches the i-th element of
            // invite_incentive.
            foreach (JSONNode subChild in node["invite_incentive"].AsArray) {
                var incentive = new ImmutableRewardModel(index++, subChild);
                InviteIncentives.Add(incentive);
            }
        }
    }

    /// <summary>
    /// 招待コード登録後に値を変更ができる版
    /// </summary>
    public class MutableInviteDispModel : ImmutableInviteDispModel
    {
        /// <summary>
        /// 友達登録後のモデルデータ
        /// </summary>
        public MutableInviteDispModel(JSONNode node) : base(node)
        {
            // 解析は親クラスにて実施する
        }

        /// <summary>
        /// 招待状態の値を変更する
        /// </summary>
        public void ChangeInvited(bool invited)
        {
            // The only state change allowed after construction; every other value stays as parsed.
            Invited = invited;
        }
    }
}
