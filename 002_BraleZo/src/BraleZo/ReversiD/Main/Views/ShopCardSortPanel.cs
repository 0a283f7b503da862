/*
 * Shop card sort panel. It shows the shared background and the ShopCardSortPanel clip, binds five
 * named buttons to sort orders, then selects the current order. The callback is stored before the
 * buttons are made.
 */
using System;
using pumpkin.display;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
	public class ShopCardSortPanel : CardBoxPanel
	{
		public ShopCardSortPanel(CardSort currentSort, Action<CardSort> selectCallback, Action closeCallback)
			: base(closeCallback)
		{
			mSelectSortCallback = selectCallback;
			AddChildren();
			Select(currentSort);
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		private void AddChildren()
		{
			AddPanelBg();
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.PANEL_SORT_FILTER, "ShopCardSortPanel"));

			InitSortButton("rarity_btn", CardSort.RARITY);
			// The button named tribe_btn is bound to CardSort.ELEMENT.
			InitSortButton("tribe_btn", CardSort.ELEMENT);
			InitSortButton("reverseCoin_btn", CardSort.PURCHASE_REVERSE_COIN_PRICE);
			InitSortButton("fromTime_btn", CardSort.PURCHASE_FROM_TIME);
			InitSortButton("toTime_btn", CardSort.PURCHASE_TO_TIME);
		}
	}
}
