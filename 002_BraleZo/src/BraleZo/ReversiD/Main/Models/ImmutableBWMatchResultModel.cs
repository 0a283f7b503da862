/*
 * Reads one BWMatch result from JSON: match id and name, number, white and black win counts, the
 * player's own win count, and a list of result messages.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// BWマッチ　戦績結果モデル
    /// </summary>
    public class ImmutableBWMatchResultModel : AppModel
    {
        public ImmutableBWMatchResultModel(JSONNode node)
        {
            Parse(node);
        }

        public string BWMatchID { get; private set; }
        public string BWMatchName { get; private set; }
        public int Num { get; private set; }
        public int WhiteWinCount { get; private set; }
        public int BlackWinCount { get; private set; }
        public int PlayerWinCount { get; private set; }
        /// <summary>
        /// The comparison is strict, so a tie such as 3 to 3 reports false.
        /// </summary>
        public bool IsWinBlack { get { return BlackWinCount > WhiteWinCount; } }
        public List<ResultMessageModel> MessageList { get; private set; }

        private void Parse(JSONNode node)
        {
            BWMatchID = ParseJSONValue<string>(node, "bwmatch_id", string.Empty);
            BWMatchName = ParseJSONValue<string>(node, "bwmatch_name", string.Empty);
            Num = ParseJSONValue( node, "num", 0 );

            WhiteWinCount = ParseJSONValue(node, "w_win_cnt", 0);
            BlackWinCount = ParseJSONValue(node, "b_win_cnt", 0);
            PlayerWinCount = ParseJSONValue(node, "win_cnt", 0);

            // Each element of the message array becomes one ResultMessageModel.
            MessageList = new List<ResultMessageModel>();
            var messages = node[ "message" ].AsArray;
            foreach( JSONNode msg in messages )
            {
                MessageList.Add( new ResultMessageModel( msg ) );
            }
        }
    }
}
