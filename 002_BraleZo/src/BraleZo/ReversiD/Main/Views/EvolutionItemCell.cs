/*
 * Lists one evolution item as a table cell showing its name, type icon, rarity stars, owned count,
 * sale price and thumbnail, with a sale button. The static constructor builds a throwaway instance
 * to measure CELL_RECT, so the instance constructor has to work with a null callback and with no
 * item set. Update pushes the model into every child and re-places the rarity stars. Pressing the
 * sale button goes through the base class's SelectPositive.
 */
using pumpkin.display;
using System;
using UnityEngine;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
	public class EvolutionItemCell : AbstractCell
	{
		public static readonly Rect CELL_RECT;

		private UIShiftDownButton mSaleButton;

		private MovieClip mBase_mc;
		private CellNameText mName_txt;
		private BitmapFontDisplay mCount_txt;
		private BitmapFontDisplay mPrice_txt;
		private EvolutionItemThumbnail mThumb_mc;
		private RarityStarView mRarity_mc;
		private MovieClip mType_mc;

		static EvolutionItemCell()
		{
			// The measuring cell is built once for the type, on first use, so CELL_RECT follows
			// the asset's size; it is destroyed straight after.
			EvolutionItemCell cell = new EvolutionItemCell(null);
			CELL_RECT = new Rect(0, 0, cell.width, cell.height);
			cell.Destroy();
		}

		public EvolutionItemCell(Action<ITableCell> selectedCallback)
			: base(selectedCallback)
		{
			AddChildren();
			Layout();
		}

		public override void Destroy()
		{
			mThumb_mc.Destroy();
			mName_txt.Destroy();
			base.Destroy();
		}

		public void Update(ImmutableEvolutionItemModel item)
		{
			Item = item;
			mRarity_mc.Update(Item.Rarity);
			// Frame 1 is the normal base and frame 2 the special one.
			mBase_mc.gotoAndStop(!Item.IsSpecial ? 1 : 2);
			// This right-aligns the stars 38 from the base's right edge; for example, a base 900
			// wide and stars 150 wide give x 712. The stars' width is only final after
			// Update(Rarity), so that call must come first.
			mRarity_mc.x = mBase_mc.width - mRarity_mc.width - 38;
			// Selling is turned off when the item's count is 0 or below.
			mSaleButton.Enabled = Item.Count > 0;
			mName_txt.Text = Item.Name;
			// Concatenating with string.Empty turns the number into its decimal text.
			mCount_txt.String = string.Empty + Item.Count;
			mPrice_txt.String = string.Empty + Item.SalePrice;

			mThumb_mc.Update(Item, false);
			this.AddType();
		}

		public ImmutableEvolutionItemModel Item { get; private set; }

		public string ThumbnailURL { get; private set; }

		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.EVO_ITEM_BOX, "EvolutionItemCell"));
			mBase_mc = AsMovieClip(mAsset_mc, "base_mc");
			// Stopping the base keeps it on one frame until Update picks the normal or special
			// one.
			mBase_mc.stop();
			AddName();
			AddCount();
			AddPrice();
			AddRarity();
			AddThumbnail();
			InitSaleButton();
		}

		private void AddName()
		{
			this.mName_txt = new CellNameText(width);
			this.mName_txt.x = 308;
			this.mName_txt.y = 31;
			this.mAsset_mc.addChild(this.mName_txt);
		}

		private void AddPrice()
		{
			mPrice_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD100, Align.RIGHT, 1.0f);
			mPrice_txt.Size = 40;
			mPrice_txt.x = 680;
			mPrice_txt.y = 158.33333f;
			this.mAsset_mc.addChild(mPrice_txt);
		}

		private void AddCount()
		{
			mCount_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.RIGHT, 1.0f);
			mCount_txt.Size = 40;
			mCount_txt.x = 680;
			mCount_txt.y = 110.333336f;
			this.mAsset_mc.addChild(mCount_txt);
		}

		private void AddThumbnail()
		{
			mThumb_mc = new EvolutionItemThumbnail(false);
			mThumb_mc.x = 45;
			mThumb_mc.y = 10;
			this.mAsset_mc.addChild(mThumb_mc);
		}

		private void AddRarity()
		{
			this.mRarity_mc = new RarityStarView(RarityStarStyle.PLAIN);
			this.mAsset_mc.addChild(this.mRarity_mc);
			mRarity_mc.y = 35;
		}

		private void AddType()
		{
			// Any previous type icon is removed, so repeated updates replace it instead of
			// stacking icons.
			if (mType_mc != null)
			{
				mAsset_mc.removeChild(mType_mc);
				mType_mc = null;
			}
			// An UNKNOWN type logs an error and leaves the cell with no type icon.
			if (Item.Type == EvolutionItemType.UNKNOWN)
			{
				Debug.LogError("EvolutionItemType.UNKNOWN");
				return;
			}
			mType_mc = IconFactory.EvoItem(Item.Type);
			mAsset_mc.addChild(mType_mc);
			mType_mc.x = 252;
			mType_mc.y = 25;
		}

		private void InitSaleButton()
		{
			MovieClip mc = AsMovieClip(mAsset_mc, "sale_btn");
			// Pressing the button calls SelectPositive; no second handler is given.
			mSaleButton = new UIShiftDownButton(mc, sender => SelectPositive(), null);
		}
	}
}
