/*
 * Lets the player pick a starting tribe from the test results, with the recommended result, or a
 * random one, preselected. The view's selection callback either reports a null deck straight to
 * the owner or opens a confirmation alert. A positive answer sends the choice through
 * FirstPlayLogAPI, and the card array in the response becomes the first deck passed to the
 * callback. The view stays locked while an alert, a reference card detail or a request is pending,
 * and is unlocked on cancel or error.
 */
using System;
using System.Collections.Generic;
using pumpkin.display;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.TribeTest;

namespace BraleZo.ReversiD.Main.Controllers.TribeTest
{
	public class SelectTribeViewController : AppViewController
	{
		private Action<ICardDeck> mCompleteCallback;
		private List<TribeTestResult> mResultList;
		private TribeTestResult mSelectedResult;
		private TribeTestResult mRecommendedResult;
		private int mSkipQuestionNo;

		private SelectTribeView mSelectTribe_mc;
		private CharacterView mCharacter_mc;
		
		public SelectTribeViewController(DisplayObjectContainer container, Main.Views.CharacterView character_mc, List<TribeTestResult> results, TribeTestResult recommendedResult, int skipQuestionNo, Action<ICardDeck> callback) : base(container)
		{
			mCharacter_mc = character_mc;
			mResultList = results;
			mRecommendedResult = recommendedResult;
			mSelectedResult = mRecommendedResult;
			// With no recommendation, a random result is preselected. Random.Range with int
			// arguments excludes the upper bound, so with 4 results the index is 0 to 3. An empty
			// list makes the index access throw.
			if (mSelectedResult == null)
			{
				int random = UnityEngine.Random.Range(0, mResultList.Count);
				mSelectedResult = mResultList[random];
			}

			mSkipQuestionNo = skipQuestionNo;

			mCompleteCallback = callback;
		}
		
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			AddSelectView();
		}
		
		public override void Disappear(bool animated)
		{
			base.Disappear(animated);

			RemoveSelectView();
		}

		public override void Destroy()
		{
			RemoveSelectView();

			mCompleteCallback = null;

			base.Destroy();
		}

		/// <summary>
		/// Called by the navigation controller once asset downloads finish. The call is ignored
		/// while no view exists.
		/// </summary>
		public void EnableOKButton()
		{
			if (mSelectTribe_mc != null)
			{
				mSelectTribe_mc.EnabledOkButton = true;
			}
		}
		
		private void AddSelectView()
		{
			RemoveSelectView();
            // Talk is enabled for values of 0 or less. The navigation controller passes -1 when
            // the test produced a recommendation.
            bool enabledTalk = mSkipQuestionNo <= 0;

            mSelectTribe_mc = new SelectTribeView(
                enabledTalk,
                mCharacter_mc, 
				mResultList,
				mSelectedResult,
				(TribeTestResult selectedResult) => {

				mSelectedResult = selectedResult;

				// A null selection skips confirmation and reports a null deck, which the
				// navigation controller answers by restarting the test.
				if (selectedResult == null)
				{
					Complete(null);
				}
				else
				{
					Confirm();
				}
			},
			(UIButton sender) => {
				mSelectTribe_mc.Lock(true);
				// The tapped button's asset name chooses the reference card, and the view stays
				// locked until the detail's close callback runs.
				PresentReferenceCardDetail(sender.Asset.name, () => {
					mSelectTribe_mc.Lock(false);
				});
			});
			mView_mc.addChild(mSelectTribe_mc);
		}
		
		private void RemoveSelectView()
		{
			if (mSelectTribe_mc != null)
			{
				mSelectTribe_mc.Destroy();
				mView_mc.removeChild(mSelectTribe_mc);
			}
			mSelectTribe_mc = null;
		}
		
		private void Confirm()
		{
			mSelectTribe_mc.Lock(true);
			
			string title = "キャラ決定";
			string message = mSelectedResult.Name + "を\n最初の仲間にしますか?";
			Alert.Create(CameraHelper.AlertLayer, title, message, null, null, 
				(IAlert alert, int index) => {
					if (alert.IsSelectPositive)
					{
						RegisterTribe();
					}
					else
					{
						mSelectTribe_mc.Lock(false);
					}
				}, "sfx_sys005");
		}
		
		private void RegisterTribe()
		{
			MainScene.Instance.Lock(true);
			FirstPlayLogAPI firstPlayLogAPI = new FirstPlayLogAPI(UserManager.Instance.Session);
			firstPlayLogAPI.RegisterCallback((AppAPI sender, SimpleJSON.JSONNode node) => {
				MainScene.Instance.Unlock();
				CardDeckModel deck = CardDeckModel.CreateFirstPlay(node["card"].AsArray);
				Complete(deck);
			
			},(AppAPI sender, APIError error) => {
				MainScene.Instance.Unlock();
				// On failure the view is unlocked only after the error alert is closed, so the
				// player can confirm again.
				AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, error, (alert, index) => {
					mSelectTribe_mc.Lock(false);
				}, "閉じる");
			});
			// Sends 0 as the recommended Id when the test gave no recommendation.
			firstPlayLogAPI.SendWithTribeTestEnd((mRecommendedResult != null) ? mRecommendedResult.Id : 0, mSelectedResult.Id, mSkipQuestionNo);
		}
		
		private void Complete(ICardDeck deck)
		{
			if (mCompleteCallback != null)
			{
				mCompleteCallback(deck);
			}
		}
	}
}
