/*
 * Builds the gacha top-screen header from the GachaTopViewHeader clip, with a purchase button and
 * a max-box-slot button whose clip gains a bitmap-font price label. Both buttons invoke whatever
 * actions SetButtonCallbacks last stored. The callbacks can therefore be supplied after
 * construction, but they must be set before either button is tapped. SetStarPieceSaleEnabled adds
 * or removes a sale badge and highlight on the purchase button. Destroy tears both buttons down
 * before the base container.
 */
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using TouchScript.Gestures;
using UnityEngine;
using GestureState = TouchScript.Gestures.Gesture.GestureState;

namespace BraleZo.ReversiD.Main.Views
{
    public class StarPieceHeaderView : AppDisplayObjectContainer
    {
        private const float PSD_BASE_HEIGHT = 146;

        private int mMaxBoxSlotPrice;

        private Action mPurchaseCallback;
		private Action mMaxBoxSlotCallback;

        private UIShiftDownButton mPurchaseButton;
        private UIShiftDownButton mAddMaxBoxSlotButton;

        private MovieClip mStarPieceSale_mc;

        public StarPieceHeaderView(int maxBoxSlotPrice)
        {
            mMaxBoxSlotPrice = maxBoxSlotPrice;
            AddChildren();
        }

        /// <summary>
        /// This is the design height of 146 multiplied by the horizontal scale, so a view scaled to
        /// 0.5 reports 73; the vertical scale is not consulted.
        /// </summary>
        public float BaseHeight { get { return PSD_BASE_HEIGHT * scaleX; } }

        public override void Destroy()
        {
            if (mAddMaxBoxSlotButton != null)
            {
                mAddMaxBoxSlotButton.Destroy();
                mAddMaxBoxSlotButton = null;
            }

            if (mPurchaseButton != null)
            {
                mPurchaseButton.Destroy();
                mPurchaseButton = null;
            }

            base.Destroy();
        }

        public void SetButtonCallbacks(Action purchase, Action maxBoxSlot)
        {
            mPurchaseCallback = purchase;
            mMaxBoxSlotCallback = maxBoxSlot;
        }

        /// <summary>
        /// Both branches check the badge field first, so repeated calls with the same value never
        /// add or remove the badge twice. The highlight is created only together with the badge and
        /// destroyed together with it.
        /// </summary>
        public void SetStarPieceSaleEnabled(bool isSale)
        {
            if (isSale)
            {
                if (mStarPieceSale_mc == null)
                {
                    mStarPieceSale_mc = LinkageSWF.CreateMovieClip(LinkageSWF.GACHA, "GachaTopViewPurchaseButton_Sale");
                    mPurchaseButton.Asset.addChild(mStarPieceSale_mc);
                    mPurchaseButton.GenerateHighlight();
                }
            }
            else
            {
                if (mStarPieceSale_mc != null)
                {
                    mPurchaseButton.Asset.removeChild(mStarPieceSale_mc);
                    mStarPieceSale_mc = null;
                    mPurchaseButton.DestroyHighlight();
                }
            }
        }

        protected override void Layout()
        {
            base.Layout();
        }

        private void AddChildren()
        {
			// The header asset must be added first, because InitButtons looks up its purchase_btn
			// and maxBoxSlot_btn children through mAsset_mc.
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.GACHA, "GachaTopViewHeader"));

            InitButtons();

            Layout();
        }

        private void InitButtons()
        {
            MovieClip purchaseButton_mc = AsMovieClip(mAsset_mc, "purchase_btn");
            // The delegate reads mPurchaseCallback when the button is tapped, not at construction,
            // so a later SetButtonCallbacks call takes effect.
            mPurchaseButton = new UIShiftDownButton(purchaseButton_mc, delegate(UIButton sender)
                {
                    mPurchaseCallback();
                });

            // The purchase button is hidden when the application-wide flag disables star piece
            // purchases; the button object is still created and wired.
            purchaseButton_mc.visible = ApplicationUtils.EnanbledPurchaseStarPiece;

            MovieClip addMaxBoxSlotButton_mc = AsMovieClip(mAsset_mc, "maxBoxSlot_btn");

            BitmapFontDisplay price = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.SKYBLUE100, Align.LEFT, 1.0f);
            price.Size = 40;
            // Concatenating with string.Empty turns the price into its decimal text, so 300
            // becomes "300".
            price.String = mMaxBoxSlotPrice + string.Empty;
            // These fixed offsets are inside the button clip, so the label moves with the button
            // art.
            price.x = 365;
            price.y = 37.333336f;

            addMaxBoxSlotButton_mc.addChild(price);

            mAddMaxBoxSlotButton = new UIShiftDownButton(addMaxBoxSlotButton_mc, delegate(UIButton sender)
                {
                    mMaxBoxSlotCallback();
                });
        }
    }
}
