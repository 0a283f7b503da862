/*
 * Base for item thumbnails. It adds an optional "hole" clip behind the art and an amount text that
 * is created on first use at a fixed bottom-right point. Destroy removes both before handing off
 * to the base container.
 */
using System;

using UnityEngine;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Views
{
	public class Thumbnail : AppDisplayObjectContainer
	{
		// Thumbnailのノッチ、金額、暗部の色
		public static readonly Color NORMAL_COLOR = Color.white;
		/// <summary>
		/// Gray of 90/255 on each channel for dark parts.
		/// </summary>
		public static readonly Color DARKNESS_COLOR = new Color(90f / 255, 90f / 255, 90f / 255);

		public int Index
		{
			get;
			set;
		}

		protected MovieClip mHole_mc;
		protected BitmapText mAmount_mc;

		public Thumbnail()
		{
		}

		public override void Destroy()
		{
			RemoveAmount();
			RemoveHole();

			base.Destroy();
		}

		public virtual void AddHole()
		{
			// Returns early if a hole already exists, so repeated calls add only one.
			if (mHole_mc != null) { return; }

			mHole_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "ThumbnailHole");
			// Index 0 keeps the hole behind the thumbnail art.
			mAsset_mc.addChildAt(mHole_mc, 0);
			mHole_mc.x = -10;
			mHole_mc.y = 10;
		}

		public virtual void RemoveHole()
		{
			if (mHole_mc != null) {
				mAsset_mc.removeChild(mHole_mc);
			}
		}
		
		public void UpdateAmount(long amount, bool useCross = true)
		{
			if (mAmount_mc == null) {
				AddAmount();
			}
			// Example: 3 shows as "x3" with the cross and as "3" without it.
			mAmount_mc.Text = (!useCross ? string.Empty : "x") + amount;
		}

		protected void AddAmount()
		{
			// Right alignment and a bottom baseline make (175, 160) the right edge and baseline of
			// the text.
			mAmount_mc = new BitmapText(BitmapTextType.PIECE, TextAlignment.Right, TextBaseline.BOTTOM);
			mAsset_mc.addChild(mAmount_mc);
			mAmount_mc.x = 175;
			mAmount_mc.y = 160;
		}

		protected void RemoveAmount()
		{
			if (mAmount_mc != null) {
				mAmount_mc.Destroy();
				mAsset_mc.removeChild(mAmount_mc);
				mAmount_mc = null;
			}
		}
	}
}
