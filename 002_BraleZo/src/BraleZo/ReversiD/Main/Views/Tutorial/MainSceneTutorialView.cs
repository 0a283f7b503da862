/*
 * Base class for tutorial steps shown over the main scene. It turns on the 2D foreground camera
 * when built and turns it and the 3D cameras off in Destroy. Cursors and balloons go onto the
 * shared foreground 2D stage, not inside the view. ShowMask turns on the 3D cameras and masks
 * through the Front3D camera. Complete hides the cursor and mask before the base completion runs.
 */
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
	public abstract class MainSceneTutorialView: AbstractTutorialView
	
	{
		
		public MainSceneTutorialView() : base()
		{
			CameraHelper.ActivateForeground2D(true);
		}
		
		
		public MainSceneTutorialView(MovieClip asset) : base(asset)
		{
			CameraHelper.ActivateForeground2D(true);
		}

		
		public override void Destroy()
		{
			CameraHelper.Activate3Ds(false);
			CameraHelper.ActivateForeground2D(false);
			
			base.Destroy();
		}
		
		
		protected virtual void Hide()
		{
			if (mCursor_mc != null)
			{
				mCursor_mc.visible = false;
			}

			HideMask();
		}


		protected override void Complete()
		{
			Hide();
			
			base.Complete();
		}

		
		protected void AddCursor()
		{
			AddCursor(CameraHelper.Foreground2DStage);
		}


		protected void AddBalloon(TutorialBalloon balloon_mc)
		{
			if(balloon_mc == null)
			{
				// A null balloon is ignored, so subclasses can pass their field without checking
				// it.
				return;
			}

			CameraHelper.Foreground2DStage.addChild(balloon_mc);
		}

		
		protected void RemoveBalloon(TutorialBalloon balloon_mc)
		{
			if(balloon_mc == null)
			{
				return;
			}

			// The balloon is destroyed and then detached from the foreground stage that AddBalloon
			// put it on.
			balloon_mc.Destroy();
			CameraHelper.Foreground2DStage.removeChild(balloon_mc);
		}

		
		protected void ShowMask(Rect rect_1, Rect? rect_2 = null)
		{
			// The 3D cameras must be active before the mask is built on Front3D's camera; Destroy
			// turns them off again.
			CameraHelper.Activate3Ds(true);
			
			var camera = CameraHelper.Front3D.GetComponent<Camera>();

			ShowMask(camera, rect_1, rect_2);			
		}

	}
}
