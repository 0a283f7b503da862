/*
 * Evolution card model whose need items can have their counts changed after parsing. Its
 * CreateNeedItem override makes each need item a MutableEvolutionNeedItemModel, which is what
 * GetNeedItemAt and ChangeEvoItemCount rely on when they cast back to that type.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    public class MutableEvolutionCardModel : ImmutableEvolutionCardModel
    {
        public MutableEvolutionCardModel(JSONNode node) : base(node)
        {
        }

        public MutableEvolutionNeedItemModel GetNeedItemAt(int index)
        {
            return NeedItems[index] as MutableEvolutionNeedItemModel;
        }

        public void ChangeEvoItemCount(string evoItemId, int newCount)
        {
            // Every need item whose evo item id matches gets the new count, so all items using
            // that evo item are updated together.
            NeedItems.ForEach((item) => 
                    {
                        if (item.EvoItem != null &&
                            item.EvoItem.Id == evoItemId)
                        {
                            var mutableItem = item as MutableEvolutionNeedItemModel;
                            mutableItem.ChangeCount(newCount);
                        }
                    });
        }

        protected override ImmutableEvolutionNeedItemModel CreateNeedItem(JSONNode node)
        {
            return new MutableEvolutionNeedItemModel(node);
        }
    }
}
