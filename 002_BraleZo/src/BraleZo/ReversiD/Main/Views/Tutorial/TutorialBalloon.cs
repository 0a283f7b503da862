/*
 * A speech balloon that wraps a tutorial asset scaled to the layout minimum. It starts hidden and
 * transparent. Show pops it in with an elastic scale from 0.9 to 1 and plays a sound. It can carry
 * a small hand pointer near its bottom-right corner.
 */
using pumpkin.display;
using pumpkin.geom;
using pumpkin.tweener;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Tutorial
{
	public class TutorialBalloon : BraleZo.ReversiD.Views.AppDisplayObjectContainer

	{
		private HandCursor mPointer;


		public TutorialBalloon(MovieClip asset, bool usePointer = false, Vector2 pointerOffset = new Vector2()) : base(asset)

		{
			Layout();
			alpha = 0;
			visible = false;
			
			if (usePointer)
			{
				mPointer = new HandCursor();
				mPointer.HideHand();
				
				// Bounds are read after Layout, so they include the asset's MIN_SCALE scaling.
				var bounds = mAsset_mc.getBounds(this);
				float scale = LayoutUtils.MIN_SCALE * 0.4f;
				Scale(mPointer, scale);
				
				// The pointer is pulled back by half its width plus 18, then moved by
				// pointerOffset less (12, 34), all in pointer scale. With MIN_SCALE 1, scale is
				// 0.4, and an offset of (0, -68) adds (-68 - 34) * 0.4 = -40.8 to y.
				float offset = (mPointer.width + 18) * scale / -2;
				mPointer.x = bounds.x + bounds.width + offset + (pointerOffset.x - 12) * scale;			
				mPointer.y = bounds.y + bounds.height + offset + (pointerOffset.y - 34) * scale;
				
				addChild(mPointer);
			}
		}
		
		
		public override void Destroy()
		{
			base.Destroy();

			if (mPointer != null)
			{
				mPointer.Destroy();
			}
		}


		public void Show()
		{
			Scale(this, 0.9f);
			FadeIn(this, 0.2f, 0);
			ScaleTo(this, 1, 0.8f, 0, false, "easeOutElastic");
			
			AudioManager.PlayAudioEvent("sfx_sys006");
		}
		
		
		public void Hide()
		{
			// Only visibility is cleared; alpha and scale keep their values until the next Show.
			visible = false;
		}
		
		
		protected override void Layout()
		{
			base.Layout();
			Scale(mAsset_mc, LayoutUtils.MIN_SCALE);
		}

	}
}
