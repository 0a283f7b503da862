/*
 * Base class for tutorial overlays. It holds the completion callback, an optional next button and
 * an optional hand cursor, and releases them in Destroy before the base class does. Subclasses
 * call InitNextButton, which builds the button disabled, and route its press to Complete. Complete
 * disables the button and then fires the callback. ShowMask and HideMask drive the shared
 * RectMaskView, which dims the screen apart from the given rectangles.
 */
using System;
using pumpkin.display;
using pumpkin.tweener;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Tutorial.Views;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Tutorial
{
	public abstract class AbstractTutorialView : AppDisplayObjectContainer, ITutorialView

	{
		protected const float DELAY = 0.2f;
		
		protected Action mCompleteCallback;
		protected UIButton mNextButton;
		protected HandCursor mCursor_mc;


		public AbstractTutorialView() : base()
		{
		}
		
		
		public AbstractTutorialView(MovieClip asset) : base(asset)
		
		{
			AddAsset(asset);
		}

		
		public override void Destroy()
		{
			if (mNextButton != null)
			{
				mNextButton.Destroy();
				mNextButton = null;
			}

			if (mCursor_mc != null)
			{
				mCursor_mc.Destroy();
				// The cursor is removed from whatever container AddCursor put it in, which need
				// not be this view.
				mCursor_mc.parent.removeChild(mCursor_mc);
				mCursor_mc = null;
			}

			mCompleteCallback = null;
			
			base.Destroy();
		}


		protected override void Layout()
		{
			base.Layout();
			
			if (mCursor_mc != null)
			{
				// The cursor is scaled to the layout minimum and inset 20 on each axis from the
				// bottom-right corner.
				Scale(mCursor_mc, LayoutUtils.MIN_SCALE);
				LayoutUtils.BottomRight(mCursor_mc, 20, 20);
			}
		}

		
		protected void AddCursor(DisplayObjectContainer container_mc)
		{
			mCursor_mc = new HandCursor();
			container_mc.addChild(mCursor_mc);
		}


		protected void InitNextButton(Action callback)
		{
			// The view itself is the button target, and a null callback makes a press do nothing.
			mNextButton = new UIButton(this, (sender) => {
				if (callback != null)
				{
					callback();
				}
			});
			
			mNextButton.SeLongTouch = null;
			mNextButton.DisabledColor = Color.white;
			mNextButton.PressedColor = Color.white;
			// Starts disabled; subclasses enable it when their Show tween completes, so taps
			// during the fade-in are not taken.
			mNextButton.Enabled = false;
		}
		
		
		protected virtual TweenerObj Show(float delay)
		{
			// Alpha is reset to 0 so the fade always starts from invisible; the returned tween
			// lets overrides chain OnComplete.
			alpha = 0;
			return FadeIn(this, 0.1f, delay);
		}
		
		
		protected virtual void Complete()
		{
			if (mNextButton != null)
			{
				mNextButton.Enabled = false;
			}
              
			if (mCompleteCallback != null)
			{
				mCompleteCallback();
			}
		}


		protected void ShowMask(Camera camera, Rect rect_1, Rect? rect_2 = null)
		{
			// The mask is built on the given camera's layer, drawn at 0.6 alpha, and leaves open
			// rect_1 and, if given, rect_2.
			RectMaskView.CreateMask(camera, camera.gameObject.layer, 0.01f);
			RectMaskView.SetAlpha(0.6f);
			RectMaskView.SetMaskByRect(rect_1, rect_2);
		}


		protected void HideMask()
		{
			RectMaskView.RemoveMask();
		}

	}
}
