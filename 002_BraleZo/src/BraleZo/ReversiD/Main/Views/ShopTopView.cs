/*
 * Builds the shop's top page on GachaShopTopViewBase as one scrolling column. The column holds the
 * base scroll items, then a banner for each special pack purchasable now, then a plate with a
 * reverse coin section and a battle coin section. Each new child is placed at the container's
 * current height, so the order of the add calls sets the vertical order. Plate buttons report a
 * Content value through mSelectShopButtonCallback, and banners report their sale model through
 * mSpecialPackCallback. UpdateCoinCounts writes balances into the two bitmap-font counters created
 * with the plate, and ScrollTo and GetScrollY let the owner save and restore the scroll position.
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

namespace BraleZo.ReversiD.Main.Views
{
    public class ShopTopView : GachaShopTopViewBase
    {
        /// <summary>
        /// Unscaled width of the banner column, used to center the column after scaling.
        /// </summary>
        private const float PSD_SHOP_BANNER_WIDTH = 1015;
        private Action<Content> mSelectShopButtonCallback;
        private Action<ImmutablePurchaseSaleModel> mSpecialPackCallback;
        private List<PackBanner> mSpecialPackBanners;
        private BitmapFontDisplay mReverseCoinCount_mc;
        private BitmapFontDisplay mBattleCoinCount_mc;

        /// <summary>
        /// mStatus is assigned after the base constructor runs but before AddChildren.
        /// </summary>
        public ShopTopView(ImmutableShopStatusModel shop, Action<Content> selecteShopButtonCallback, Action<ImmutablePurchaseSaleModel> specialPackCallback) : base(shop.PurchaseSaleList, shop.VCItemList)
        {
            mSelectShopButtonCallback = selecteShopButtonCallback;
            mSpecialPackCallback = specialPackCallback;
            mStatus = shop.Status;
            AddChildren();
        }

        public override void Destroy()
        {
            // Banners are removed before base.Destroy, while mScrollItem_mc is still usable.
            RemoveSpecialPackBanners();
            // Both callbacks are cleared; SelectShopButton checks for null, so later button taps
            // do nothing.
            mSelectShopButtonCallback = null;
            mSpecialPackCallback = null;
            if (mReverseCoinCount_mc != null)
            {
                mReverseCoinCount_mc.Destroy();
            }
            if (mBattleCoinCount_mc != null)
            {
                mBattleCoinCount_mc.Destroy();
            }
            base.Destroy();
        }

        public void ScrollTo(float toY)
        {
            // Calls made before the scroll view exists are ignored.
            if (mScrollView_mc == null)
            {
                return;
            }
            mScrollView_mc.ScrollY = toY;
        }

        public float GetScrollY()
        {
            if (mScrollView_mc == null)
            {
                // Returns float.MaxValue when there is no scroll view, instead of a real position.
                return float.MaxValue;
            }
            return mScrollView_mc.ScrollY;
        }

        public void UpdateCoinCounts(long reverseCoin, long battleCoin)
        {
            // Counters are created with the plate; until then updates are dropped.
            if (mReverseCoinCount_mc != null)
            {
                mReverseCoinCount_mc.String = reverseCoin.ToString();
            }
            if (mBattleCoinCount_mc != null)
            {
                mBattleCoinCount_mc.String = battleCoin.ToString();
            }
        }

        protected override void Layout()
        {
            base.Layout();
        }

        protected override void AddScrollItems()
        {
            // Base items come first, then banners, then the plate, because each is placed at the
            // current mScrollItem_mc.height.
            base.AddScrollItems();
            AddSpecialPackBannersIfExists();
            AddShopPlate();
            Scale(mScrollItem_mc, mResizedScale);
            // The whole column is scaled and then centered. With a rect width of 1000 and a scale
            // of 0.9, the column is 913.5 wide and x is (1000 - 913.5) / 2 = 43.25.
            mScrollItem_mc.x = (mResizedRect.width - PSD_SHOP_BANNER_WIDTH * mResizedScale) * 0.5f;
        }

        private void AddSpecialPackBannersIfExists()
        {
            // With no sale list, mSpecialPackBanners stays null and RemoveSpecialPackBanners
            // returns early.
            if (mSaleList == null)
            {
                return;
            }
            List<ImmutablePurchaseSaleModel> specialPackList_list = mSaleList.GetPurchasableSpecialPacksNow();
            mSpecialPackBanners = new List<PackBanner>();
            for (int i = 0; i < specialPackList_list.Count; i++)
            {
                PackBanner banner_mc = new PackBanner();
                // model is a fresh local on each iteration, so each banner's closure reports its
                // own pack.
                ImmutablePurchaseSaleModel model = specialPackList_list[i];
                banner_mc.Update(model.AssetBundleName);
                // Stacks the banner below everything added so far.
                banner_mc.y = mScrollItem_mc.height;
                // The button wrapper is not stored; tapping the banner sends its model to
                // mSpecialPackCallback.
                new UIShiftDownButton(banner_mc, (sender) =>
                {
                    mSpecialPackCallback(model);
                });
                mSpecialPackBanners.Add(banner_mc);
                mScrollItem_mc.addChild(banner_mc);
            }
        }

        private void RemoveSpecialPackBanners()
        {
            if (mSpecialPackBanners == null)
            {
                return;
            }
            foreach (PackBanner banner_mc in mSpecialPackBanners)
            {
                banner_mc.Destroy();
                mScrollItem_mc.removeChild(banner_mc);
            }
            mSpecialPackBanners = null;
        }

        private void AddShopPlate()
        {
            MovieClip shopPlate_mc = LinkageSWF.CreateMovieClip(LinkageSWF.SHOP, "ShopTopView");

            // 通常エメラルド
            MovieClip reverseCoin_mc = AsMovieClip(shopPlate_mc, "reverseCoin_mc");
            MovieClip reverseCoinCard_btn_mc = AsMovieClip(reverseCoin_mc, "card_btn");
            UIShiftDownButton.Create(reverseCoinCard_btn_mc, (sender) =>
            {
                SelectShopButton(Content.SHOP_REVERSE_COIN_CARD);
            });
            StitchedFrameView.AddStitchedFrameViewWithGuide("reversicoinframe", reverseCoin_mc, ColorUtils.HexToColor(0x105a4d), StitchedFrameView.WidthType.FULL);

            MovieClip shopReverseEvoItemBtn_mc = AsMovieClip(reverseCoin_mc, "evoItem_btn");
            UIShiftDownButton.Create(shopReverseEvoItemBtn_mc, (sender) =>
            {
                SelectShopButton(Content.SHOP_REVERSE_COIN_EVOITEM);
            });
            MovieClip eventBtn_mc = AsMovieClip(reverseCoin_mc, "event_btn");
            UIShiftDownButton.Create(eventBtn_mc, (sender) =>
            {
                SelectShopButton(Content.SHOP_REVERSE_COIN_EVENT);
            });

            // バトルコイン
            MovieClip battleCoin_mc = AsMovieClip(shopPlate_mc, "battleCoin_mc");
            StitchedFrameView.AddStitchedFrameViewWithGuide("bcoinframe", battleCoin_mc, ColorUtils.HexToColor(0x89360a), StitchedFrameView.WidthType.FULL);
            // The card_btn variable is reused for the battle coin section's card button.
            reverseCoinCard_btn_mc = AsMovieClip(battleCoin_mc, "card_btn");
            UIShiftDownButton.Create(reverseCoinCard_btn_mc, (sender) =>
            {
                SelectShopButton(Content.SHOP_BATTLE_COIN_CARD);
            });
            // The plate goes below the banners, or directly below the base items when there are
            // none.
            shopPlate_mc.y = mScrollItem_mc.height;
            mScrollItem_mc.addChild(shopPlate_mc);

            // The counters live in each section's own coordinates, so the same fixed offsets in
            // CreateCount place both.
            mReverseCoinCount_mc = CreateCount(reverseCoin_mc, NumberStyle.EMERALD100);
            mBattleCoinCount_mc = CreateCount(battleCoin_mc, NumberStyle.BATTLE_COIN100);
        }

        private BitmapFontDisplay CreateCount(DisplayObjectContainer container_mc, NumberStyle style)
        {
            // Right-aligned, then placed at fixed local coordinates with a fixed size.
            BitmapFontDisplay count_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, style, Align.RIGHT);
            container_mc.addChild(count_mc);
            count_mc.x = 935;
            count_mc.y = 45;
            count_mc.Size = 48;
            return count_mc;
        }

        private void SelectShopButton(Content content)
        {
            // Null after Destroy, when taps are ignored.
            if (mSelectShopButtonCallback != null)
            {
                mSelectShopButtonCallback(content);
            }
        }
    }
}
