/*
 * Base for navigation panels that start hidden and slide into view. Layout scales the asset to
 * 91.9% of stage width, keeping its aspect ratio. If that makes it taller than the stage, it is
 * refitted to 80% of stage height. Subclasses add their asset, call AddOKButton, then call Layout;
 * Show animates the panel in.
 */
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.tweener;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Views.LiliaNav
{
	public abstract class AbstractLiliaNavPanelView :
		AppDisplayObjectContainer, IRriraNaviPanelView
	{
		protected Action mOkCallback;
		protected UIShiftDownButton mOkButton;

		public AbstractLiliaNavPanelView(Action okCallback = null)
		{
			this.mOkCallback = okCallback;
			this.visible = false;
		}

		public override void Destroy()
		{
			AudioManager.PlayAudioEvent("sfx_sys004");
			// mOkButton is used without a null check, so subclasses must call AddOKButton before
			// Destroy.
			this.mOkButton.Destroy();
			base.Destroy();
		}

		public virtual TweenerObj Show()
		{
			var y = this.mAsset_mc.y;
			visible = true;
			this.mAsset_mc.y += 60;
			this.PlayShowSE();
			FadeIn(this.mAsset_mc, 0.1f, transition: "linear");
			// Fades in over 0.1 s and returns the 0.3 s tween that moves the asset from 60 units
			// below back to its laid-out y, so callers can wait on the slide.
			return MoveTo(this.mAsset_mc, this.mAsset_mc.x, y, 0.3f, transition: "easeOutExpo");
		}

		protected override void Layout()
		{
			base.Layout();
			this.mAsset_mc.width = LayoutUtils.STAGE_W * 0.919f;
			this.mAsset_mc.scaleY = this.mAsset_mc.scaleX;
			if (this.mAsset_mc.height > LayoutUtils.STAGE_H)
			{
				this.mAsset_mc.height = LayoutUtils.STAGE_H * 0.8f;
				this.mAsset_mc.scaleX = this.mAsset_mc.scaleY;
			}
			this.mAsset_mc.x = (LayoutUtils.STAGE_W - this.mAsset_mc.width) * 0.5f;
			// Places the panel 45% of the way down the free vertical space, slightly above centre.
			this.mAsset_mc.y = (LayoutUtils.STAGE_H - this.mAsset_mc.height) * 0.45f;
		}

		protected void AddOKButton(MovieClip btn = null, Action callback = null)
		{
			var btn_mc = btn != null ? btn : this.mAsset_mc.AsMovieClip("ok_btn");
			this.mOkButton = new UIShiftDownButton(btn_mc, (UIButton sender) =>
			{
				if (callback == null)
				{
					// With no custom callback, the button runs Close, which calls mOkCallback once
					// and then clears it, so repeated taps do nothing more.
					Close();
					return;
				}
				callback();
			});
		}

		protected virtual void PlayShowSE()
		{
			AudioManager.PlayAudioEvent("sfx_sys005");
		}

		private void Close()
		{
			if (this.mOkCallback != null)
			{
				this.mOkCallback();
				this.mOkCallback = null;
			}
		}
	}
}
