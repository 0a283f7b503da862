/*
 * Shows the tribe test intro, logs TRIBE_TEST_START through FirstPlayHelper on each Appear, and
 * calls the owner's callback when the intro view reports it is done. The view lives only between
 * Appear and Disappear. Destroy also clears the callback, so it cannot fire afterwards.
 */
using System;
using pumpkin.display;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.TribeTest;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Controllers.TribeTest
{
	public class TribeTestIntroViewController : AppViewController
	{
		private Action mCompleteCallback;
		
		private IntroView mIntroView_mc;
		
		public TribeTestIntroViewController(DisplayObjectContainer container, Action callback) : base(container)
		{
			mCompleteCallback = callback;
		}
		
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			
			FirstPlayHelper.Log(FirstPlayLogId.TRIBE_TEST_START);
			
			AddIntroView();
		}
		
		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
			
			RemoveIntroView();
		}

		public override void Destroy()
		{
			RemoveIntroView();
			
			mCompleteCallback = null;

			base.Destroy();
		}
		
		private void AddIntroView()
		{
			mIntroView_mc = new IntroView(() =>
			{
				Callback();
			});
			mView_mc.addChild(mIntroView_mc);
		}
		
		private void RemoveIntroView()
		{
			if (mIntroView_mc != null)
			{
				mIntroView_mc.Destroy();
				mView_mc.removeChild(mIntroView_mc);
			}
			// Nulled regardless, so a second remove call is a no-op.
			mIntroView_mc = null;
		}
		
		private void Callback()
		{
			if (mCompleteCallback != null)
			{
				mCompleteCallback();
			}
		}
	}
}
