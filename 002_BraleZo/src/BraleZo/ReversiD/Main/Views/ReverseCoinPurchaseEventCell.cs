/*
 * Shows one purchasable event in a reusable shop table cell: a banner chosen by area, the price
 * with optional sale price and strike line, a duration number, the remaining count, the purchase
 * window and a fixed "IconVsCPU" icon. The constructor builds the children once. The public Update
 * stores Event, reloads the banner from AreaID, and then the private Update redraws everything
 * else from Event. The purchase button is taken out of a separately created
 * ReverseCoinPurchaseCell clip and placed into this cell's asset. The static constructor measures
 * CELL_RECT from a temporary instance.
 */
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views {

	/// <summary>
	/// リバースコイン購入セル.
	/// </summary>
	public class ReverseCoinPurchaseEventCell : AbstractCell {
		/// <summary>セルのサイズ.</summary>
		public static readonly Rect CELL_RECT;
		/// <summary>残り枚数の領域の高さ.</summary>
		public static readonly float TRADABLE_COUNT_HEIGHT;

		/// <summary>
		/// Banner size passed to EventBanner.Update on each update.
		/// </summary>
		private readonly float BANNER_WIDTH = 936.0f;
		private readonly float BANNER_HEIGHT = 178.0f;

		/// <summary>購入ボタン.</summary>
		private UIShiftDownButton mPurchaseButton;

		/// <summary>エリアバナー</summary>
		private EventBanner mEventBanner_mc;

		/// <summary>アイコン（VS / CPU）</summary>
		private MovieClip mVsIcon_mc;

		/// <summary>残り購入枚数表記.</summary>
		private MovieClip mTradableCount_mc;

		/// <summary>販売中アイコン.</summary>
		private MovieClip mSaleIcon_mc;

		/// <summary>打ち消し線.</summary>
		private MovieClip mPriceLineThrough_mc;

		/// <summary>価格テキスト.</summary>
		private NumberDisplay mPrice_txt;

		/// <summary>セール価格.</summary>
		private NumberDisplay mSalePrice_txt;

		/// <summary>レアリティ.</summary>
		private RarityStarView mRarity_mc;

		/// <summary>購入可能期間・開始時の説明.</summary>
		private UnityTTFBitmapTextField mToTime_txt;

		/// <summary>購入可能期間・終了までの残り時間.</summary>
		private UnityTTFBitmapTextField mRestTime_txt;

		/// <summary>再度挑戦が可能な時間.</summary>
		private NumberDisplay mDurationTime_txt;

		/// <summary>購入可能枚数.</summary>
		private NumberDisplay mPurchasableCount_txt;

		/// <summary>コンストラクタ.</summary>
		/// <param name="purchaseCallback">購入ボタンのコールバック.</param>
		public ReverseCoinPurchaseEventCell(
									   Action<ITableCell> purchaseCallback)
			: base(purchaseCallback) {
			// 子.
			AddChildren();

			Layout();
		} // ReverseCoinPurchaseEventCell()
		static ReverseCoinPurchaseEventCell() {
			// 固定領域.
			TRADABLE_COUNT_HEIGHT = 75.0f * LayoutUtils.MIN_SCALE;
			// Built with a null callback and no event, so only the constructed children count
			// toward CELL_RECT.
			var temp = new ReverseCoinPurchaseEventCell(null); // 静的コンストラクタでの循環参照回避のために書いてます
			CELL_RECT = new Rect(0, 0, temp.width, temp.height);
			temp.Destroy();
		}

		/// <summary>破棄する.</summary>
		public override void Destroy() {
			// Returns the two time fields to TTFCache before the base cleanup.
			TTFCache.Cache(mToTime_txt);
			TTFCache.Cache(mRestTime_txt);
			base.Destroy();
		} // Destroy()

		public void Update(
						   ImmutablePurchasableEventModel targetEvent,
						   bool purchasable = true) {
			// Event must be set before the private Update reads it. targetEvent must be non-null,
			// because AreaID is read from it next.
			Event = targetEvent;
			// 事前にダウンロードしているのでローカルから読み込み直す
			mEventBanner_mc.Update(targetEvent.AreaID, BANNER_WIDTH, BANNER_HEIGHT);
			Update(purchasable);

		} // Update()

		/// <summary>選択されたセルの情報.</summary>
		public ImmutablePurchasableEventModel Event {
			get;
			private set;
		} // Event

		/// <summary>サムネイルに対応する URL.</summary>
		public string ThumbnailURL {
			get;
			private set;
		} // ThumbnailURL

		private void AddChildren() {
			// 素材.
			AddAsset(LinkageSWF.CreateMovieClip(
				LinkageSWF.SHOP, "ReverseCoinPurchaseEventCell"));

			// エリアバナー.
			AddEventBanner();

			// 価格テキスト.
			AddPrice();

			// 購入可能期間.
			AddTimeTexts();

			// カード残り枚数.
			AddRemainCount();

			// 購入ボタン.
			InitPurchaseButton();

			// セールアイコン.
			AddSaleIcon();

			// セール後の値段.
			AddSaleLineThrough();
			AddSalePrice();
		} // AddChildren()

		/// <summary>価格テキストを追加する.</summary>
		private void AddPrice() {
			mPrice_txt = NumberDisplay.Create(
				LinkageSWF.MAIN_NUMBERS,
				NumberStyle.EMERALD100,
				Align.RIGHT, 1.1f);
			// Matches the non-sale position and size set by SetPricePosition.
			mPrice_txt.Size = 60;
			mPrice_txt.x = 675.0f;
			mPrice_txt.y = 238.0f;
			mAsset_mc.addChild(mPrice_txt);
		} // AddPrice()

		private void AddEventBanner() {
			mEventBanner_mc = new EventBanner();
			mEventBanner_mc.x = 15.0f;
			mEventBanner_mc.y = 20.0f;
			mAsset_mc.addChild(mEventBanner_mc);
		}

		/// <summary>チュートリアル等でのみ表示するような「VS」「CPU」アイコンのアイコンを表示する</summary>
		private void UpdateVsIcon() {
			// The previous icon is detached first, so repeated updates never stack several icons.
			if (mVsIcon_mc != null) {
				mAsset_mc.removeChild(mVsIcon_mc);
			}
			string linkageName = "IconVsCPU";
			mVsIcon_mc = LinkageSWF.CreateMovieClip(
				LinkageSWF.SHOP,
				linkageName
			);
			mAsset_mc.addChild(mVsIcon_mc);

			// Placed 20 in from the asset's right edge and 20 above its top.
			mVsIcon_mc.x = mAsset_mc.width - mVsIcon_mc.width - 20;
			mVsIcon_mc.y = -20;
		}

		/// <summary>購入可能期間のテキストを追加する.</summary>
		private void AddTimeTexts() {
			mToTime_txt = CreateMessageText(ReversidText.COLOR_BROWN_ULTRA_LIGHT);
			mAsset_mc.addChild(mToTime_txt);
			mRestTime_txt = CreateRestTimeText();
			mAsset_mc.addChild(mRestTime_txt);
			// Both lines share y = 337.
			mRestTime_txt.y = mToTime_txt.y = 337;

			// Shows Event.Duration as a pink number at (206,240).
			mDurationTime_txt = NumberDisplay.Create(
				LinkageSWF.MAIN_NUMBERS,
				NumberStyle.PINK100,
				Align.RIGHT, 1.1f);
			mDurationTime_txt.Size = 60;
			mDurationTime_txt.x = 206.0f;
			mDurationTime_txt.y = 240.0f;
			mAsset_mc.addChild(mDurationTime_txt);

		} // AddTimeTexts()

		/// <summary>カード残り枚数を追加する.</summary>
		private void AddRemainCount() {
			mTradableCount_mc = LinkageSWF.CreateMovieClip(LinkageSWF.SHOP, "TradableCountLabel");
			// Centers the label on (785,438). A label 200 wide gets x = 685.
			mTradableCount_mc.x = 785f - mTradableCount_mc.width / 2;
			mTradableCount_mc.y = 438 - mTradableCount_mc.height / 2;

			mPurchasableCount_txt = NumberDisplay.Create(
				LinkageSWF.MAIN_NUMBERS,
				NumberStyle.YELLOW100,
				Align.RIGHT, 1.1f);
			mPurchasableCount_txt.Size = 46;
			// Relative to the label, because the number is its child: 27 left of and 24 above the
			// label's center.
			mPurchasableCount_txt.x = -27f + mTradableCount_mc.width / 2;
			mPurchasableCount_txt.y = -24f + mTradableCount_mc.height / 2;
			mTradableCount_mc.addChild(mPurchasableCount_txt);

			mAsset_mc.addChild(mTradableCount_mc);
		}


		/// <summary>セールアイコンを追加する.</summary>
		private void AddSaleIcon() {
			mSaleIcon_mc = LinkageSWF.CreateMovieClip(
				LinkageSWF.COMMON_ICON, "Icon_Sale"
			);
			mSaleIcon_mc.x = 815;
			mSaleIcon_mc.y = 195;
			mAsset_mc.addChild(mSaleIcon_mc);
			mSaleIcon_mc.visible = false;
			mSaleIcon_mc.mouseEnabled = false;
		} // AddSaleIcon()

		/// <summary>セール前の打ち消し線画像を追加する.</summary>
		private void AddSaleLineThrough() {
			mPriceLineThrough_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_LineThrough");
			mPriceLineThrough_mc.x = 346;
			mPriceLineThrough_mc.y = 266;
			mPriceLineThrough_mc.height = 7.0f;
			mAsset_mc.addChild(mPriceLineThrough_mc);
			mPriceLineThrough_mc.visible = false;
			mPriceLineThrough_mc.mouseEnabled = false;
		} // AddSaleLineThrough()

		/// <summary>
		/// セール価格を表示するテキストを追加する.
		/// </summary>
		private void AddSalePrice() {
			mSalePrice_txt = NumberDisplay.Create(
				LinkageSWF.MAIN_NUMBERS,
				NumberStyle.PINK100,
				Align.RIGHT, 1.1f);
			mSalePrice_txt.Size = 60;
			mSalePrice_txt.x = 675.0f;
			mSalePrice_txt.y = 238.0f;
			mAsset_mc.addChild(mSalePrice_txt);
			mSalePrice_txt.visible = false;
		} // AddSalePrice()

		/// <summary>購入ボタンを作成する.</summary>
		private void InitPurchaseButton() {
			// A whole cell clip is created only so its purchase_btn can be moved into this cell at
			// (711,207).
			var src = LinkageSWF.CreateMovieClip(LinkageSWF.SHOP, "ReverseCoinPurchaseCell");
			var purchaseButton = AsMovieClip(src, "purchase_btn");
			purchaseButton.x = 711;
			purchaseButton.y = 207;
			mAsset_mc.addChild(purchaseButton);
			mPurchaseButton = new UIShiftDownButton(
				purchaseButton,
				delegate(UIButton sender) {
					// touchUp
					SelectPositive();
				},
				null);
		} // InitPurchaseButton()

		/// <summary>
		/// During a sale, the regular price moves left-aligned to (355,245) at size 50. Otherwise
		/// it goes back to right-aligned at (675,238), size 60.
		/// </summary>
		private void SetPricePosition(NumberDisplay price, bool isSale) {
			if (isSale) {
				price.Align = Align.LEFT;
				price.Arrange();
				price.x = 355;
				price.y = 245;
				price.Size = 50;
			}
			else {
				price.Align = Align.RIGHT;
				price.Arrange();
				price.x = 675.0f;
				price.y = 238.0f;
				price.Size = 60;
			}
		}

		private void Update(bool purchasable) {
			// 残り購入枚数.
			if (Event.RemainCount != -1) {
				mTradableCount_mc.visible = true;
				mPurchasableCount_txt.visible = true;
				mPurchasableCount_txt.Num = Event.RemainCount;
			}
			else {
				mPurchasableCount_txt.visible = false;
				mTradableCount_mc.visible = false;
			}

			mDurationTime_txt.Num = Event.Duration;
			mPurchaseButton.Enabled = purchasable;
			mPrice_txt.Num = Event.Price;
			SetPricePosition(mPrice_txt, Event.IsSaleState);
			if (Event.IsSaleState) {
				mSalePrice_txt.Num = Event.CurrentPrice;
				// カスタム打ち消し線の長さをPriceに応じて伸ばす.
				mPriceLineThrough_mc.width = mPrice_txt.width;
				// With the line at x = 346 and the sale-layout price at x = 355, the gap is 9, so
				// the line is the price width plus 18.
				mPriceLineThrough_mc.width += Mathf.Abs(mPriceLineThrough_mc.x - mPrice_txt.x) * 2;
			}
			// Sale parts follow IsSaleState on every update, so a reused cell clears any earlier
			// sale display.
			mSaleIcon_mc.visible = Event.IsSaleState;
			mSalePrice_txt.visible = Event.IsSaleState;
			mPriceLineThrough_mc.visible = Event.IsSaleState;

			// 購入可能期間.
			mToTime_txt.text = DateTimeUtils.CreateDurationText(Event.CurrentToTime, "交換可能期間");
			// Remaining time is computed from APIClock only when Update runs.
			mRestTime_txt.text =
				DateTimeUtils.RestTime(APIClock.Instance.Now, Event.CurrentToTime, false);

			// The icon is rebuilt last, on every update.
			UpdateVsIcon();
		} // Update()

	} // class ReverseCoinPurchaseEventCell
} // namespace BraleZo.ReversiD.Main.Views
