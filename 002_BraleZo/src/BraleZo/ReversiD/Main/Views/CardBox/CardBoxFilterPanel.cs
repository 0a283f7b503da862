/*
 * Card box panel offering filter choices. Each button in the SWF asset is bound to a CardFilter
 * value and reports that value through the select callback when tapped. The buttons form three
 * groups: an All button, five deck buttons plus a not-in-deck button, and three tribe buttons.
 */
using System;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
	/// <summary>
	/// フィルター絞り込み Panel
	/// </summary>
	public class CardBoxFilterPanel : CardBoxPanel
	{
		Action<CardFilter> mSelectCallback;
		
		public CardBoxFilterPanel(CardFilter currentFilter, Action<CardFilter> selectCallback, Action closeBallback) : base(closeBallback)
		{
			mSelectCallback = selectCallback;

			AddChildren();
			// Runs after AddChildren, once every button and its Tag exist.
			Select(currentFilter);
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
		
		private void AddChildren()
		{
			AddPanelBg();

			AddAsset(LinkageSWF.PanelSortFilter("CardBoxFilterPanel"));

			// 絞り込み
			InitButton(mAsset_mc as MovieClip, "all_btn", CardFilter.ALL);
			InitDecks();
			InitCardTribes();
		}

		private void InitDecks()
		{
			MovieClip deckPalette_mc = AsMovieClip(mAsset_mc, "decks_mc");
			InitButton(deckPalette_mc, "deck_1_btn", CardFilter.DECK_1);
			InitButton(deckPalette_mc, "deck_2_btn", CardFilter.DECK_2);
			InitButton(deckPalette_mc, "deck_3_btn", CardFilter.DECK_3);
			InitButton(deckPalette_mc, "deck_4_btn", CardFilter.DECK_4);
			InitButton(deckPalette_mc, "deck_5_btn", CardFilter.DECK_5);
			InitButton(deckPalette_mc, "deckNot_btn", CardFilter.DECK_NOT);
		}

		private void InitCardTribes()
		{
			MovieClip cardTribePalette_mc = AsMovieClip(mAsset_mc, "tribes_mc");
			InitButton(cardTribePalette_mc, "god_btn", CardFilter.TRIBE_GOD);
			InitButton(cardTribePalette_mc, "dragon_btn", CardFilter.TRIBE_DRAGON);
			InitButton(cardTribePalette_mc, "demon_btn", CardFilter.TRIBE_DEMON);
		}

		private void InitButton(MovieClip container_mc, string btnName, CardFilter filter)
		{
			var button = CreateButton(container_mc, btnName, (sender) =>
			{
				mSelectCallback(filter);
			});
			// The filter is stored on the button's Tag as well as captured by the tap closure.
			button.Tag = filter;
			button.EnabledFrame = true;
		}
	}
}
