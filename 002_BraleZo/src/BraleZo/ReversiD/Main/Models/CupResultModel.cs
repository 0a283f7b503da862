/*
 * Reads one cup result report from JSON: the cup title id, which falls back to UNKNOWN, plus the
 * player's ranking and points as longs.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    // カップ結果報告用.
    public class CupResultModel : AppModel, ICupResult
    {
        public CupResultModel(JSONNode node)
        {
            Parse(node);
        }
    
        //===================================================
        public CupTitleId CupTitleId { get;  private set; }
        public long  Point { get; private set; }
        public long Ranking { get; private set; }

        private void Parse(JSONNode node)
        {
            this.CupTitleId = ParseEnum(node: node, key: "cup_title_id", defaultValue: CupTitleId.UNKNOWN);
            // Ranking and point give no explicit default, so a missing key takes whatever
            // ParseJSONValue supplies.
            this.Ranking = ParseJSONValue<long>(node: node, key: "ranking");
            this.Point = ParseJSONValue<long>(node: node, key: "point");
        }
    } // class
} // namespace
