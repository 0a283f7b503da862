/*
 * Start-of-battle data read from JSON: the battle number, each side's continuous win count and
 * ranking, each side's BW team, both team names and an optional stamp set node. Parse is virtual
 * and called from the constructor, so a subclass override runs before that subclass's constructor
 * body and must call base.Parse for these fields to be filled.
 */
using SimpleJSON;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
    public class ImmutablePvPBattleStartModel : AppModel
    {
        public ImmutablePvPBattleStartModel(JSONNode node)
        {
            Parse(node);
        }

        /// <summary>
        /// 対戦番号を取得します。
        /// </summary>
        public string BattleNo { get; protected set; }

        public int OwnerContinuousWinCount { get; protected set; }

        public int OpponentContinuousWinCount { get; protected set; }

        public int OwnerRanking { get; protected set; }

        public int OpponentRanking { get; protected set; }

        public BWMatchTeam BWOwnerTeam { get; protected set; }

        public BWMatchTeam BWOpponentTeam { get; protected set; }

        public string BlackTeamName { get; protected set; }

        public string WhiteTeamName { get; protected set; }

        public JSONNode StampNode { get; protected set; }

        public override string ToString()
        {
            return string.Format("[ImmutablePvPBattleStartModel: BattleNo={0}, OwnerContinuousWinCount={1}, OpponentContinuousWinCount={2}, OwnerRanking={3}, OpponentRanking={4}, BWOwnerTeam={5}, BWOpponentTeam={6}, BlackTeamName={7}, WhiteTeamName={8}, StampNode={9}]", 
                BattleNo, OwnerContinuousWinCount, OpponentContinuousWinCount, OwnerRanking, OpponentRanking,BWOwnerTeam, BWOpponentTeam, BlackTeamName, WhiteTeamName, StampNode);
        }

        /// <summary>
        /// Missing ids and names become empty strings, and missing counts and rankings become 0.
        /// Teams are read through ParseEnum with BWMatchTeam.UNKNOWN as the default.
        /// </summary>
        protected virtual void Parse(JSONNode node)
        {
            BattleNo = ParseJSONValue(node, "pvp_battle_no", string.Empty);
            OwnerContinuousWinCount = ParseJSONValue(node, "owner_continuous_win_cnt", 0);
            OpponentContinuousWinCount = ParseJSONValue(node, "opponent_continuous_win_cnt", 0);
            OwnerRanking = ParseJSONValue(node, "owner_ranking", 0);
            OpponentRanking = ParseJSONValue(node, "opponent_ranking", 0);
            BWOwnerTeam = ParseEnum(node, "owner_team", BWMatchTeam.UNKNOWN);
            BWOpponentTeam = ParseEnum(node, "opponent_team", BWMatchTeam.UNKNOWN);
            BlackTeamName = ParseJSONValue(node,"b_team_name", string.Empty);
            WhiteTeamName = ParseJSONValue(node, "w_team_name", string.Empty);
            // StampNode is set only when stamp_set validates and otherwise stays null, so callers
            // must check it. The node is kept raw, not parsed further.
            if (ValidateJSONValue(node, "stamp_set"))
            {
                StampNode = node["stamp_set"];
            }
        }
    }
}
