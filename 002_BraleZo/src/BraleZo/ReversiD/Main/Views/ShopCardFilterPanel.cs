/*
 * Shop card filter panel. After the shared background it loads the ShopCardFilterPanel clip and
 * wires an ALL button on the clip's root. It then wires god, dragon and demon buttons inside
 * tribes_mc and selects the filter passed in. The select callback is stored before the buttons are
 * made, and Select runs only after all of them exist.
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
	public class ShopCardFilterPanel : CardBoxPanel
	{
		public ShopCardFilterPanel(CardFilter currentFilter, Action<CardFilter> selectCallback, Action closeBallback)
			: base(closeBallback)
		{
			mSelectFilterCallback = selectCallback;

			AddChildren();

			Select(currentFilter);
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		private void AddChildren()
		{
			AddPanelBg();
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.PANEL_SORT_FILTER, "ShopCardFilterPanel"));

			var cardFilterPanel = mAsset_mc as MovieClip;

			InitFilterButton(cardFilterPanel, "all_btn", CardFilter.ALL, true);
			InitCardTribes();
		}

		private void InitCardTribes()
		{
			var tribes = AsMovieClip(mAsset_mc, "tribes_mc");

			InitFilterButton(tribes, "god_btn", CardFilter.TRIBE_GOD, true);
			InitFilterButton(tribes, "dragon_btn", CardFilter.TRIBE_DRAGON, true);
			InitFilterButton(tribes, "demon_btn", CardFilter.TRIBE_DEMON, true);
		}
	}
}
