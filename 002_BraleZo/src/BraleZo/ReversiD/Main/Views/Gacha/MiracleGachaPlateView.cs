/*
 * Miracle variant of the premium plate. It swaps in the miracle clip under the same container,
 * banner-base and footer paths, and fills the footer with three buttons. Each button passes its
 * list index as the times value, which GachaTopView maps to a gacha in its miracle list.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views.Gacha
{
	public class MiracleGachaPlateView : PremiumGachaPlateView
	{
		/// <summary>
		/// Field initializers run before the base constructor, so the list already exists for any
		/// override invoked from there.
		/// </summary>
		private List<UIShiftDownButton> mButtons = new List<UIShiftDownButton>();

		public MiracleGachaPlateView(ImmutableGachaModel gacha, Action<int> selectedCallback, Action detailCallback, Action selectBingoCallback) : base(gacha, selectedCallback, detailCallback, selectBingoCallback)
		{
		}

		public override void Destroy()
		{
			foreach (UIShiftDownButton mButton in mButtons)
			{
				mButton.Destroy();
			}
			mButtons.Clear();
			base.Destroy();
		}

		protected override void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.GACHA, "GachaTopViewMiracle"));
            mContainer_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "container_mc");
            mBannerBase_mc = AppDisplayObjectContainer.AsMovieClip(mContainer_mc, "bannerBase_mc");
            mFooter_mc = AppDisplayObjectContainer.AsMovieClip(mContainer_mc, "footer_mc");
		}

		protected override void InitFooterButtons()
		{
			List<string> list = new List<string>
			{
				"exec_god_btn",
				"exec_demon_btn",
				"exec_dragon_btn"
			};
			for (int i = 0; i < list.Count; i++)
			{
				MovieClip mc = AppDisplayObjectContainer.AsMovieClip(mFooter_mc, list[i]);
				// Index 0, 1 or 2 goes out as times. The price of -1 skips the price label, and
				// every button is enabled and not on sale.
				UIShiftDownButton item = InitButtonAt(mc, i, -1, false, true);
				mButtons.Add(item);
			}
		}
	}
}
