/*
 * A modal tutorial panel chosen by a TutorialStatusBit, shown over a dimmed backdrop with an OK
 * button that calls the given callback. It derives straight from AbstractTutorialView, so it has
 * no next button and no foreground camera. Show fades in and slides the panel up by 30, playing a
 * sound when the fade starts. Destroy plays another sound.
 */
using System;
using pumpkin.display;
using pumpkin.geom;
using pumpkin.tweener;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Tutorial
{
	public class TutorialPanelView : AbstractTutorialView

	{
		private Action mOkCallback;
		private UIShiftDownButton mOkButton;
		private TutorialStatusBit mBit;
		private BackgroundView mBg_mc;

		
		public TutorialPanelView(TutorialStatusBit bit, float delay, Action okCallback)
		{
			mBit = bit;
			mOkCallback = okCallback;
			
			AddChildren();
			Layout();
			
			Show(delay);
		}


		public override void Destroy()
		{
			mOkButton.Destroy();
			mBg_mc.Destroy();
			AudioManager.PlayAudioEvent("sfx_sys004");

			base.Destroy();
		}


		protected override void Layout()
		{
			base.Layout();
			
			// The panel fits to 94% of stage width with its aspect kept; if that is too tall, it
			// shrinks to 80% of stage height. At stage width 640, width becomes 601.6, and the
			// panel is then centred.
			float width = LayoutUtils.STAGE_W * 0.94f;
			mAsset_mc.width = width;
			mAsset_mc.scaleY = mAsset_mc.scaleX;
			
			if (mAsset_mc.height > LayoutUtils.STAGE_H)
			{
				mAsset_mc.height = LayoutUtils.STAGE_H * 0.8f;
				mAsset_mc.scaleX = mAsset_mc.scaleY;
			}
			
			mAsset_mc.x = (LayoutUtils.STAGE_W - mAsset_mc.width) * 0.5f;
			mAsset_mc.y = (LayoutUtils.STAGE_H - mAsset_mc.height) * 0.5f;
		}

		
		protected override TweenerObj Show(float delay)
		{
			base.Show(delay).OnStart( () => {
				AudioManager.PlayAudioEvent("sfx_sys005");
			});

			// The centred y is saved before the 30 shift down, so MoveTo slides back up to it with
			// the same delay as the fade.
			float y = mAsset_mc.y;
			mAsset_mc.y += 30;

			return MoveTo(mAsset_mc, mAsset_mc.x, y, 0.3f, delay);
		}
		
		
		private void AddChildren()
		{
			mBg_mc = new BackgroundView(0.6f, true);
			addChild(mBg_mc);

			// The bit's integer value picks the asset, so a value of 3 loads TutorialPanelView_3.
			int index = (int)mBit;
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.TUTORIAL, "TutorialPanelView_" + index));

			var button_mc = AsMovieClip(mAsset_mc, "ok_btn");
			mOkButton = new UIShiftDownButton(button_mc, (sender) => {
				// A null callback leaves the OK button with no effect.
				if (mOkCallback != null)
				{
					mOkCallback();
				}
			});
		}
		
	}
}
