/*
 * Extends the friend model with one player's ranking stats read from a JSON node.
 */
namespace BraleZo.ReversiD.Models
{
    using SimpleJSON;
    using BraleZo.ReversiD.Main.Models;

    public class ImmutableRankingModel : ImmutableFriendModel
    {
        public ImmutableRankingModel(JSONNode node) : base(node)
        {
            Parse(node);
        }

        /// <summary>
        /// All five stats are longs set only by Parse.
        /// </summary>
        public long Ranking { get; private set; }
        public long WinCount { get; private set; }
        public long ContinuousWinCount { get; private set; }
        public long PlayCount { get; private set; }
        public long Point { get; private set; }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="BraleZo.ReversiD.Models.ImmutableRankingModel"/>.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="BraleZo.ReversiD.Models.ImmutableRankingModel"/>.</returns>
        public override string ToString()
        {
            return string.Format("[ImmutableRankingModel: Ranking={0}, WinCount={1}, ContinuousWinCount={2}, PlayCount={3}, Point={4}]", Ranking, WinCount, ContinuousWinCount, PlayCount, Point);
        }

        protected override void Parse(JSONNode node)
        {
            // Base fields are read first. The five counts then default to 0 when their keys are
            // absent, so a node without "win_cnt" gives a WinCount of 0.
            base.Parse(node);

            Ranking = ParseJSONValue(node, "ranking", (long)0);
            WinCount = ParseJSONValue(node, "win_cnt", (long)0);
            ContinuousWinCount = ParseJSONValue(node, "continuous_win_cnt", (long)0);
            PlayCount = ParseJSONValue(node, "play_cnt", (long)0);
            Point = ParseJSONValue(node, "point", (long)0);
        }
    }
}
