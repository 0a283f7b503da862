/*
 * Shows one purchasable product, a star piece or a special pack, as a table cell with name, price,
 * description, thumbnail and purchase button. The constructor builds the fixed parts from the
 * StarPieceCell asset; Update(product, enabled) fills them and switches the background and button
 * to the sale frame for sale products. The two sale text fields are created the first time a sale
 * product is shown and reused after that. The static constructor measures throwaway cells in the
 * normal and sale frames to give tables their row sizes.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
	public class StarPieceCell : AbstractCell
	{
		/// <summary>
		/// Equal red, green and blue of 0x50 / 255 (about 0.31) make a dark gray, used as the
		/// button's disabled color and, through Update, as the tint of a disabled cell.
		/// </summary>
		public static Color DISABLE_COLOR = new Color(0x50 / 255f, 0x50 / 255f, 0x50 / 255f);

		public static readonly Rect CELL_RECT;
		public static readonly Rect CELL_SALE_RECT;

		/// <summary>
		/// The sale frame of both the base clip and the button; frame 1 is the normal look.
		/// </summary>
		private const int SALE_FRAME = 2;

		private UIShiftDownButton mButton;

		private pumpkin.swf.UnityTTFBitmapTextField mName_txt;
		private pumpkin.swf.UnityTTFBitmapTextField mDescription_txt;
		private pumpkin.swf.UnityTTFBitmapTextField mSaleRemainCount_txt;
		private pumpkin.swf.UnityTTFBitmapTextField mSaleToTime_txt;

		private BitmapFontDisplay mPrice_mc;
		private Thumbnail mThumb_mc;

		private MovieClip mPurchase_btn;
		private MovieClip mBase_mc;

		/// <summary>
		/// Two cells are built with no callback; the second is switched to the sale frame before
		/// measuring, since that frame can have a different size from the normal one.
		/// </summary>
		static StarPieceCell()
		{
			var cell = new StarPieceCell(null);
			CELL_RECT = new Rect(0, 0, cell.width, cell.height);

			cell = new StarPieceCell(null);
			cell.mBase_mc.gotoAndStop(SALE_FRAME);
			CELL_SALE_RECT = new Rect(0, 0, cell.width, cell.height);
			cell.Destroy();
		}

		public StarPieceCell(Action<ITableCell> selectedCallback) : base(selectedCallback)
		{
			AddChildren();
			Layout();
		}

		/// <summary>
		/// Text fields are handed back to TTFCache for reuse instead of being destroyed.
		/// </summary>
		public override void Destroy()
		{
			mButton.Destroy();

			RemovePrice();

			TTFCache.Cache(mName_txt);
			TTFCache.Cache(mDescription_txt);
			TTFCache.Cache(mSaleRemainCount_txt);
			TTFCache.Cache(mSaleToTime_txt);

			base.Destroy();
		}

		public void Update(ImmutablePurchaseProductModel product, bool enabled)
		{
			this.Product = product;
			// The thumbnail is rebuilt on every update because its class depends on whether the
			// product is a special pack.
			AddThumbnail();

			mName_txt.text = Product.Name;
			mPrice_mc.Num = Product.Price;
			// A missing description shows as empty text.
			mDescription_txt.text = Product.Description ?? string.Empty;

			mBase_mc.gotoAndStop(Product.IsSale ? SALE_FRAME : 1);
			mPurchase_btn.gotoAndStop(Product.IsSale ? SALE_FRAME : 1);

			if (Product.IsSale)
			{
				// Created only on the first sale product, then reused by later updates.
				AddSaleRemainCountIfRequired();
				AddSaleToTimeIfRequired();

				mSaleRemainCount_txt.text = string.Format("あと{0}回購入可能", product.SaleRemainTimes);

				var toTimeText = DateTimeUtils.CreateDurationText(Product.ToSaleTime);
				// An unlimited sale end replaces the computed duration text.
				if (Product.IsUnlimitToSaleTime)
				{
					toTimeText = "開催期間:無期限";
				}

				mSaleToTime_txt.text = toTimeText;

			}
			else if (mSaleRemainCount_txt != null)
			{
				// The sale fields exist only after a sale product has been shown, so they are
				// cleared here rather than removed.
				mSaleRemainCount_txt.text = string.Empty;
				mSaleToTime_txt.text = string.Empty;
			}

			// A disabled product tints the whole cell with the button's disabled gray instead of
			// changing frames.
			colorTransform = enabled ? Color.white : mButton.DisabledColor;
		}

		public ImmutablePurchaseProductModel Product { get; private set; }

		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.PURCHASE, "StarPieceCell"));

			mBase_mc = mAsset_mc.AsMovieClip("base_mc");

			AddName();
			AddPrice();
			AddDescrption();
			InitButton();
		}

		private void AddName()
		{
			var format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO,
																						ReversidText.COLOR_BROWN_ULTRA_LIGHT,
																						36,
																						TextFieldAlign.LEFT);

			// Fields come from TTFCache under a fixed key and format and are returned to it in
			// Destroy.
			mName_txt = TTFCache.Get(TTFCacheKey.CELL_VC_NAME, format);

			mName_txt.width = width;
			mName_txt.x = 257;
			mName_txt.y = 30;

			mAsset_mc.addChild(mName_txt);
		}

		private void AddPrice()
		{
			mPrice_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD100, Align.RIGHT, 1);
			mPrice_mc.x = 617;
			mPrice_mc.y = 115;
			mPrice_mc.Size = 60;

			mAsset_mc.addChild(mPrice_mc);
		}
		private void RemovePrice()
		{
			if (mPrice_mc != null)
			{
				mPrice_mc.Destroy();
				mAsset_mc.removeChild(mPrice_mc);
				mPrice_mc = null;
			}
		}

		private void AddDescrption()
		{
			var format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO,
																						ColorUtils.HexToColor(0xEB6100),
																						30,
																						TextFieldAlign.RIGHT);

			mDescription_txt = TTFCache.Get(TTFCacheKey.CELL_VC_DESC, format);

			mDescription_txt.width = 420;
			mDescription_txt.x = 257;
			mDescription_txt.y = 204;

			mAsset_mc.addChild(mDescription_txt);
		}

		private void AddSaleRemainCountIfRequired()
		{
			if (mSaleRemainCount_txt != null) return;

			var format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC,
																						ColorUtils.HexToColor(0x7ECEF4),
																						30,
																						TextFieldAlign.LEFT);

			mSaleRemainCount_txt = TTFCache.Get(TTFCacheKey.CELL_VC_SALE_REMAIN_COUNT, format);

			mSaleRemainCount_txt.width = 910;
			mSaleRemainCount_txt.x = 25;
			mSaleRemainCount_txt.y = 280;

			mAsset_mc.addChild(mSaleRemainCount_txt);
		}

		private void AddSaleToTimeIfRequired()
		{
			if (mSaleToTime_txt != null) return;

			var format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, 
                                                   ColorUtils.HexToColor (0x7ECEF4), 
                                                   30, 
                                                   TextFieldAlign.RIGHT);

			mSaleToTime_txt = TTFCache.Get(TTFCacheKey.CELL_VC_SALE_TO_TIME, format);

			// Both sale fields share one 910-wide box; the count is left-aligned and the end time
			// right-aligned, so they sit at opposite ends of the same row.
			mSaleToTime_txt.width = 910;
			mSaleToTime_txt.x = 25;
			mSaleToTime_txt.y = 280;

			mAsset_mc.addChild(mSaleToTime_txt);
		}

		private void InitButton()
		{
			mPurchase_btn = mAsset_mc.AsMovieClip("purchase_btn");

			mButton = new UIShiftDownButton(mPurchase_btn, _ => SelectPositive());
			// The disabled state is shown through DisabledColor rather than by changing frames.
			mButton.EnabledFrame = false;
			mButton.DisabledColor = DISABLE_COLOR;
		}

		private void AddThumbnail()
		{
			RemoveThumbnail();

			// Special packs use a SaleBoxThumbnail with its own offset; other products get a
			// StarPieceThumbnail told whether the product is on sale.
			if (Product.IsSpecialPack)
			{
			    mThumb_mc = new SaleBoxThumbnail();
				mThumb_mc.x = -3;
				mThumb_mc.y = -50;
			}
			else
			{
				mThumb_mc = new StarPieceThumbnail(Product.IsSale);
				mThumb_mc.x = 40;
				mThumb_mc.y = -2;
			}

			mAsset_mc.addChild(mThumb_mc);
		}

		private void RemoveThumbnail()
		{
			if (mThumb_mc != null)
			{
				mThumb_mc.Destroy();
				mAsset_mc.removeChild(mThumb_mc);
				mThumb_mc = null;
			}
		}
	}
}
