/*
 * Shows the test's recommended result and logs that result's Id through FirstPlayLogAPI each time
 * it appears. When the view reports a chosen character view, that view is handed to the owner's
 * callback. The view is created on Appear and destroyed on Disappear or Destroy. Destroy also
 * drops the callback, so a late report does nothing.
 */
using System;
using pumpkin.display;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.TribeTest;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Controllers.TribeTest
{
	public class RecommendViewController : AppViewController
	{
		private Action<CharacterView> mCompleteCallback;
		private TribeTestResult mRecommendResult;

		private RecommendView mRecommend_mc;

		public RecommendViewController(DisplayObjectContainer container, TribeTestResult recommendResult, Action<CharacterView> completeCallback) : base(container)
		{
			mRecommendResult = recommendResult;
			mCompleteCallback = completeCallback;
		}
		
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			AddRecommendView();

			FirstPlayLogAPI firstPlayLogAPI = new FirstPlayLogAPI(UserManager.Instance.Session);
			// No response callback is registered for this log request.
			firstPlayLogAPI.SendWithTribeTestResult(mRecommendResult.Id);
		}
		
		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
			
			RemoveRecommendView();
		}

		public override void Destroy()
		{
			RemoveRecommendView();

			mCompleteCallback = null;

			base.Destroy();
		}
		
		private void AddRecommendView()
		{
			mRecommend_mc = new RecommendView(mRecommendResult, (character_mc) =>
			{
				Complete(character_mc);
			});
			mView_mc.addChild(mRecommend_mc);
		}
		
		private void RemoveRecommendView()
		{
			if (mRecommend_mc != null)
			{
				mRecommend_mc.Destroy();
				mView_mc.removeChild(mRecommend_mc);
			}
			// Nulled outside the check, so Disappear followed by Destroy removes the view only
			// once.
			mRecommend_mc = null;
		}
		
		private void Complete(CharacterView character_mc)
		{
			if (mCompleteCallback != null)
			{
				mCompleteCallback(character_mc);
			}
		}
	}
}
