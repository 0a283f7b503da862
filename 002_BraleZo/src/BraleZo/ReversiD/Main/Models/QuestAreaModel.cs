/*
 * Sets the QUEST area type and parses again so its stages get the quest type; otherwise it behaves
 * like BattleAreaModel.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// クエストのエリア情報
    /// </summary>
    public class QuestAreaModel : BattleAreaModel
    {
        public QuestAreaModel(SimpleJSON.JSONNode node)
            : base(node)
        {
            AreaType = Common.BattleAreaType.QUEST;
            Parse(node);
        }

        protected override void Parse(JSONNode node)
        {
            base.Parse(node);
        }
    }
}
