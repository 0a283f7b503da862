/*
 * Base for the plates on the gacha top view. It keeps the gacha model and a selection callback. It
 * builds shift-down buttons whose press reports a pull count through that callback, and tears down
 * its two button fields on Destroy. Subclasses load their own clip and call InitButtonAt for each
 * button they need.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using System;

namespace BraleZo.ReversiD.Main.Views.Gacha
{
	public class AbstractGachaPlateView : AppDisplayObjectContainer, IGachaPlateView
	{
		protected ImmutableGachaModel mGacha;

		protected Action<int> mSelectedCallback;

		protected UIShiftDownButton mButton_1;

		protected UIShiftDownButton mButton_2;

		public AbstractGachaPlateView(ImmutableGachaModel gacha, Action<int> selectedCallback)
		{
			mGacha = gacha;
			mSelectedCallback = selectedCallback;
		}

		public override void Destroy()
		{
			mSelectedCallback = null;
			DestroyButtons();
			base.Destroy();
		}

		protected override void Layout()
		{
			base.Layout();
		}

		/// <summary>
		/// Each press passes the captured times value to the callback, and a price of -1 returns
		/// the button with no price label. The label style is GOLD100 for gold gachas and BROWN100
		/// otherwise, or PINK100 with a highlight when on sale. A price of 300 shows "x 300",
		/// right-aligned at (435, 133) inside the button's own clip.
		/// </summary>
		protected UIShiftDownButton InitButtonAt(MovieClip mc, int times, int price, bool isSale, bool available)
		{
			UIShiftDownButton button = new UIShiftDownButton(mc, delegate
			{
				mSelectedCallback(times);
			});
			button.EnabledFrame = false;
			button.Enabled = available;
			if (price == -1)
			{
				return button;
			}
			NumberStyle numberStyle = (mGacha.Type != GachaType.GOLD) ? NumberStyle.BROWN100 : NumberStyle.GOLD100;
			if (isSale)
			{
				numberStyle = NumberStyle.PINK100;
				button.GenerateHighlight();
			}
			BitmapFontDisplay priceDisplay = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, numberStyle, Align.RIGHT);
			priceDisplay.String = "x " + price;
            ((DisplayObject)priceDisplay).x = 435;
            ((DisplayObject)priceDisplay).y = 133;
            priceDisplay.Size = 40f;
			((DisplayObjectContainer)mc).addChild((DisplayObject)priceDisplay);
			return button;
		}

		private void DestroyButtons()
		{
			if (mButton_1 != null)
			{
				mButton_1.Destroy();
				mButton_1 = null;
			}
			if (mButton_2 != null)
			{
				mButton_2.Destroy();
				mButton_2 = null;
			}
		}
	}
}
