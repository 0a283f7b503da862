/*
 * Evolution check model whose need item counts and selected materials can be adjusted after
 * parsing. Its CreateEvolutionCard override makes every evolution card a
 * MutableEvolutionCardModel, whose need items are in turn mutable. ChangeEvoItemCount,
 * RemoveSaledCard and GetEvolutionCardAt depend on this when they cast.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    public class MutableEvolutionCheckModel : ImmutableEvolutionCheckModel
    {
        public MutableEvolutionCheckModel(JSONNode node) : base(node)
        {
        }

        public void ChangeEvoItemCount(string evoItemId, int newCount)
        {
            // Walks every need item of every evolution card, so an evo item needed by several
            // cards gets the same count everywhere.
            foreach (var evoCard in EvolutionCards)
            {
                foreach (var needItem in evoCard.NeedItems)
                {
                    if (needItem.EvoItem != null &&
                        needItem.EvoItem.Id == evoItemId)
                    {
                        var mutableItem = needItem as MutableEvolutionNeedItemModel;
                        mutableItem.ChangeCount(newCount);
                    }
                }
            }
        }

        public void RemoveSaledCard(ImmutableCardModel saledCard)
        {
            // 進化後カード の ループ
            foreach (var evoCard in EvolutionCards)
            {
                // 必要アイテム の ループ
                foreach (var needItem in evoCard.NeedItems)
                {
                    // 必要カードが存在しないなら次へ
                    if (needItem.Card == null)
                    {
                        // Only need items that require a card are adjusted.
                        continue;
                    }
                    // A sold card that matches the candidate lowers the count by one, for example
                    // from 3 to 2. The sold card is then removed from the selection whether it
                    // matched or not.
                    var mutableItem = needItem as MutableEvolutionNeedItemModel;

                    // 進化材料候補と一致したら数を減らす
                    if (mutableItem.ValidateMaterialCard(saledCard))
                    {
                        // NＯ、HＯＴ、ＳＯＴ等の進化前アイテムの数を減らす
                        // R～SS等の進化アイテムは数が常に１のため必要なし
                        mutableItem.ChangeCount(needItem.Count - 1);
                    }
                    // 選択済みから削除する
                    mutableItem.RemoveSelectedCard(saledCard.UqId);
                }
            }
        }

        public MutableEvolutionCardModel GetEvolutionCardAt(int index)
        {
            return EvolutionCards[index] as MutableEvolutionCardModel;
        }

        protected override ImmutableEvolutionCardModel CreateEvolutionCard(JSONNode node)
        {
            return new MutableEvolutionCardModel(node);
        }
    }
}
