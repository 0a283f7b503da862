/*
 * Draws a win count in bitmap digits followed by a "won" graphic, with an optional "more" graphic
 * after it. The "won" graphic scales with the digit size. With the default left alignment,
 * SetCount places it just after the digits each time the count changes. With right alignment it is
 * left where it is, and the "more" graphic is refused.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using UnityEngine;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Views
{
	public class WinText : AppDisplayObjectContainer
	{
		private MovieClip mWon_mc;
		private MovieClip mMore_mc;
		private BitmapFontDisplay mCount_mc;

		private Align mAlign;

		public WinText(float size = 80, Align align = Align.LEFT)
		{
			mAlign = align;

			string wonStr = "I_Yellow_Min_Won";

			mWon_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_NUMBERS, wonStr);
			addChild(mWon_mc);

			mCount_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.YELLOW100i, mAlign, 1.1f);
			addChild(mCount_mc);
			mCount_mc.Size = size;

			// The graphic's scale is 0.8 at size 80 and shrinks in proportion; for example, size
			// 40 gives 0.4.
			Scale(mWon_mc, (size / 80.0f) * 0.8f);
			mWon_mc.y = 2;
		}

		public void SetCount(int count, bool moreThan = false)
		{
			mCount_mc.Num = count;
			if (mAlign != Align.RIGHT)
			{
				// The graphic sits 5 past the digits; for example, digits 120 wide put it at x
				// 125.
				mWon_mc.x = mCount_mc.width + 5;
			}

			if (moreThan)
			{
				AddMore();
			}
			else
			{
				RemoveMore();
			}
		}

		private void AddMore()
		{
			if (mAlign == Align.RIGHT)
			{
				Debug.LogError("Not supported because Align.RIGHT.");
				return;
			}

			// The "more" clip is created once and reused. It is rescaled and re-placed on every
			// call because the "won" graphic moves with the digits' width.
			if (mMore_mc == null)
			{
				mMore_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_NUMBERS, "I_Yellow_Min_More");
				addChild(mMore_mc);
			}
			Scale(mMore_mc, mWon_mc.scaleX);
			mMore_mc.x = mWon_mc.x + mWon_mc.width + 10;
			// This lines up the bottom of "more" with the bottom of "won".
			mMore_mc.y = mWon_mc.y + mWon_mc.height - mMore_mc.height;
		}

		private void RemoveMore()
		{
			if (mMore_mc != null)
			{
				removeChild(mMore_mc);
				mMore_mc = null;
			}
		}

	}
}
