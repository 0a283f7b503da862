/*
 * Shows one purchasable event in the shop list. It displays a banner for the event's area, the
 * price, an optional sale price with a strike-through line, the duration, the remaining purchase
 * count, time texts and a purchase button. The constructor builds every child once at fixed asset
 * coordinates, and the sale pieces start hidden. The public Update stores the event model and
 * refreshes the banner, then the private Update applies the model to the children, so Event must
 * be set before any refresh. Pressing the purchase button runs the base class's SelectPositive.
 */
using System;
using pumpkin.swf;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;
using pumpkin.text;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.UIControls;

namespace BraleZo.ReversiD.Main.Views
{
    public class ShopEventCell : AbstractCell
    {
        public static readonly Rect CELL_RECT;
        /// <summary>
        /// Measures a freshly created asset to size every row, trimming 5 units off its height.
        /// </summary>
        static ShopEventCell()
        {
            var asset = CreateAsset();
            CELL_RECT = new Rect(0, 0, asset.width, asset.height);
            CELL_RECT.height -= 5;
        }

        public static MovieClip CreateAsset()
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.SHOP, "ReverseCoinPurchaseEventCell");
        }

        public static readonly float TRADABLE_COUNT_HEIGHT = 80 * LayoutUtils.MIN_SCALE;

        /// <summary>
        /// A fixed size that is passed to the banner on each Update.
        /// </summary>
        private readonly float BANNER_WIDTH = 936f;
        private readonly float BANNER_HEIGHT = 178f;

        private UIShiftDownButton mPurchaseButton;

        /// <summary>
        /// Null until the public Update runs; the private Update reads it without a check.
        /// </summary>
        public ImmutableShopItemEventModel Event { get; private set;}
        public string ThumbnailURL { get; private set; }

        private EventBanner mEventBanner_mc;
        private MovieClip mVsIcon_mc;
        private MovieClip mTradableCount_mc;
        private MovieClip mSaleIcon_mc;
        private MovieClip mPriceLineThrough_mc;

        private BitmapFontDisplay mPrice_txt;
        private BitmapFontDisplay mSalePrice_txt;
        private RarityStarView mRarity_mc;
        private UnityTTFBitmapTextField mToTime_txt;
        private UnityTTFBitmapTextField mRestTime_txt;
        private BitmapFontDisplay mDurationTime_txt;
        private BitmapFontDisplay mPurchasableCount_txt;


        public ShopEventCell(Action<ITableCell> purchaseCallback)
            : base(purchaseCallback)
        {
            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            // Both time text fields go back to TTFCache for reuse before the base teardown.
            TTFCache.Cache(mToTime_txt);
            TTFCache.Cache(mRestTime_txt);
            base.Destroy();
        }

        public void Update(ImmutableShopItemEventModel targetEvent, bool purchasable = true)
        {
            // Event is stored first because the private Update reads all its values from it.
            Event = targetEvent;
            mEventBanner_mc.Update(targetEvent.AreaID, BANNER_WIDTH, BANNER_HEIGHT);
            Update(purchasable);
        }

        private void AddChildren()
        {
            // The sale icon, line-through and sale price are created hidden, and only Update shows
            // them.
            AddAsset(CreateAsset());
            AddEventBanner();
            AddPrice();
            AddTimeTexts();
            AddRemainCount();
            InitPurchaseButton();
            AddSaleIcon();
            AddSaleLineThrough();
            AddSalePrice();
        }
        
        private void AddPrice()
        {
            mPrice_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.EMERALD100, Align.RIGHT);
            mPrice_txt.Size = 60.0f;
            // Right-aligned at (675, 238), the same spot the sale price uses; SetPricePosition
            // moves this text when a sale is on.
            mPrice_txt.x = 675;
            mPrice_txt.y = 238;
            mAsset_mc.addChild(mPrice_txt);
        }

        private void AddEventBanner()
        {
            mEventBanner_mc = new EventBanner();
            mEventBanner_mc.x = 15;
            mEventBanner_mc.y = 20;
            mAsset_mc.addChild(mEventBanner_mc);
        }

        private void AddTimeTexts()
        {
            mToTime_txt = CreateMessageText(ReversidText.COLOR_BROWN_ULTRA_LIGHT);
            mAsset_mc.addChild(mToTime_txt);
            mRestTime_txt = CreateRestTimeText();
            mAsset_mc.addChild(mRestTime_txt);
            // Both time texts share one row; their x positions are left as the factory methods set
            // them.
            mRestTime_txt.y = mToTime_txt.y = 337;

            mDurationTime_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.PINK100, Align.RIGHT);
            mDurationTime_txt.Size = 60.0f;
            mDurationTime_txt.x = 206;
            mDurationTime_txt.y = 240;
            mAsset_mc.addChild(mDurationTime_txt);
        }

        private void AddRemainCount()
        {
            mTradableCount_mc = LinkageSWF.CreateMovieClip(LinkageSWF.SHOP, "TradableCountLabel");
            // Centers the label on (785, 438) by offsetting half its size.
            mTradableCount_mc.x = 785 - mTradableCount_mc.width / 2;
            mTradableCount_mc.y = 438 - mTradableCount_mc.height / 2;

            mPurchasableCount_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.YELLOW100, Align.RIGHT);
            mPurchasableCount_txt.Size = 46.0f;
            // The count text becomes a child of the label, so these coordinates are relative to
            // the label and place the text near its center.
            mPurchasableCount_txt.x = -27 + mTradableCount_mc.width / 2;
            mPurchasableCount_txt.y = -24 + mTradableCount_mc.height / 2;

            mTradableCount_mc.addChild(mPurchasableCount_txt);
            mAsset_mc.addChild(mTradableCount_mc);
        }

        private void AddSaleIcon()
        {
            mSaleIcon_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_Sale");
            mSaleIcon_mc.x = 815;
            mSaleIcon_mc.y = 195;
            mAsset_mc.addChild(mSaleIcon_mc);
            mSaleIcon_mc.visible = false;
            mSaleIcon_mc.mouseEnabled = false;
        }

        private void AddSaleLineThrough()
        {
            mPriceLineThrough_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_LineThrough");
            mPriceLineThrough_mc.x = 346;
            mPriceLineThrough_mc.y = 266;
            mPriceLineThrough_mc.height = 7;
            mAsset_mc.addChild(mPriceLineThrough_mc);
            mPriceLineThrough_mc.visible = false;
            mPriceLineThrough_mc.mouseEnabled = false;
        }

        private void AddSalePrice()
        {
            mSalePrice_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.PINK100, Align.RIGHT);
            mSalePrice_txt.Size = 60.0f;
            mSalePrice_txt.x = 675;
            mSalePrice_txt.y = 238;
            mAsset_mc.addChild(mSalePrice_txt);
            mSalePrice_txt.visible = false;
        }

        private void InitPurchaseButton()
        {
            // This clip is created only so that its purchase_btn child can be moved into this
            // cell's asset at (711, 207).
            MovieClip asset_mc = LinkageSWF.CreateMovieClip(LinkageSWF.SHOP, "PurchaseItemCell");

            MovieClip purchase_btn = AppDisplayObjectContainer.AsMovieClip(asset_mc, "purchase_btn");
            purchase_btn.x = 711;
            purchase_btn.y = 207;
            mAsset_mc.addChild(purchase_btn);

            mPurchaseButton = new UIShiftDownButton(purchase_btn, (sender) =>
            {
                SelectPositive();
            });
        }


        private void SetPricePosition(BitmapFontDisplay price, bool isSale)
        {
            // During a sale the regular price moves left, becomes left-aligned and smaller at
            // (355, 245), and leaves the original right-aligned spot at (675, 238) to the sale
            // price.
            if (isSale) {
                price.Align = Align.LEFT;
                price.Arrange();
                price.x = 355;
                price.y = 245;
                price.Size = 50.0f;

            } else {
                price.Align = Align.RIGHT;
                price.Arrange();
                price.x = 675;
                price.y = 238;
                price.Size = 60.0f;
            }
        }

        private void Update(bool purchasable)
        {
            // A RemainCount of -1 hides both the label and the number; any other value, including
            // 0, is shown.
            if (Event.RemainCount != -1)
            {
                mTradableCount_mc.visible = true;
                mPurchasableCount_txt.visible = true;
                mPurchasableCount_txt.Num = Event.RemainCount;
            }
            else
            {
                mPurchasableCount_txt.visible = false;
                mTradableCount_mc.visible = false;
            }

            mDurationTime_txt.Num = Event.Duration;
            // The button follows the caller's purchasable flag, which defaults to true.
            mPurchaseButton.Enabled = purchasable;

            // mPrice_txt always shows the regular price; during a sale it becomes the
            // struck-through price.
            mPrice_txt.Num = Event.Price;
            SetPricePosition(mPrice_txt, Event.IsSaleState);

            if (Event.IsSaleState)
            {
                // 交換価格.
                mSalePrice_txt.Num = Event.CurrentPrice;

                // 取消線の位置、長さ.
                mPriceLineThrough_mc.width = mPrice_txt.width;
                // The line keeps its x of 346, which is 9 left of the sale-position price at 355,
                // so adding twice that gap makes it overhang both ends: a 120-wide price gives a
                // 138-wide line.
                mPriceLineThrough_mc.width += Mathf.Abs(mPriceLineThrough_mc.x - mPrice_txt.x) * 2;
            }

            // The sale icon, sale price and line are shown together only while the event is on
            // sale.
            mSaleIcon_mc.visible = Event.IsSaleState;
            mSalePrice_txt.visible= Event.IsSaleState;
            mPriceLineThrough_mc.visible= Event.IsSaleState;

            // Formats the event's current end time with the label passed in.
            mToTime_txt.text = DateTimeUtils.CreateDurationText(Event.CurrentToTime, "交換可能期間");

            // 残り時間.
            mRestTime_txt.text = DateTimeUtils.RestTime(APIClock.Instance.Now, Event.CurrentToTime, false);
        }
    }
}
