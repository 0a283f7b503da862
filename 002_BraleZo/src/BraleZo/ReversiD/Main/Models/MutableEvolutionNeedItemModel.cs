/*
 * Evolution need item whose count and selected material cards can be changed. ChangeCount sets
 * this item's Count and passes the same value to its evo item, which the CreateEvoItem override
 * makes a MutableEvolutionItemModel. AddSelectedCard adds only cards that pass
 * ValidateMaterialCard and are not already selected.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    public class MutableEvolutionNeedItemModel : ImmutableEvolutionNeedItemModel
    {
        public MutableEvolutionNeedItemModel(JSONNode node) : base(node)
        {
        }

        public void ChangeCount(int newCount)
        {
            Count = newCount;

            if (EvoItem != null)
            {
                var mutableItem = EvoItem as MutableEvolutionItemModel;
                // Passes the same count to the evo item, so the item and this need item report the
                // same value.
                mutableItem.ChangeCount(Count);
            }
        }

        // カード 選択
        public void AddSelectedCard(ImmutableCardModel materialCard)
        {
            // カード種類、レア度、属性の進化材料候補との一致を確認
            if (!ValidateMaterialCard(materialCard))
            {
                return;
            }

            // 追加済みならスルー
            if (SelectedCards.Contains(materialCard))
            {
                return;
            }
            // 進化材料追加
            SelectedCards.Add(materialCard);
        }

        // カード 選択削除
        public void RemoveSelectedCard(string uqId)
        {
            // A null id returns early. Otherwise every selected card with that UqId is removed,
            // including duplicates.
            if (uqId == null)
            {
                return;
            }
            SelectedCards.RemoveAll((ImmutableCardModel card) => { return card.UqId == uqId; });
        }

        // カード 選択全削除
        public void RemoveAllSelectedCards()
        {
            SelectedCards.Clear();
        }

        protected override ImmutableEvolutionItemModel CreateEvoItem(JSONNode node)
        {
            return new MutableEvolutionItemModel(node);
        }
    }
}
