/*
 * Animates the focus highlight around a reward cell. The highlight is made of top and bottom
 * brackets, each with a left half and a right half, plus a total-wins number and a remaining-wins
 * number. The bracket clips belong to the owning cell's asset. At construction their resting x
 * positions are recorded as slide targets, and the brackets are hidden. FocusIn sets the numbers
 * and then either snaps each side into place or slides it in from far off-screen and bounces it.
 * During the slide the bottom half copies the top half's x on every update. When all rewards are
 * complete, the top bracket is moved and relabelled, and the remaining count is hidden.
 */
using pumpkin.display;
using pumpkin.text;
using pumpkin.tweener;
using UnityEngine;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Controllers;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
	public class ColosseumRewardCellFocusFrame : AbstractCell
	{
		private MovieClip mTop_mc;
		private MovieClip mBottom_mc;

		/// <summary>
		/// These resting positions are read in AddChildren before any animation moves the clips,
		/// and FocusIn uses them as its targets.
		/// </summary>
		private float mLeftFocusX;
		private float mRightFocusX;

		private MovieClip mTopLeft_mc;
		private MovieClip mBottomLeft_mc;
		private MovieClip mTopRight_mc;
		private MovieClip mBottomRight_mc;
		private MovieClip mTopRightLabels_mc;
		private BitmapFontDisplay mTotalWon_mc;
		private BitmapFontDisplay mRestWon_mc;

		public ColosseumRewardCellFocusFrame(MovieClip top, MovieClip bottom)
		{
			mTop_mc = top;
			mBottom_mc = bottom;
			mBottom_mc.mouseEnabled = false;
			AddChildren();
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public void FocusIn(float time, int totalWon, int restWon, bool allCompleted)
		{
			UpdateWon(totalWon, restWon);

			if (time <= 0)
			{
				// When time is zero or less, all four halves are placed at rest with no animation.
				mTopLeft_mc.x = mBottomLeft_mc.x = mLeftFocusX;
				mBottomRight_mc.x = mTopRight_mc.x = mRightFocusX;
			}
			else
			{
				// Each side starts 614.4 outside its resting x; for example, a left rest of 100
				// starts at -514.4. After the slide, the left halves are pushed 10 further left
				// and the right halves 10 further right before springing back.
				FrameIn(mTopLeft_mc, mBottomLeft_mc, mLeftFocusX - 614.4f, mLeftFocusX, time)
					.OnComplete(() =>
					{
						Bounce(mTopLeft_mc, mBottomLeft_mc, -10);
					});
				FrameIn(mTopRight_mc, mBottomRight_mc, mRightFocusX + 614.4f, mRightFocusX, time)
					.OnComplete(() =>
					{
						Bounce(mTopRight_mc, mBottomRight_mc, 10);
					});
			}

			mTop_mc.visible = true;
			// Once every reward is complete, only the top bracket remains visible.
			mBottom_mc.visible = !allCompleted;

			if (allCompleted)
			{
				mTop_mc.y = 210;
				// Removing mTop_mc and adding it again puts it last in its parent's child list, so
				// it draws above its siblings.
				DisplayObjectContainer parent = mTop_mc.parent;
				parent.removeChild(mTop_mc);
				parent.addChild(mTop_mc);
				// Frame 1 is the label set in AddChildren; frame 2 is shown once all rewards are
				// complete.
				mTopRightLabels_mc.gotoAndStop(2);
				mRestWon_mc.visible = false;
			}
		}

		public void FocusOut(float time)
		{
			// Both brackets are hidden at once.
			mTop_mc.visible = false;
			mBottom_mc.visible = false;
		}

		/// <summary>
		/// These fixed heights are what the cell's FocusTopHeight and FocusBottomHeight report.
		/// </summary>
		public float TopHeight
		{
			get
			{
				return 110;
			}
		}

		public float BottomHeight
		{
			get
			{
				return 30;
			}
		}

		private void AddChildren()
		{
			mTopLeft_mc = AsMovieClip(mTop_mc, "left_mc");
			mBottomLeft_mc = AsMovieClip(mBottom_mc, "left_mc");

			mTopRight_mc = AsMovieClip(mTop_mc, "right_mc");
			mTopRightLabels_mc = AsMovieClip(mTopRight_mc, "labels_mc");
			mTopRightLabels_mc.gotoAndStop(1);
			mBottomRight_mc = AsMovieClip(mBottom_mc, "right_mc");

			mLeftFocusX = mTopLeft_mc.x;
			mRightFocusX = mTopRight_mc.x;

			AddTotalWon();
			AddRestWon();

			FocusOut(0);
		}

		private void AddTotalWon()
		{
			mTotalWon_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.YELLOW100i, Align.RIGHT, 1.0f);
			mTotalWon_mc.Size = 52;
			mTopLeft_mc.addChild(mTotalWon_mc);
			// The total count is attached to the top-left half and the remaining count to the
			// top-right half, so each slides and bounces with its half.
			mTotalWon_mc.x = -290;
			mTotalWon_mc.y = 34;
		}

		private void AddRestWon()
		{
			mRestWon_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.YELLOW100i, Align.RIGHT, 1.0f);
			mRestWon_mc.Size = 52;
			mTopRight_mc.addChild(mRestWon_mc);
			mRestWon_mc.x = 511;
			mRestWon_mc.y = 35;
		}

		private void UpdateWon(int totalWon, int restWon)
		{
			mTotalWon_mc.Num = totalWon;
			mRestWon_mc.Num = restWon;
		}

		/// <summary>
		/// Only the top clip is tweened, with easeInExpo. The bottom clip copies its x on each
		/// update and again on completion, so the two halves move together. With time zero or less,
		/// both are placed straight at the target.
		/// </summary>
		private TweenerObj FrameIn(MovieClip top_mc, MovieClip bottom_mc, float from, float to, float time)
		{
			if (time > 0)
			{
				bottom_mc.x = top_mc.x = from;
			}
			else
			{
				bottom_mc.x = top_mc.x = to;
			}

			return MoveTo(top_mc, to, top_mc.y, time, 0, true, "easeInExpo")
				.OnComplete(() =>
				{
					if (time > 0)
					{
						bottom_mc.x = top_mc.x;
					}
				})
				.OnUpdate(() =>
				{
					if (time > 0)
					{
						bottom_mc.x = top_mc.x;
					}
				});
		}

		/// <summary>
		/// Both halves are offset by distance from the bottom's current x, and then the top springs
		/// back to its original x over 0.2s with the bottom following.
		/// </summary>
		private TweenerObj Bounce(MovieClip top_mc, MovieClip bottom_mc, float distance)
		{
			float x = top_mc.x;
			top_mc.x = bottom_mc.x = bottom_mc.x + distance;
			return MoveTo(top_mc, x, top_mc.y, 0.2f, 0, false, "easeOutBounce")
				.OnComplete(() =>
				{
					bottom_mc.x = top_mc.x;
				})
				.OnUpdate(() =>
				{
					bottom_mc.x = top_mc.x;
				});
		}
	}
}
