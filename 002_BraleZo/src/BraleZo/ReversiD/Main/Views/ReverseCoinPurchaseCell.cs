/*
 * Shows one reverse-coin shop item in a reusable table cell, where the item is either an evolution
 * material or a card. The constructor builds every child display object once from the SHOP asset
 * and then calls Layout. The public Update stores the item in Item, and the private Update redraws
 * every child from it, so the same cell can show a different item later. The thumbnail object is
 * kept while the item kind stays the same, but the type icon is rebuilt on every update. The
 * static constructor measures the cell sizes from a temporary instance, and Destroy returns the
 * text fields to TTFCache.
 */
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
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
	public class ReverseCoinPurchaseCell : AbstractCell {
		/// <summary>セルのサイズ.</summary>
		public static readonly Rect CELL_RECT;
		/// <summary>
		/// Size measured after the remaining-count label has been hidden, which is how the label
		/// looks when an item has no remaining count.
		/// </summary>
		public static readonly Rect EVO_CELL_RECT;
		/// <summary>残り枚数の領域の高さ.</summary>
		public static readonly float TRADABLE_COUNT_HEIGHT;

		/// <summary>カードサムネイルのタップイベント.</summary>
		private Action<ITableCell> mCardThumbnailCallback;

		/// <summary>購入ボタン.</summary>
		private UIShiftDownButton mPurchaseButton;

		/// <summary>base_mc.</summary>
		private MovieClip mBase_mc;

		/// <summary>名前テキストフィールド.</summary>
		private CellNameText mName_txt;

		/// <summary>価格テキスト.</summary>
		private NumberDisplay mPrice_txt;

		/// <summary>サムネイル.</summary>
		private Thumbnail mThumb_mc;

		/// <summary>レアリティ.</summary>
		private RarityStarView mRarity_mc;

		/// <summary>属性アイコン.</summary>
		private MovieClip mType_mc;

		/// <summary>購入可能期間・開始時の説明.</summary>
		private UnityTTFBitmapTextField mToTime_txt;

		/// <summary>購入可能期間・終了までの残り時間.</summary>
		private UnityTTFBitmapTextField mRestTime_txt;

		/// <summary>残り枚数表記.</summary>
		private MovieClip mTradableCount_mc;

		/// <summary>販売中アイコン.</summary>
		private MovieClip mSaleIcon_mc;

		/// <summary>打ち消し線.</summary>
		private MovieClip mPriceLineThrough_mc;

		/// <summary>セール価格.</summary>
		private NumberDisplay mSalePrice_txt;

		/// <summary>購入可能枚数.</summary>
		private NumberDisplay mPurchasableCount_txt;

		/// <summary>サムネイルタイプ.</summary>
		public enum ThumbnailType {
			/// <summary>カード.</summary>
			CARD, /// <summary>進化素材(静的テクスチャ).</summary>
			  EVO_MATERIAL, /// <summary>進化素材(アニメーション).</summary>
			  EVO_EVENT_MATERIAL
		} // enum ThumbnailType

		/// <summary>コンストラクタ.</summary>
		/// <param name="purchaseCallback">購入ボタンのコールバック.</param>
		/// <param name="cardThumnailCallback">カードサムネイルのタップイベント.</param>
		public ReverseCoinPurchaseCell(
									   Action<ITableCell> purchaseCallback,
									   Action<ITableCell> cardThumnailCallback = null)
			: base(purchaseCallback) {

			// May be null; the card thumbnail's tap handler checks for null before calling it.
			mCardThumbnailCallback = cardThumnailCallback;
			// 子.
			AddChildren();

			// Called only after AddChildren has attached every child.
			Layout();
		} // ReverseCoinPurchaseCell()
		static ReverseCoinPurchaseCell() {
			// 固定領域.
			TRADABLE_COUNT_HEIGHT = 80.0f * LayoutUtils.MIN_SCALE;
			// No item is set here, so only the children created in AddChildren count. CELL_RECT is
			// read while the remaining-count label is still visible, and EVO_CELL_RECT is read
			// after hiding it, so these steps must stay in this order.
			var temp = new ReverseCoinPurchaseCell(null); // 静的コンストラクタでの循環参照回避のために書いてます
			CELL_RECT = new Rect(0, 0, temp.width, temp.height);
			temp.mTradableCount_mc.visible = false;
			EVO_CELL_RECT = new Rect(0, 0, temp.width, temp.height);
			// No thumbnail exists yet, so RemoveThumbnail inside Destroy does nothing for this
			// instance.
			temp.Destroy();
		}

		/// <summary>破棄する.</summary>
		public override void Destroy() {
			// The two time fields go back to TTFCache for reuse rather than being destroyed, and
			// the thumbnail is removed before the base cleanup runs.
			mName_txt.Destroy();
			TTFCache.Cache(mToTime_txt);
			TTFCache.Cache(mRestTime_txt);
			RemoveThumbnail();
			base.Destroy();
		} // Destroy()

		/// <summary>表示更新.</summary>
		/// <param name="newItem">セル情報.</param>
		/// <param name="purchasable">購入可能か.</param>
		public void Update(
						   IReverseCoinShopItemModel newItem,
						   bool purchasable = true) {
			// Item must be set first because the private Update reads Item, EvoItem and Card.
			// newItem must be non-null and must be either an evolution item or a card model;
			// otherwise Card.Card is dereferenced while null.
			Item = newItem;
			Update(purchasable);
		} // Update()

		/// <summary>選択されたセルの情報.</summary>
		public IReverseCoinShopItemModel Item {
			get;
			private set;
		} // Item

		/// <summary>進化素材.</summary>
		public ImmutableEvolutioItemModel EvoItem {
			// Evaluated on every access, so it always follows the current Item.
			get {
				// キャストできなければnullを返してくるはず
				return Item as ImmutableEvolutioItemModel;
			} // get
		} // EvoItem

		/// <summary>カード.</summary>
		public ImmutableReverseCoinCardModel Card {
			get {
				// キャストできなければnullを返してくるはず
				return Item as ImmutableReverseCoinCardModel;
			} // get
		} // Card

		/// <summary>サムネイルに対応する URL.</summary>
		public string ThumbnailURL {
			get;
			private set;
		} // ThumbnailURL

		private void AddChildren() {
			// 素材.
			AddAsset(LinkageSWF.CreateMovieClip(
				LinkageSWF.SHOP, "ReverseCoinPurchaseCell"));

			// ベース.
			mBase_mc = AsMovieClip(mAsset_mc, "base_mc");
			// Holds the base frame until Update chooses one with gotoAndStop.
			mBase_mc.stop();

			// 名前.
			AddName();

			// 価格テキスト.
			AddPrice();

			// 進化素材レア度
			AddEvoItemRarity();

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

		/// <summary>名前テキストフィールドを追加する.</summary>
		private void AddName() {

			// Uses the cell width as it stands after the asset has been added.
			mName_txt = new CellNameText(width);
			mName_txt.x = 305f;
			mName_txt.y = 34f;
			mAsset_mc.addChild(mName_txt);
		} // AddName()

		/// <summary>価格テキストを追加する.</summary>
		private void AddPrice() {
			mPrice_txt = NumberDisplay.Create(
				LinkageSWF.MAIN_NUMBERS,
				NumberStyle.EMERALD100,
				Align.RIGHT, 1.1f);
			// Starts in the non-sale layout (right aligned at 675,118, size 60). This is the same
			// spot where the sale price appears later.
			SetPricePosition(mPrice_txt, false);
			mAsset_mc.addChild(mPrice_txt);
		} // AddPrice()

		/// <summary>サムネイルを更新する.</summary>
		private void UpdateThumbnail() {
			// Any item that is not an evolution item is treated as a card, so Card must be
			// non-null on that path.
			if (EvoItem != null) {
				AddEvoItemThumbnail();
			}
			else {
				AddCardThumbnail();
			}
			// Position is applied after either branch because a new thumbnail may have just been
			// created.
			mThumb_mc.x = 45f;
			mThumb_mc.y = 10f;
		} // UpdateThumbnail()

		/// <summary>進化素材のサムネイルを追加する.</summary>
		private void AddEvoItemThumbnail() {
			EvolutionItemThumbnail thumbnail = mThumb_mc as EvolutionItemThumbnail;
			// The cast fails when there is no thumbnail or when it is a card thumbnail. For
			// example, a reused cell that last showed a card drops its CardThumbnail here and
			// creates an evolution one.
			if (thumbnail == null) {
				RemoveThumbnail();
				// 無し、もしくは違うタイプのサムネイル
				thumbnail = new EvolutionItemThumbnail(false);
				mThumb_mc = thumbnail;
				mAsset_mc.addChild(mThumb_mc);
			}
			thumbnail.Update(EvoItem, false);
		} // AddEvoItemThumbnail()

		/// <summary>カードのサムネイルを追加する.</summary>
		private void AddCardThumbnail() {
			CardThumbnail thumbnail = mThumb_mc as CardThumbnail;
			// Same reuse rule as for evolution items: an existing CardThumbnail is kept, and any
			// other thumbnail is replaced.
			if (thumbnail == null) {
				RemoveThumbnail();
				// 無し、もしくは違うタイプのサムネイル
				thumbnail = CardThumbnail.Create((sender) => {
					// サムネイルのタップイベント.
					if (mCardThumbnailCallback != null) {
						// Passes the cell itself, so the handler can read Item or Card from it.
						mCardThumbnailCallback(this);
					}
				}, false, false);
				mThumb_mc = thumbnail;
				mAsset_mc.addChild(mThumb_mc);
			}
			// カードの詳細表示は行なわない.
			thumbnail.Update(Card.Card, CardSort.GETTIME);
		} // AddCardThumbnail()

		/// <summary>
		/// サムネイルを削除する.
		/// </summary>
		private void RemoveThumbnail() {
			if (mThumb_mc != null) {
				// The thumbnail is destroyed before it is detached. Setting the field to null
				// makes a second call do nothing.
				mThumb_mc.Destroy();
				mAsset_mc.removeChild(mThumb_mc);
				mThumb_mc = null;
			}
		}

		/// <summary>購入可能期間のテキストを追加する.</summary>
		private void AddTimeTexts() {
			mToTime_txt = CreateMessageText(ReversidText.COLOR_BROWN_ULTRA_LIGHT);
			mAsset_mc.addChild(mToTime_txt);
			mRestTime_txt = CreateRestTimeText();
			mAsset_mc.addChild(mRestTime_txt);
			// Both lines share y = 217; their other settings come from the base helpers.
			mRestTime_txt.y = mToTime_txt.y = 217;
		} // AddTimeTexts()

		/// <summary>進化素材のレアリティを追加する.</summary>
		private void AddEvoItemRarity() {
			mRarity_mc = new RarityStarView(RarityStarStyle.PLAIN);
			mAsset_mc.addChild(mRarity_mc);
			mRarity_mc.y = 38f;
		} // AddEvoItemRarity()

		/// <summary>属性アイコンを更新する.</summary>
		private void UpdateTypeIcon() {
			// The old icon is detached on every update and a new 45-unit icon is built from the
			// factory.
			if (mType_mc != null) {
				mAsset_mc.removeChild(mType_mc);
				mType_mc = null;
			}
			if (EvoItem != null) {
				mType_mc = IconFactory.EvoItem(EvoItem.Type, 45f);
			}
			else {
				mType_mc = IconFactory.Tribe(Card.Card.Tribe, 45f);
			}
			mAsset_mc.addChild(mType_mc);
			mType_mc.x = 244f;
			mType_mc.y = 28f;
		} // UpdateTypeIcon()

		/// <summary>カード残り枚数を追加する.</summary>
		private void AddRemainCount() {
			mTradableCount_mc = LinkageSWF.CreateMovieClip(LinkageSWF.SHOP, "TradableCountLabel");
			// Right-aligned to the asset. With asset height H and label height h, the top is at H
			// - h + 67, so the label reaches 67 below the asset's bottom edge.
			mTradableCount_mc.x = mAsset_mc.width - mTradableCount_mc.width;
			mTradableCount_mc.y = mAsset_mc.height - mTradableCount_mc.height + 67f;

			mPurchasableCount_txt = NumberDisplay.Create(
				LinkageSWF.MAIN_NUMBERS,
				NumberStyle.YELLOW100,
				Align.RIGHT, 1.1f);
			mPurchasableCount_txt.Size = 46;
			// These coordinates are relative to the label, because the number is a child of the
			// label.
			mPurchasableCount_txt.x = 159f;
			mPurchasableCount_txt.y = 35f;
			mTradableCount_mc.addChild(mPurchasableCount_txt);

			mAsset_mc.addChild(mTradableCount_mc);
		}

		/// <summary>購入ボタンを作成する.</summary>
		private void InitPurchaseButton() {
			var purchaseButton = AsMovieClip(mAsset_mc, "purchase_btn");
			// A touch-up on purchase_btn calls the base cell's SelectPositive; there is no handler
			// for the second event.
			mPurchaseButton = new UIShiftDownButton(
				purchaseButton,
				delegate(UIButton sender) {
					// touchUp
					SelectPositive();
				},
				null);
		} // InitPurchaseButton()

		/// <summary>セールアイコンを追加する.</summary>
		private void AddSaleIcon() {
			mSaleIcon_mc = LinkageSWF.CreateMovieClip(
				LinkageSWF.COMMON_ICON, "Icon_Sale"
			);
			mSaleIcon_mc.x = 816;
			mSaleIcon_mc.y = 70;
			mAsset_mc.addChild(mSaleIcon_mc);
			// Stays hidden until Update sees a sale. Mouse input is off so the icon does not take
			// taps.
			mSaleIcon_mc.visible = false;
			mSaleIcon_mc.mouseEnabled = false;
		} // AddSaleIcon()

		/// <summary>セール前の打ち消し線画像を追加する.</summary>
		private void AddSaleLineThrough() {
			mPriceLineThrough_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_LineThrough");
			mPriceLineThrough_mc.x = 310;
			mPriceLineThrough_mc.y = 145;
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
			mSalePrice_txt.y = 118.0f;
			mAsset_mc.addChild(mSalePrice_txt);
			mSalePrice_txt.visible = false;
		} // AddSalePrice()

		/// <summary>
		/// During a sale, the regular price moves left-aligned to (320,124) at size 50, under the
		/// strike line. Otherwise it goes back to right-aligned at (675,118), size 60. Arrange runs
		/// right after the alignment changes.
		/// </summary>
		private void SetPricePosition(NumberDisplay price, bool isSale) {
			if (isSale) {
				price.Align = Align.LEFT;
				price.Arrange();
				price.x = 320;
				price.y = 124;
				price.Size = 50;
			}
			else {
				price.Align = Align.RIGHT;
				price.Arrange();
				price.x = 675.0f;
				price.y = 118.0f;
				price.Size = 60;
			}
		}

		private void Update(bool purchasable) {
			// レアリティ.
			if (EvoItem != null) {
				mRarity_mc.visible = true;
				mRarity_mc.Update(EvoItem.Rarity);
				// Right-aligns the stars inside the base with a 50 margin. For example, a base 900
				// wide and stars 200 wide give x = 650.
				mRarity_mc.x = mBase_mc.width - mRarity_mc.width - 50;
				mBase_mc.gotoAndStop(1);
			}
			else {
				mRarity_mc.visible = false;
				// Cards pick the base frame from the tribe value plus one, because frames count
				// from 1. A tribe value of 2 shows frame 3.
				mBase_mc.gotoAndStop((int)Card.Card.Tribe + 1);
			}

			// 残り購入枚数.
			if (Card != null && Card.RemainCount != -1) {
				mTradableCount_mc.visible = true;
				mPurchasableCount_txt.visible = true;
				mPurchasableCount_txt.Num = Card.RemainCount;
			}
			else {
				mPurchasableCount_txt.visible = false;
				mTradableCount_mc.visible = false;
			}

			mPrice_txt.Num = Item.Price;
			// The layout is reapplied on every update, so a reused cell that showed a sale goes
			// back to the normal position.
			SetPricePosition(mPrice_txt, Item.IsSaleState);
			if (Item.IsSaleState) {
				mSalePrice_txt.Num = Item.CurrentPrice;
				// カスタム打ち消し線の長さをPriceに応じて伸ばす.
				mPriceLineThrough_mc.width = mPrice_txt.width;
				// Width is the price width plus twice the gap between the two x values. With the
				// line at 310 and the sale-layout price at 320, the gap is 10, so the line gets
				// price width + 20.
				mPriceLineThrough_mc.width += Mathf.Abs(mPriceLineThrough_mc.x - mPrice_txt.x) * 2;
			}
			// All three sale parts follow IsSaleState on every update, so a reused cell clears any
			// earlier sale display.
			mSaleIcon_mc.visible = Item.IsSaleState;
			mSalePrice_txt.visible = Item.IsSaleState;
			mPriceLineThrough_mc.visible = Item.IsSaleState;

			// 名前.
			mName_txt.Text = Item.Name;

			// 属性アイコン.
			UpdateTypeIcon();

			// サムネイル.
			UpdateThumbnail();

			// 購入可能期間.
			mToTime_txt.text = DateTimeUtils.CreateDurationText(Item.CurrentToTime, "購入可能期間");
			// Remaining time runs from APIClock's current time to CurrentToTime. It is computed
			// only when Update runs.
			mRestTime_txt.text =
				DateTimeUtils.RestTime(APIClock.Instance.Now, Item.CurrentToTime, false);

			// 購入ボタン有効化状態を変更する.
			mPurchaseButton.Enabled = purchasable;
		} // Update()
	} // class ReverseCoinPurchaseCell
} // namespace BraleZo.ReversiD.Main.Views
