/*
 * Asks the tribe test's questions one at a time and reports how the test ended. Each yes or no
 * answer is recorded in the shared TribeTestModel. The model then either advances the view to its
 * next question or, once Ended, supplies the Result. A skip logs the current question number and
 * ends with a null result. In every case the callback receives CurrentNo together with the result.
 */
using System;
using pumpkin.display;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.TribeTest;

namespace BraleZo.ReversiD.Main.Controllers.TribeTest
{
	public class TribeTestViewController : AppViewController
	{
		private Action<int, TribeTestResult> mCompleteCallback;
		private TribeTestModel mTribeTest;
		
		private TestView mTest_mc;
		
		public TribeTestViewController(DisplayObjectContainer container, TribeTestModel tribeTest, Action<int, TribeTestResult> completeCallback) : base(container)
		{
			mCompleteCallback = completeCallback;
			mTribeTest = tribeTest;
		}
		
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			
			AddTestView();
			MainScene.Instance.HiddenBackground = false;
		}
		
		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
			
			RemoveTestView();
		}

		public override void Destroy()
		{
			RemoveTestView();
			
			mCompleteCallback = null;

			base.Destroy();
		}
		
		private void AddTestView()
		{
			mTest_mc = new TestView(mTribeTest.Questions, (bool isYes) => {
				mTribeTest.Answer(isYes);
				NextQuestion();
			}, () => {
				FirstPlayLogAPI firstPlayLogAPI = new FirstPlayLogAPI(UserManager.Instance.Session);
				// The skip is logged at the question being shown, and the navigation controller
				// stores this same number as the skip number.
				firstPlayLogAPI.SendWithTribeTestSkipQuestionNo(mTribeTest.CurrentNo);
				Complete(null);
			});
			mView_mc.addChild(mTest_mc);
		}
		
		private void RemoveTestView()
		{
			if (mTest_mc != null)
			{
				mTest_mc.Destroy();
				mView_mc.removeChild(mTest_mc);
			}
			mTest_mc = null;
		}
		
		private void NextQuestion()
		{
			// Ended is checked before Next, so the answer just recorded can finish the test.
			if (mTribeTest.Ended)
			{
				TribeTestResult result = mTribeTest.Result;
				Complete(result);
			}
			else
			{
				mTribeTest.Next();
				mTest_mc.Question(mTribeTest.CurrentNo);
			}
		}
		
		private void Complete(TribeTestResult result)
		{
			if (mCompleteCallback != null)
			{
				mCompleteCallback(mTribeTest.CurrentNo, result);
			}
		}
	}
}
