/*
 * The decks of one deck type, indexed by position, with flags for the normal, cup, class match and
 * trial kinds and the number of the deck used last.
 */
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
    public interface ICardDeckList : IEnumerable
    {
        DeckType Type { get; }
        bool IsNormal { get; }
        bool IsCup { get; }
        bool IsClassMatch { get; }
        bool IsTrial { get; }
        DeckTypeInfoModel Info { get; }
        int LastUseDeckNo { get; }
        int DeckCount { get; }
        CardDeckModel this[int index] { get; }

        CardDeckModel GetFirstUsableDeck();
        bool ExistUsableDeck();
        CardSpecialInfo GetCardSpecialInfo(ImmutableCardModel card);
        /// <summary>
        /// These take a deck number, while the indexer takes a position.
        /// </summary>
        bool IsUsableDeckNo(int deckNo);
        bool IsEmptyDeckNo(int deckNo);
    }
}
