/*
 * Read access to one card deck: its type, number, leader and cards by index, its attack, HP and
 * cost totals, checks on whether it is usable, empty or removable, and the reasons it is
 * incomplete.
 */
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
    public interface ICardDeck : IEnumerable
    {
        DeckType Type { get; }
        DeckTypeInfoModel Info { get; }
        int No { get; }
        int Count { get; }
        /// <summary>
        /// Unique id of the leader card; GetLeaderCard returns the card itself.
        /// </summary>
        string LeaderCardUqId { get; }
        ImmutableCardModel this[int index] { get; }

        /// <summary>一応表示名はnullの可能性もみてください</summary>
        string DeckName { get; }
        /// <summary>一応 表示するかはnullの可能性もみてください</summary>
        string Description { get; }
        string TrialDeckId { get; }
        string DescriptionAssetBundleName { get; }
        ImmutableCardModel GetLeaderCard();
        List<ImmutableCardModel> ToList();
        string GetDeckNameDescrption();
        bool Usable();
        bool IsEmpty();
        bool Removable();
        int GetAttackTotal();
        int GetHPTotal();
        int GetCostTotal();
        int GetMaxCost();
        List<IncompleteDeckReason> GetIncompleteReasons();
        bool Contains(string uqId);
        int SearchIndexByUqId(string uqId);
        /// <summary>
        /// Checks swapping beforeCard for afterCard and returns a CardDisableReason for it.
        /// </summary>
        CardDisableReason SelectableCard(ImmutableCardModel beforeCard, ImmutableCardModel afterCard);
        /// <summary>
        /// Checks the same swap against a given cost ceiling and returns a bool.
        /// </summary>
        bool ValidateMaxCost(ImmutableCardModel beforeCard, ImmutableCardModel afterCard, int maxCost);
    }
}
