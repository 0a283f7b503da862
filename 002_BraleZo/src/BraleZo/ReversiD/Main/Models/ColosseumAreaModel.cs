/*
 * Builds a colosseum event area. After the event fields, it reads the colosseum id and name,
 * derives a short id, marks colosseums linked to a cup, caps the displayed win count, and reads
 * the banner and rewards.
 */
using System;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// コロシアムのエリア情報
    /// </summary>
    public class ColosseumAreaModel : EventAreaModel
    {
        const int COLOSSEUM_MAX_DISPLAY_WIN_COUNT = 9999;

        public ColosseumAreaModel(JSONNode node) : base(node)
        {
            EventAreaType = BattleEventAreaType.COLOSSEUM;
            Parse(node);
        }

        protected override void Parse(JSONNode node)
        {
            base.Parse(node);

            Id = ParseJSONValue(node, "colosseum_id", string.Empty);
            Name = ParseJSONValue(node, "colosseum_name", string.Empty );

            var ids = Id.Split( '-' );
            // Takes the second dash-separated segment when there is one, otherwise the whole id.
            // For example, "a-b-c" gives "b", and an id with no dash is kept as is.
            ColosseumShortId = ids.Length < 2 ? Id : ids[1];

            TargetCupId = ParseJSONValue( node, "target_cup_id", (string)null );
            // The colosseum counts as a cup version whenever target_cup_id is non-empty.
            IsCupColosseum = !string.IsNullOrEmpty( TargetCupId );

            // The event parse read WinCount from win_cnt. Values above 9999 are capped, so 12000
            // shows as 9999.
            if (WinCount > COLOSSEUM_MAX_DISPLAY_WIN_COUNT)
            {
                WinCount = COLOSSEUM_MAX_DISPLAY_WIN_COUNT;
            }

            BannerId = ParseJSONValue(node, "banner_id", (string)null);

            ParseRewards( node, "reward" );
        }
    }
}
