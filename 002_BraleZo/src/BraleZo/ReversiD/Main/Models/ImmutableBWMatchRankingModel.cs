/*
 * Adds a team and a win count to a ranking entry. Parse first lets the base RankingModel read its
 * own fields, then sets Team to UNKNOWN and WinCnt to 0 when their keys are missing.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// 赤白対決ランキングイミュータブルモデル
    /// </summary>
    public class ImmutableBWMatchRankingModel : RankingModel, IBWMatchRanking
	{ 
        public ImmutableBWMatchRankingModel(JSONNode node) : base(node)
        {
            Parse(node);
        }

		/// <summary>
		/// チーム
		/// </summary>
		public BWMatchTeam Team {get; protected set;}
		/// <summary>
		/// 勝利数
		/// </summary>
		public int WinCnt {get; protected set;}

		protected override void Parse(JSONNode node) {
			base.Parse (node);
			Team 		= ParseEnum<BWMatchTeam>(node, "team", BWMatchTeam.UNKNOWN);
			WinCnt 		= ParseJSONValue<int>(node, "win_cnt", 0);
		}
	}
}
