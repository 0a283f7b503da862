/*
 * Reads a season identifier and two end times from JSON and derives a display name. IsTotalization
 * asks DateTimeUtils.IsDuration whether now lies in the window from the battle end time to the
 * totalize end time.
 */
using System;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using SimpleJSON;
using BraleZo.ReversiD.Utils;


namespace BraleZo.ReversiD.Main.Models
{
    public class ImmutableSeasonReportModel : AppModel, ISeasonReport
    {
    
        public ImmutableSeasonReportModel(JSONNode node)
        {
            Parse(node);
        }
        
        public string Season { get; private set; }
        public double SeasonBattleToTime { get; private set; }
        public double SeasonTotalizeToTime { get; private set; }
        public string DisplaySeasonName { get; private set; }
        public bool IsTotalization (double now) 
        {
            return DateTimeUtils.IsDuration(now, SeasonBattleToTime, SeasonTotalizeToTime);
        }

        private void Parse(JSONNode node)
        {
            Season = ParseJSONValue<string>(node, "season", null);
            SeasonBattleToTime = ParseJSONValue<double>(node, "season_battle_to_time", 0d);
            SeasonTotalizeToTime = ParseJSONValue<double>(node, "season_totalize_to_time", 0d);
            try {
                // Inserts a dot after the first four characters, so "abcdef" becomes "abcd.ef". A
                // null Season, or one shorter than four characters, throws here, and the name
                // falls back to "?".
                DisplaySeasonName = Season.Substring(0, 4) + "." + Season.Substring(4);
            } catch(Exception) {
                DisplaySeasonName = "?";
            }
        }
    }
}
