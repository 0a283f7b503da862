/*
 * Shows a count as a badge: a bitmap-font number centred on a three-part plate whose body
 * stretches with the number's width. Update sets the number, resizes the plate and hides the whole
 * view when the count is zero or less.
 */
using pumpkin.display;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
	/// <summary>数字表示(バージ)ビュー</summary>
	public class BadgeNumberView : AppDisplayObjectContainer
	{
		MovieClip         mBase_mc;
		MovieClip         mBaseLeft_mc;
		MovieClip         mBaseRight_mc;
		MovieClip         mBaseBody_mc;
		BitmapFontDisplay mCount_txt;

		public BadgeNumberView()
		{
			AddChildren();
			// Starts hidden until Update receives a positive count.
			visible = false;
		}

		public override void Destroy()
		{
			RemoveCount();

			base.Destroy();
		}

		public void Update(int count)
		{
			mCount_txt.Num        = count;
			// The body is the text width plus 6, and the end caps sit 2 inside its edges, so a
			// text width of 30 gives a body of 36 with caps at -16 and 16.
			mBaseBody_mc.width    = mCount_txt.width + 6;
			mBaseLeft_mc.x        = -mBaseBody_mc.width * 0.5f + 2;
			mBaseRight_mc.x       = mBaseBody_mc.width * 0.5f - 2;
			visible = count > 0;
		}

		public int GetCount()
		{
			return mCount_txt.Num;
		}

		void AddChildren()
		{
			var mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "BadgeNumber_Boarder");
			mc.mouseChildrenEnabled = false;
			mc.mouseEnabled         = false;
			AddAsset(mc);

			mBase_mc      = AsMovieClip(mAsset_mc, "base_mc");
			mBaseLeft_mc  = AsMovieClip(mBase_mc,  "left_mc");
			mBaseBody_mc  = AsMovieClip(mBase_mc,  "body_mc");
			mBaseRight_mc = AsMovieClip(mBase_mc,  "right_mc");

			AddCount();

		}

		void AddCount()
		{
			mCount_txt                          = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.WHITE100, Align.CENTER, 1f);
			mCount_txt.Size                     = 43;
			mCount_txt.y                        = -22f;
			this.mAsset_mc.addChild(mCount_txt);
		}

		void RemoveCount()
		{
			if (mCount_txt != null)
			{
				mCount_txt.Destroy();
				this.mAsset_mc.removeChild(mCount_txt);
				mCount_txt = null;
			}
		}
	}
}
