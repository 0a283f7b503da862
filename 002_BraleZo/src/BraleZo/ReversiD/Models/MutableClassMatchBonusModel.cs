/*
 * UpdateBonusList replaces the bonus list with one recreated at the current API clock time, so the
 * model refreshes without re-parsing.
 */
namespace BraleZo.ReversiD.Models
{
    public class MutableClassMatchBonusModel : ImmutableClassMatchBonusModel
    {
        public MutableClassMatchBonusModel(SimpleJSON.JSONNode node) : base(node)
        {
        }

        public void UpdateBonusList()
        {
            base.BonusList = base.BonusList.CreateNewList(APIClock.Instance.Now);
        }
    }
}
