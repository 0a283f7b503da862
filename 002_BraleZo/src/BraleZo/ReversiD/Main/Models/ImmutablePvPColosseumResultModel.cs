/*
 * Colosseum battle result read from JSON: a battle flag, the colosseum id, before and after win
 * and play counts, and an optional reward. IsClear and HasReward are derived from these.
 */
using SimpleJSON;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
    public class ImmutablePvPColosseumResultModel : AppModel
    {
        /// <summary>
        /// This constructor leaves Flag at the enum's default value and the counts at 0; only
        /// Reward is set explicitly to null.
        /// </summary>
        public ImmutablePvPColosseumResultModel()
        {
            Reward = null;
        }

        public ImmutablePvPColosseumResultModel(JSONNode node)
        {
            Parse(node);
        }

        public BattleFlag Flag { get; private set; }

        /// <summary>
        /// Only BattleFlag.CLEARED counts as a clear. The flag is read with BattleFlag.UNKNOWN as
        /// its default, and that value is not a clear.
        /// </summary>
        public bool IsClear
        {
            get { return Flag == BattleFlag.CLEARED; }
        }

        public string ColosseumID { get; private set; }

        public int WinCountBefore { get; private set; }

        public int WinCountAfter { get; private set; }

        public int PlayCountBefore { get; private set; }

        public int PlayCountAfter { get; private set; }

        public ImmutableRewardModel Reward { get; private set; }
        public bool HasReward
        {
            get { return Reward != null; }
        }

        public override string ToString()
        {
            // Reward is checked for null before calling ToString, so an empty result still prints.
            return string.Format("[ImmutablePvPColosseumResultModel: Flag={0}, IsClear={1}, ColosseumID={2}, WinCountBefore={3}, WinCountAfter={4}, PlayCountBefore={5}, PlayCountAfter={6}, Reward={7}, HasReward={8}]", Flag, IsClear, ColosseumID, WinCountBefore, WinCountAfter, PlayCountBefore, PlayCountAfter, Reward == null ? null : Reward.ToString(), HasReward);
        }

        private void Parse(JSONNode node)
        {
            ColosseumID = ParseJSONValue(node, "colosseum_id", string.Empty);
            WinCountBefore = ParseJSONValue(node, "win_cnt_before", 0);
            WinCountAfter = ParseJSONValue(node, "win_cnt_after", 0);
            PlayCountBefore = ParseJSONValue(node, "play_cnt_before", 0);
            PlayCountAfter = ParseJSONValue(node, "play_cnt_after", 0);
            Flag = ParseEnum(node, "flag", BattleFlag.UNKNOWN);
            // Reward exists only when ValidateJSONValue accepts the reward key.
            Reward = ValidateJSONValue(node, "reward") ? new ImmutableRewardModel(node["reward"]) : null;
        }
    }
}
