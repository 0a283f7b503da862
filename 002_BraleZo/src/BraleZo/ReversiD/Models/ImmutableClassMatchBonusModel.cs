/*
 * Models class-match stamina cost. Parse snapshots the bonus list at the API clock time, using 0
 * when no clock exists, and reads the default stamina, falling back to StaticData's
 * ClassMatchStamina. GetRequiredStamina passes both to BonusHelper.
 */
namespace BraleZo.ReversiD.Models
{
    using BraleZo.ReversiD.Main.Helpers;
    using SimpleJSON;

    public class ImmutableClassMatchBonusModel : AppModel
    {
        public ImmutableClassMatchBonusModel(JSONNode node)
        {
            this.Parse(node);
        }

        public int GetRequiredStamina()
        {
            return BonusHelper.GetRequiredStamina(this.DefaultStamina, this.BonusList);
        }

        private void Parse(JSONNode node)
        {
            double now = (APIClock.Instance != null) ? APIClock.Instance.Now : 0.0;
            this.BonusList = new ImmutableBonusListModel(now, (node != null) ? node["bonus"] : null);
            // A null node or missing stamina key uses the StaticData value.
            this.DefaultStamina = AppModel.ParseJSONValue<int>(node, "stamina", StaticData.Instance.ClassMatchStamina);
        }

        public override string ToString()
        {
            return string.Format("[ImmutableClassMatchBonusModel: BonusList={0}, DefaultStamina={1}, ExistHalfStaminaBonusInSession={2}]", this.BonusList, this.DefaultStamina, this.ExistHalfStaminaBonusInSession());
        }

        /// <summary>
        /// Delegates to the bonus list's check for a half-stamina bonus active now.
        /// </summary>
        public bool ExistHalfStaminaBonusInSession()
        {
            return this.BonusList.ExistHalfStaminaBonusNow();
        }

        public ImmutableBonusListModel BonusList { get; protected set; }

        public int DefaultStamina { get; private set; }
    }
}
