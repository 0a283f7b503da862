/*
 * Offers one option per slot of a deck list and filters cards by the checked decks. The
 * constructor rejects a null list, titles the group by deck type, and disables options for empty
 * slots; the slot index is the option index used by every override.
 */
using System;
using System.Collections.Generic;
using pumpkin.display;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	public class CardFilterInfoDeck : AbstractCardFilterInfo
	{
		public DeckType Type { get; private set; }

		public ICardDeckList DeckList { get; private set; }

		public CardFilterInfoDeck(string persistatnGroup, ICardDeckList deckList) : base(persistatnGroup)
		{
			if (deckList == null)
			{
				throw new Exception("DeckList is null");
			}
			base.First = base.CreateFirst(BraleZo.ReversiD.Main.Helpers.DeckHelper.GetDeckTypeName(deckList.Type));
			this.Type = deckList.Type;
			this.DeckList = deckList;
			for (int i = 0; i < this.DeckList.DeckCount; i++)
			{
				// Empty slots still get an option, only disabled, so option indexes stay equal to
				// slot indexes.
				bool enabled = !this.DeckList[i].IsEmpty();
				base.SecondList.Add(base.CreateSecond(i, enabled));
			}
		}

		public override List<ImmutableCardModel> Filter(List<ImmutableCardModel> allCards)
		{
			List<ICardDeck> list = null;
			List<int> checkedIndexList = base.GetCheckedIndexList();
			// Both branches build a new list; with nothing checked the helper receives an empty
			// deck list, and what that returns is decided by FilterByDeck.
			if (checkedIndexList.Count == 0)
			{
				list = new List<ICardDeck>();
			}
			else
			{
				list = new List<ICardDeck>();
				checkedIndexList.ForEach(delegate(int index)
				{
					list.Add((ICardDeck)this.DeckList[index]);
				});
			}
			return CardBoxMultiFilterHelper.FilterByDeck(allCards, list);
		}

		public override DisplayObject CreateTitleIcon()
		{
			return SelectMenuIconFactory.DeckTypeAt(this.Type);
		}

		public override DisplayObject CreateSecondIconAt(int index)
		{
			return SelectMenuIconFactory.DeckAt(this.DeckList[index]);
		}

		protected override string GetPersistantKeySuffix(int index)
		{
			// Deck type plus slot number, e.g. NORMAL slot 3 gives "NORMAL_3", keeps equal slot
			// numbers in different deck types apart.
			return this.Type.ToString() + "_" + this.DeckList[index].No;
		}

		protected override string GetSecondTitle(int index)
		{
			return this.DeckList[index].DeckName;
		}
	}
}
