/*
 * Extends the shared ranking entry with cup-specific counts (wins, consecutive wins and plays) and
 * the player's current cup title, all read from the same node as the base fields.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    public class ImmutableCupRankingModel : RankingModel, ICupRanking
	{
		public ImmutableCupRankingModel(JSONNode node) : base(node)
		{

		}

		/// <summary>
		/// base.Parse runs first; each count defaults to 0 when its key is missing, and the title
		/// falls back to UNKNOWN.
		/// </summary>
		protected override void Parse(JSONNode node)
		{
            base.Parse(node);
            this.WinCount = ParseJSONValue<long>(node: node, key: "win_cnt", defaultValue: 0);
            this.ContinuousWinCount = ParseJSONValue<long>(node: node, key: "continuous_win_cnt", defaultValue: 0);
            this.PlayCount = ParseJSONValue<long>(node: node, key: "play_cnt", defaultValue: 0);
            this.CurrentCupTitleId = ParseEnum(node: node, key: "curr_cup_title_id", defaultValue: CupTitleId.UNKNOWN);
        }

        public long WinCount { get; private set; }
        public long ContinuousWinCount { get; private set; }
        public long PlayCount { get; private set; }
        public CupTitleId CurrentCupTitleId { get; private set; }
    } //class
}
