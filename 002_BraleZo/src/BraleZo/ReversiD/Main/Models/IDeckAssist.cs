using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// Deck assist with a type, name, description, cost and deck master; it judges card swaps
    /// within a deck and validates a whole deck.
    /// </summary>
    public interface IDeckAssist
    {
        DeckAssistType Type { get; }
        string Description { get; }
        int AssistCost { get; }
        DeckMaster AssistDecKMaster { get; }
        string Name { get; }
        CardDisableReason SelectableCard(ICardDeck deck, ImmutableCardModel beforeCard, ImmutableCardModel afterCard);
        bool ValidateDeck(ICardDeck targetDeck);
    }
}
