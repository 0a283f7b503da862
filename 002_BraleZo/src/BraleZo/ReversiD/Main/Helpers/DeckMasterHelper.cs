using System.Collections.Generic;
using System.Linq;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Helpers
{
	/// <summary>
	/// デッキマスターヘルパ: a deck's master from its tribes, as TribeCounter.IsDeckMasterEnough counts them
	/// (COMBINATION 10 or more gods, CONTROL 10 or more demons, BEATDOWN 10 or more dragons, DECK 4 or more
	/// of each), and the names and descriptions the deck assist shows.
	/// </summary>
	public static class DeckMasterHelper
	{
		private static readonly DeckMaster[] MASTER_ORDER = { DeckMaster.COMBINATION, DeckMaster.CONTROL, DeckMaster.BEATDOWN, DeckMaster.DECK };

		/// <summary>
		/// デッキマスターの名前.
		/// </summary>
		public static string GetName(DeckMaster deckMaster)
		{
			switch (deckMaster)
			{
			case DeckMaster.COMBINATION:	return "コンボ";
			case DeckMaster.CONTROL:		return "支配";
			case DeckMaster.BEATDOWN:		return "ビートダウン";
			case DeckMaster.DECK:			return "バラエティ";
			}
			return "なし";
		}

		/// <summary>
		/// デッキマスターの説明.
		/// </summary>
		public static string GetDescription(DeckMaster deckMaster)
		{
			switch (deckMaster)
			{
			case DeckMaster.COMBINATION:	return "神駒を10体以上編成したデッキです。";
			case DeckMaster.CONTROL:		return "魔駒を10体以上編成したデッキです。";
			case DeckMaster.BEATDOWN:		return "竜駒を10体以上編成したデッキです。";
			case DeckMaster.DECK:			return "神駒・魔駒・竜駒をそれぞれ4体以上編成したデッキです。";
			}
			return string.Empty;
		}

		/// <summary>
		/// デッキのデッキマスター (該当しなければNONE).
		/// </summary>
		public static DeckMaster GetDeckMaster(ICardDeck deck)
		{
			var counter = new TribeCounter(deck.ToList());
			foreach (DeckMaster deckMaster in MASTER_ORDER) {
				if (counter.IsDeckMasterEnough(deckMaster)) {
					return deckMaster;
				}
			}
			return DeckMaster.NONE;
		}

		/// <summary>
		/// 所持駒でデッキマスターを組めない理由 (足りない種族).
		/// </summary>
		public static List<DeckMasterDisableReason> GetDeckMasterDisableReasons(DeckMaster deckMaster, List<ImmutableCardModel> cardList)
		{
			var counter = new TribeCounter(cardList);
			var reasons = new List<DeckMasterDisableReason>();
			int need = deckMaster == DeckMaster.DECK ? 4 : 10;
			if ((deckMaster == DeckMaster.COMBINATION || deckMaster == DeckMaster.DECK) && counter.count[Tribe.GOD] < need) {
				reasons.Add(DeckMasterDisableReason.SHORT_GOD);
			}
			if ((deckMaster == DeckMaster.CONTROL || deckMaster == DeckMaster.DECK) && counter.count[Tribe.DEMON] < need) {
				reasons.Add(DeckMasterDisableReason.SHORT_DEMON);
			}
			if ((deckMaster == DeckMaster.BEATDOWN || deckMaster == DeckMaster.DECK) && counter.count[Tribe.DRAGON] < need) {
				reasons.Add(DeckMasterDisableReason.SHORT_DRAGON);
			}
			return reasons;
		}

		/// <summary>
		/// beforeCard を afterCard に替えても (beforeCard が null なら afterCard を足しても) デッキマスターを組める
		/// 余地が残るか: the cards of the other tribes may not take the places the master needs.
		/// </summary>
		public static bool ValidateTribe(DeckMaster deckMaster, ICardDeck deck, ImmutableCardModel beforeCard, ImmutableCardModel afterCard)
		{
			var cards = deck.ToList();
			if (beforeCard != null) {
				cards.RemoveAll(card => card.UqId == beforeCard.UqId);
			}
			if (afterCard != null) {
				cards.Add(afterCard);
			}
			var count = new TribeCounter(cards).count;
			int rest = CardDeckModel.CAPACITY;
			switch (deckMaster)
			{
			case DeckMaster.COMBINATION:	return count[Tribe.DEMON] + count[Tribe.DRAGON] <= rest - 10;
			case DeckMaster.CONTROL:		return count[Tribe.GOD] + count[Tribe.DRAGON] <= rest - 10;
			case DeckMaster.BEATDOWN:		return count[Tribe.GOD] + count[Tribe.DEMON] <= rest - 10;
			case DeckMaster.DECK:			return new[] { count[Tribe.GOD], count[Tribe.DEMON], count[Tribe.DRAGON] }.All(n => n <= rest - 4 * 2);
			}
			return true;
		}
	}
}
