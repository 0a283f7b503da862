/*
 * Displays one shop entry, either an evolution item or a card, as a table cell priced in the coin
 * type chosen at construction. The constructor builds the fixed children from the PurchaseItemCell
 * asset and lays them out. Update(IShopItem, bool) then stores the item and refreshes everything
 * from it, so one cell can be reused for other items. Children whose kind depends on the item
 * (type icon, thumbnail, class-limit balloon) are swapped or recreated on each refresh; the rest
 * are only shown, hidden or moved. The nested ShopItemCellClassLimit draws the class restriction
 * balloon.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using System;
using UnityEngine;
using pumpkin.events;
using pumpkin.display;
using pumpkin.text;

namespace BraleZo.ReversiD.Main.Views
{
	public class ShopItemCell : AbstractCell {
		public static readonly Rect CELL_RECT;
		public static readonly Rect EVO_CELL_RECT;
		/// <summary>
		/// 67 is the same offset AddRemainCount adds below the asset bottom when placing the count
		/// label, here scaled by LayoutUtils.MIN_SCALE.
		/// </summary>
		public static readonly float TRADABLE_COUNT_HEIGHT = 67 * LayoutUtils.MIN_SCALE;

		private Action<ITableCell> mCardThumbnailCallback;
		private UIShiftDownButton mPurchaseButton;
		private ShopType mShopType;

		private MovieClip mBase_mc;
		private CellNameText mName_txt;
		private BitmapFontDisplay mPrice_txt;
		private Thumbnail mThumb_mc;
		private RarityStarView mRarity_mc;

		private MovieClip mType_mc;
		private pumpkin.swf.UnityTTFBitmapTextField mToTime_txt;
		private pumpkin.swf.UnityTTFBitmapTextField mRestTime_txt;
		private MovieClip mTradableCount_mc;

		private MovieClip mSaleIcon_mc;
		private MovieClip mPriceLineThrough_mc;
		private BitmapFontDisplay mSalePrice_txt;

		private BitmapFontDisplay mPurchasableCount_txt;
		private MovieClip mItemIcon_mc;

		private ShopItemCellClassLimit mClassLimit_mc;

		/// <summary>
		/// Sizes rows from a throwaway asset instance, made 5 units shorter than the asset; a
		/// 300-high asset gives a height of 295. EVO_CELL_RECT receives a copy of the same Rect
		/// struct, so evolution rows match card rows.
		/// </summary>
		static ShopItemCell() {
			var pcc = CreateAsset();
			CELL_RECT = new Rect(0, 0, pcc.width, pcc.height);
			CELL_RECT.height -= 5;
			EVO_CELL_RECT = CELL_RECT;
		}

		/// <summary>
		/// mShopType is assigned before AddChildren because AddPrice and AddCoinIcon read it to
		/// pick the number style and coin icon.
		/// </summary>
		public ShopItemCell(ShopType shopType, Action<ITableCell> purchaseCallback, Action<ITableCell> cardThumnailCallback = null) : base(purchaseCallback) {
			this.mShopType = shopType;			

			this.mCardThumbnailCallback = cardThumnailCallback;

			AddChildren();
			Layout();
		}

		public static MovieClip CreateAsset() {
			return LinkageSWF.CreateMovieClip(LinkageSWF.SHOP, "PurchaseItemCell");
		}

		/// <summary>
		/// The time text fields go back to TTFCache for reuse rather than being destroyed, and the
		/// thumbnail is torn down before the base cleanup.
		/// </summary>
		public override void Destroy() {
			mName_txt.Destroy();
			TTFCache.Cache(mToTime_txt);
			TTFCache.Cache(mRestTime_txt);

			RemoveThumbnail();

			base.Destroy();
		}

		public void Update(IShopItem newItem, bool purchasable = true) {
			this.Item = newItem;
			Update(purchasable);
		}

		public IShopItem Item { get; private set; }
		/// <summary>
		/// Each of these is null when the item is not of that type; Update reads Card whenever
		/// EvoItem is null, so an item must be one of the two.
		/// </summary>
		public ImmutableEvolutionItemModel EvoItem { get { return Item as ImmutableEvolutionItemModel; }}
		public IShopCard Card { get { return Item as IShopCard; } }
		public string ThumbnailURL { get; private set;}
		
		private void AddChildren() {
			AddAsset(CreateAsset());

			mBase_mc = mAsset_mc.AsMovieClip("base_mc");
			mBase_mc.stop();

			AddName();
			AddPrice();
			AddEvoItemRarity();
			AddTimeTexts();
			AddRemainCount();
			InitPurchaseButton();
			AddSaleIcon();
			AddSaleLineThrough();
			AddSalePrice();
			AddCoinIcon();
		}

		private void AddName() {
			mName_txt = new CellNameText(width, 36);
			mName_txt.x = 257 + 38;
			mName_txt.y = 34;
			mAsset_mc.addChild(mName_txt);
		}

		private void AddPrice() {
			// Battle-coin shops show the price in the bronze style; every other shop type uses
			// gold.
			NumberStyle ns = (mShopType == ShopType.BATTLE_COIN) ? NumberStyle.BRONZE100 : NumberStyle.GOLD100;
			mPrice_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, ns, Align.RIGHT, 1);

			SetPricePosition (mPrice_txt, false);
			mAsset_mc.addChild (mPrice_txt);
		}

		private void UpdateThumbnail() {
			if(EvoItem != null) {
				AddEvoItemThumbnail();
			} else {
				AddCardThumbnail();
			}

			mThumb_mc.x = 45;
			mThumb_mc.y = 10;
		}

		private void AddEvoItemThumbnail() {
			// An existing thumbnail of the right type is reused; one of the other type is
			// destroyed and replaced, so switching between card and evolution items never leaves
			// two thumbnails.
			var thumbnailView = mThumb_mc as EvolutionItemThumbnail;
			if(thumbnailView == null) {
				RemoveThumbnail();

				thumbnailView = new EvolutionItemThumbnail(false);
				mThumb_mc = thumbnailView;
				mAsset_mc.addChild(mThumb_mc);
			}

			thumbnailView.Update(EvoItem, false);
		}

		private void AddCardThumbnail() {
			var thumbnailView = mThumb_mc as CardThumbnail;
			if(thumbnailView == null) {
				RemoveThumbnail();

				// The tap handler passes this cell rather than the thumbnail to the callback; with
				// no callback given, tapping the thumbnail does nothing.
				thumbnailView = CardThumbnail.Create((_) => {
					if(mCardThumbnailCallback != null) {
						mCardThumbnailCallback(this);
					}
				}, false);

				mThumb_mc = thumbnailView;
				mAsset_mc.addChild(mThumb_mc);
			}

			thumbnailView.Update(Card.Card, CardSort.GETTIME);
		}

		private void RemoveThumbnail() {
			if (mThumb_mc != null)
			{
				mThumb_mc.Destroy();
				mAsset_mc.removeChild(mThumb_mc);
				mThumb_mc = null;
			}		
		}			

		private void AddTimeTexts() {
			mToTime_txt = CreateMessageText(ReversidText.COLOR_BROWN_ULTRA_LIGHT);
			mAsset_mc.addChild(mToTime_txt);
			mRestTime_txt = CreateRestTimeText();
			mAsset_mc.addChild(mRestTime_txt);


			// Both time texts share one y position, so the period text and the remaining time sit
			// on the same row.
			var height = 213;
			mRestTime_txt.y =  mToTime_txt.y = height;
		}			

		private void AddEvoItemRarity() {
			mRarity_mc = new RarityStarView(RarityStarStyle.PLAIN);
			mAsset_mc.addChild(mRarity_mc);
			mRarity_mc.y = 38;
		}

		/// <summary>
		/// The previous icon is removed on every refresh and a new one is created for the current
		/// item's evolution type or card tribe.
		/// </summary>
		private void UpdateTypeIcon() {
			if(this.mType_mc != null) {
				mAsset_mc.removeChild(mType_mc);
				mType_mc = null;
			}

			if(EvoItem != null) {
				mType_mc = IconFactory.EvoItem(EvoItem.Type, 45);
			} else {
				mType_mc = IconFactory.Tribe(Card.Card.Tribe, 45);
			}			

			mAsset_mc.addChild(mType_mc);			
			mType_mc.x = 244;
			mType_mc.y = 28; 
		}

		private void AddRemainCount() {
			mTradableCount_mc = LinkageSWF.CreateMovieClip(LinkageSWF.SHOP, "TradableCountLabel");
			// Right-aligned to the asset and placed 67 units below its bottom edge, outside the
			// cell rect.
			mTradableCount_mc.x = mAsset_mc.width - mTradableCount_mc.width;
			mTradableCount_mc.y = mAsset_mc.height - mTradableCount_mc.height + 67;

			mPurchasableCount_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.YELLOW100, Align.RIGHT, 1);
			mPurchasableCount_txt.Size = 46;
			mPurchasableCount_txt.x = 159;
			mPurchasableCount_txt.y = 35;
			mTradableCount_mc.addChild(mPurchasableCount_txt);

			mAsset_mc.addChild(mTradableCount_mc);
		}

		private void InitPurchaseButton() {
			var purchaseButtonContents = mAsset_mc.AsMovieClip("purchase_btn");

			// Tapping the purchase button calls SelectPositive, which reaches the purchase
			// callback handed to the base class.
			mPurchaseButton = new UIShiftDownButton(purchaseButtonContents, (_) => {
				SelectPositive();
			});
		}

		private void AddSaleIcon() {
			mSaleIcon_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_Sale");
			mSaleIcon_mc.x = 816;
			mSaleIcon_mc.y = 70;
			mAsset_mc.addChild(mSaleIcon_mc);
			mSaleIcon_mc.visible = false;
			mSaleIcon_mc.mouseEnabled = false;
		}

		private void AddSaleLineThrough() {
			mPriceLineThrough_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_LineThrough");
			mPriceLineThrough_mc.x = 310;
			mPriceLineThrough_mc.y = 145;
			mPriceLineThrough_mc.height = 7;
			mAsset_mc.addChild(mPriceLineThrough_mc);
			mPriceLineThrough_mc.visible = false;
			mPriceLineThrough_mc.mouseEnabled = false;
		}

		private void AddSalePrice() {
			mSalePrice_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.PINK100, Align.RIGHT, 1);
			mSalePrice_txt.Size = 60;
			mSalePrice_txt.x = 675;
			mSalePrice_txt.y = 118;
			mAsset_mc.addChild(mSalePrice_txt);
			mSalePrice_txt.visible = false;
		}

		/// <summary>
		/// Align is set before Arrange so the glyphs are laid out for the new alignment. On sale
		/// the regular price shrinks to 50 and moves left to 320,124; otherwise it sits at 675,118
		/// at size 60, the same spot and size used by mSalePrice_txt, so the sale price takes the
		/// regular price's place.
		/// </summary>
		private void SetPricePosition(BitmapFontDisplay price, bool isSale) {
			if (isSale) {
				price.Align = Align.LEFT;
				price.Arrange();
				price.x = 320;
				price.y = 124;
				price.Size = 50;
			} else {
				price.Align = Align.RIGHT;
				price.Arrange();
				price.x = 675;
				price.y = 118;
				price.Size = 60;
			}
		}

		private void AddCoinIcon() {
			switch (this.mShopType) {
				case ShopType.REVERSE_COIN:
					mItemIcon_mc = IconFactory.ReverseCoin_S(55);
					break;

				case ShopType.BATTLE_COIN:
					mItemIcon_mc = IconFactory.BattleCoin_Circle();
					break;

				default:
					// Any other shop type only logs an error and leaves no coin icon, which the
					// null check below then skips.
					Debug.LogError("Invalid type. " + this.mShopType);
					break;
			}

			if (mItemIcon_mc != null)
			{
				mAsset_mc.addChild (mItemIcon_mc);
				mItemIcon_mc.x = 253;
				mItemIcon_mc.y = 116;
			}
		}

		/// <summary>
		/// The class-limit balloon is created on demand and removed and destroyed once the item has
		/// no class restriction.
		/// </summary>
		private void UpdateNeedClassId() {
			if(Item.ExistClassRestricted) {
				AddClassLimit();
			} else {
				RemoveClassLimit();
			}
		}

		private void AddClassLimit() {
			if(mClassLimit_mc == null) {
				mClassLimit_mc = new ShopItemCellClassLimit();
				mClassLimit_mc.x = 0;
				// Placed at the same height as the tradable count label.
				mClassLimit_mc.y = mTradableCount_mc.y;
				mAsset_mc.addChild(mClassLimit_mc);
			}

			mClassLimit_mc.Update(Card.NeedClassId);
		}

		private void RemoveClassLimit() {
			if(mClassLimit_mc != null) {
				mAsset_mc.removeChild(mClassLimit_mc);
				mClassLimit_mc.Destroy();
				mClassLimit_mc = null;
			}
		}

		private void Update(bool purchasable) {
			// Evolution items use frame 1 of the base clip; cards use their tribe value plus one
			// because frames start at 1, so tribe 0 shows frame 1 and tribe 2 shows frame 3.
			if (EvoItem != null) {
				mRarity_mc.visible = true;
				mRarity_mc.Update(EvoItem.Rarity);
				mRarity_mc.x = mBase_mc.width - mRarity_mc.width - 50;
				mBase_mc.gotoAndStop(1);
			}
			else {
				mRarity_mc.visible = false;
				mBase_mc.gotoAndStop((int)Card.Card.Tribe + 1);
			}

		
			// A RemainCount of -1 hides both the label and the number; evolution items never show
			// them.
			if (Card != null && Card.RemainCount != -1) {
				mTradableCount_mc.visible = true;
				mPurchasableCount_txt.visible = true;
				mPurchasableCount_txt.Num = Card.RemainCount;
			} else {
				mPurchasableCount_txt.visible = false;
				mTradableCount_mc.visible = false;
			}

            mPrice_txt.Num = Item.Price;
			SetPricePosition(mPrice_txt, Item.IsSaleState);

			if (Item.IsSaleState) {
				mSalePrice_txt.Num = Item.CurrentPrice;
				// The strike line spans the price width plus twice the gap between their x
				// positions; with the sale layout price.x is 320 and the line's x is 310, so a
				// 100-wide price gives 100 + 10 * 2 = 120.
				mPriceLineThrough_mc.width = mPrice_txt.width;
				mPriceLineThrough_mc.width += Mathf.Abs(mPriceLineThrough_mc.x - mPrice_txt.x) * 2;
			}

			// All three sale pieces follow IsSaleState together, so a later non-sale item hides
			// them again.
			mSaleIcon_mc.visible = Item.IsSaleState;
			mSalePrice_txt.visible = Item.IsSaleState;
			mPriceLineThrough_mc.visible = Item.IsSaleState;

			mName_txt.Text = Item.Name;

			// These rebuild item-dependent children and must run after Item is assigned.
			UpdateTypeIcon();
			UpdateThumbnail();
			UpdateNeedClassId();

			mToTime_txt.text = DateTimeUtils.CreateDurationText(Item.CurrentToTime, "購入可能期間");
            // The remaining time is counted from APIClock's current time to the item's end time.
            mRestTime_txt.text = DateTimeUtils.RestTime(APIClock.Instance.Now, Item.CurrentToTime, false);

            mPurchaseButton.Enabled = purchasable;
		}
	}

	/// <summary>
	/// Balloon showing the class an item is restricted to, positioned by ShopItemCell at the
	/// tradable count row.
	/// </summary>
	public class ShopItemCellClassLimit : AppDisplayObjectContainer {
		private MovieClip mFrame_mc;
		private ClassMatchIconView mIcon_mc;

		public ShopItemCellClassLimit() {
			AddChildren();
		}

		public override void Destroy() {
			mIcon_mc.Destroy();

			base.Destroy();
		}

		public void Update(ClassMatchId classId) {
			mIcon_mc.Show(classId);
			// Width is fixed at 90 and scaleY copies scaleX, keeping the icon's aspect ratio
			// whatever its source size.
			mIcon_mc.width = 90;
			mIcon_mc.scaleY = mIcon_mc.scaleX;

		}

		private void AddChildren() {
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.SHOP, "ClassLimitBalloon"));

			// Starts with ClassMatchId.UNKNOWN until Update supplies the real class.
			mIcon_mc = ClassMatchIconView.Create(ClassMatchId.UNKNOWN);
			mIcon_mc.x = 30;
			mIcon_mc.y = 32;
			mAsset_mc.addChild(mIcon_mc);
		}
	}
}
