/*
 * Builds the card filter panel: a background, then filter buttons for all cards, decks 1 to 10,
 * cards outside any deck, and three tribes. Each button is bound to a CardFilter value through the
 * base panel's InitFilterButton. The selection callback is stored before the buttons are made, and
 * the current filter is selected only after they exist.
 */
using System;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
	/// <summary>
	/// カードの絞り込み。
	/// </summary>
	public class CardBoxFilterPanel : CardBoxPanel
	{
		//デッキの個数のモデル
		private int mDeckCount;
	
		/// <summary>
		/// constructor
		/// 
		/// context: 
		///		deckCount : 所持デッキ数
		///		currentFilter: 現在のフィルタ
		/// 	selectCallback: フィルターの選択時に呼ばれるコールバック
		/// 	closeBallback: パネルを閉じる時に呼ばれるコールバック
		/// </summary>
		public CardBoxFilterPanel(int deckCount, CardFilter currentFilter, Action<CardFilter> selectCallback, Action closeBallback) : base(closeBallback)
		{
			mDeckCount = deckCount;
			mSelectFilterCallback = selectCallback;

			AddChildren();
			// Select runs after AddChildren so the button for currentFilter already exists.
			Select(currentFilter);
		}

		/// <summary>
		/// インスタンスを破棄します。
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
		}
		private void AddChildren()
		{
			AddPanelBg();
			// カード検索
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.PANEL_SORT_FILTER, "CardBoxFilterPanel"));

			// すべて
			InitFilterButton(mAsset_mc as MovieClip, "all_btn", CardFilter.ALL, true);
			// デッキ１～１０
			InitDecks();
			// dragon / devil / god
			InitCardTribes();
		}

		private void InitDecks()
		{
			MovieClip decks_mc = AsMovieClip(mAsset_mc, "decks_mc");
			for(int i = 1; i <= 10; i++)
			{
				string buttonName = "deck_" + i + "_btn";
				// The deck number is cast directly to CardFilter, so deck i maps to the filter
				// whose value is i.
				CardFilter filter = (CardFilter)i;
				// Only decks the user owns are enabled, e.g. 3 decks enable buttons 1–3 and
				// disable 4–10, while a count of 0 disables all ten.
				bool enabled = (i <= mDeckCount);
				InitFilterButton(decks_mc, buttonName, filter, enabled);
			}
			
			// 未編成カード
			InitFilterButton(decks_mc, "deckNot_btn", CardFilter.DECK_NOT, true);
		}

		private void InitCardTribes()
		{
			MovieClip tribes_mc = AsMovieClip(mAsset_mc, "tribes_mc");
			// The tribe buttons are always enabled, regardless of the deck count.
			InitFilterButton(tribes_mc, "god_btn", CardFilter.TRIBE_GOD, true);
			InitFilterButton(tribes_mc, "dragon_btn", CardFilter.TRIBE_DRAGON, true);
			InitFilterButton(tribes_mc, "demon_btn", CardFilter.TRIBE_DEMON, true);
		}
	}
}
