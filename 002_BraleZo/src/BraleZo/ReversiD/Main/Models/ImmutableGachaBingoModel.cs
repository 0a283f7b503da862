/*
 * Describes a 3×3 bingo sheet attached to a gacha: the reward in each cell, which cells are
 * already filled, and where the latest draw landed. Parse reads the sheet, then copies the filled
 * layout into CurrentGotLayout with the new cell marked, and uses that copy to choose between
 * BINGO, REACH and NONE. GetReachLines and GetBingoLayout scan the same copy against eight fixed
 * lines, so both need CurrentGotLayout. It is built only when got_layout and a got_location of at
 * least 0 were present.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Main.Models
{
    public class ImmutableGachaBingoModel : AppModel
    {
        public enum Type
        {
            NONE,
            REACH,
            BINGO
        }

        public ImmutableGachaBingoModel(JSONNode node)
        {
            Parse(node);
        }

        /// <summary>
        /// Returns null for a null node, so an owner's optional bingo stays null.
        /// </summary>
        public static ImmutableGachaBingoModel CreateIfExists(JSONNode node)
        {
            if (node == null) return null;
            return new ImmutableGachaBingoModel(node);
        }

        public string Id { get; private set; }

        public string Name { get; private set; }

        public string ShortName { get; private set; }

        public string Banner1URL { get; private set; }

        public string Banner2URL { get; private set; }

        public string DescURL { get; private set; }

        public ImmutableRewardModel BingoReward { get; private set; }

        public int Times { get; private set; }

        public int SheetNumber { get; private set; }

        public List<ImmutableRewardModel> RewardLayout { get; private set; }

        public List<int> GotLayout { get; private set; }

        public int GotLocation { get; private set; }

        /// <summary>
        /// ビンゴしたかどうか
        /// </summary>
        public bool IsBingo { get; private set; }

        public Type BingoType { get; private set; }

        /// <summary>
        /// Bingo演出用。今回引いたものが加味された更新後のGotLayout
        /// </summary>
        public List<int> CurrentGotLayout { get; private set; }

        /// <summary>
        /// Lines with exactly two filled cells; a full line is not counted as a reach.
        /// </summary>
        public List<int[]> GetReachLines()
        {
            var lines = new List<int[]>();
            foreach (var line in GetFilledLines(2)) lines.Add(line);
            return lines;
        }

        /// <summary>
        /// Union of the cells on full lines, in first-seen order without duplicates; e.g. full row
        /// 0-1-2 and full column 0-3-6 give 0,1,2,3,6.
        /// </summary>
        public List<int> GetBingoLayout()
        {
            var set = new List<int>();
            foreach (var line in GetFilledLines(3))
            {
                foreach (var i in line) { if (set.Contains(i) == false) { set.Add(i); } }
            }
            return set;
        }

        /// <summary>
        /// Eight lines over cells indexed 0 to 8 row by row: three rows, three columns and two
        /// diagonals.
        /// </summary>
        private static readonly int[][] mBingoLines = new int[][]
        {
            new int[]{ 0, 1, 2 }, new int[]{ 3, 4, 5 },	new int[]{ 6, 7, 8 },
            new int[]{ 0, 3, 6 }, new int[]{ 1, 4, 7 },	new int[]{ 2, 5, 8 },
            new int[]{ 0, 4, 8 },	new int[]{ 2, 4, 6, },
        };

        /// <summary>
        /// Yields each line whose count of cells above zero in CurrentGotLayout equals filledCount
        /// exactly; a null CurrentGotLayout or one shorter than nine entries throws here.
        /// </summary>
        private IEnumerable<int[]> GetFilledLines(int filledCount)
        {
            foreach (var line in mBingoLines)
            {
                var count = 0;
                foreach (var index in line)
                {
                    if (CurrentGotLayout[index] > 0) count++;
                }
                if (count == filledCount) yield return line;
            }
        }

        private void Parse(JSONNode node)
        {
            Id = ParseJSONValue<string>(node, "bingo_id", null);
            Name = ParseJSONValue<string>(node, "name", string.Empty);
            Banner1URL = ParseJSONValue<string>(node, "banner1_url", null);
            Banner2URL = ParseJSONValue<string>(node, "banner2_url", null);
            ShortName = ParseJSONValue<string>(node, "short_name", string.Empty);

            DescURL = ParseJSONValue<string>(node, "desc_url", null);
            // -1 marks an absent times or sheet_no.
            Times = ParseJSONValue<int>(node, "times", -1);
            SheetNumber = ParseJSONValue<int>(node, "sheet_no", -1);

            if (ValidateJSONValue(node, "bingo_reward"))
            {
                BingoReward = new ImmutableRewardModel(node["bingo_reward"]);
            }

            // RewardLayout and GotLayout stay null when their keys are missing; otherwise they
            // keep the array order, one entry per cell.
            if (ValidateJSONValue(node, "sheet_layout"))
            {
                RewardLayout = new List<ImmutableRewardModel>();
                var layout = node["sheet_layout"].AsArray;
                foreach (JSONNode item in layout.Childs)
                {
                    var reward = new ImmutableRewardModel(item);
                    RewardLayout.Add(reward);
                }
            }

            if (ValidateJSONValue(node, "got_layout"))
            {
                GotLayout = new List<int>();
                var layout = node["got_layout"].AsArray;
                foreach (JSONNode item in layout.Childs)
                {
                    GotLayout.Add(item.AsInt);
                }
            }

            GotLocation = ParseJSONValue<int>(node, "got_location", -1);
            IsBingo = ParseJSONValue<bool>(node, "is_bingo", false);

            // The server's is_bingo flag decides BINGO first; below, REACH can only replace NONE.
            BingoType = IsBingo ? Type.BINGO : Type.NONE;

            // ビンゴかリーチの場合があるので
            // ビンゴシートの埋まり具合をチェックして(BingoLines)
            // ビンゴとリーチを設定する

            if (GotLayout != null && GotLocation > -1)
            {
                // Copying keeps GotLayout as the state before this draw; the new cell gets 10, and
                // any value above zero counts as filled. E.g. cells 0 and 1 filled with location
                // 4: row 0-1-2 has two filled, so with is_bingo false the type becomes REACH.
                CurrentGotLayout = new List<int>(GotLayout);
                CurrentGotLayout[GotLocation] = 10;
                if (BingoType == Type.NONE && (GetReachLines().Count > 0)) BingoType = Type.REACH;
            }

        }
    }
}
