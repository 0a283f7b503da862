/*
 * Runs the first-play tribe test as a stack of screens: intro, question test, an optional
 * recommendation, then tribe selection, ending by handing the resulting deck to the owner's
 * callback. Each step is pushed from the previous step's completion callback, and the steps share
 * mTribeTest, mResult and mSkipQuestionNo. Asset bundle preloading starts in the constructor and
 * runs alongside the flow. Its bar appears once the test begins, and selection's OK button is
 * enabled only when the download is done, whichever of the two happens first. Download failures
 * show an alert whose button rebuilds the bar and restarts preloading.
 */
using System;
using System.Collections;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Cache;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Logger;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;

namespace BraleZo.ReversiD.Main.Controllers.TribeTest
{
	public class TribeTestNavigationController : AppNavigationController
	{
		private Action<ICardDeck> mCompleteCallback;
		private TribeTestModel mTribeTest;
		private TribeTestResult mResult;
		private int mSkipQuestionNo;
		
		private DownloadBarWithCommentView mDownload_mc;
		private SelectTribeViewController mSelectTribeViewController;
		private IEnumerator mDownloadTask;
		private bool mIsDownloadComplete;
		private ICardDeck mSelectedDeck;

		public TribeTestNavigationController(DisplayObjectContainer container, Action<ICardDeck> completeCallback) : base(container)
		{
			mCompleteCallback = completeCallback;

			AddDownloadView();
			StartDownloadAssetBundles();
		}
		
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			// The stack is built only when it is empty, so appearing again after the flow has
			// started keeps the current step.
			if (IsEmptyViewController)
			{
				MainScene.Instance.Lock(true);
				UnityUtils.StartCoroutine(Routine.Serial(
					AssetOperationManager.WaitForOperation(AudioUtils.LoadBank(AudioBankType.EMBED_DIAGNOSIS)),
					LoadSwfBundles(
						LinkageSWF.TRIBE_TEST,
						LinkageSWF.MAIN_NUMBERS,
						LinkageSWF.MAIN_PIECE,
						LinkageSWF.CARD_DETAIL,
						LinkageSWF.CARD_DETAIL_BG,
						LinkageSWF.COMMON_ICON,
						LinkageSWF.COMMON_SKILL_ICON
					),
					Routine.Func(() => {
						MainScene.Instance.Unlock();
						
						// A blank AppViewController is pushed first, so it sits beneath the intro
						// and every later step.
						PushViewController(new AppViewController(ContentView));
						
						PushViewController(new TribeTestIntroViewController(ContentView, () => {

							PushTestViewController();

						}));
					})
				));
			}
		}
		
		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
		}
		
		public override void Destroy()
		{
			// Releases the audio bank loaded in Appear and stops preloading alongside removing the
			// bar.
			AudioUtils.UnloadBank(AudioBankType.EMBED_DIAGNOSIS);

			RemoveDownloadView();
			StopDownloadAssetBundles();

			mSelectTribeViewController = null;
			
			base.Destroy();
		}
		
		private void PushTestViewController()
		{
			// Each run starts from a new TribeTestModel and a cleared outcome, so a retake does
			// not carry earlier answers.
			mTribeTest = new TribeTestModel();
			mResult = null;
			mSkipQuestionNo = 0;
			
			TribeTestViewController testViewController = null;
			testViewController = new TribeTestViewController(
					ContentView, mTribeTest, 
					(int skipNo, TribeTestResult result) => {

						mResult = result;
						// A null result means the player skipped, so selection opens directly and
						// receives the question number at which the skip happened. Otherwise -1 is
						// stored, which SelectTribeViewController treats as talk enabled, and the
						// recommendation screen comes first.
						if (mResult == null)
						{
							mSkipQuestionNo = skipNo;
							PushSelectTribeViewController(null);
						}
						else
						{
							mSkipQuestionNo = -1;
							PushRecommendViewController();
						}
					});
			PushViewController(testViewController);
			
			// The download bar is first put on screen here, when the test begins.
			mDownload_mc.ShowAt(mView_mc);
		}
		
		private void PushRecommendViewController()
		{
			RecommendViewController recommendViewController = null;
			recommendViewController = new RecommendViewController(ContentView, mResult, (character_mc) => {
				
				PushSelectTribeViewController(character_mc);
			});
			PushViewController(recommendViewController);
		}
		
		private void PushSelectTribeViewController(Views.CharacterView character_mc)
		{
			mSelectTribeViewController = new SelectTribeViewController(ContentView, character_mc, mTribeTest.Results, mResult, mSkipQuestionNo, (ICardDeck deck) => {
				
				if (deck == null)
				{
					RetryTest();
				}
				else
				{
					mSelectedDeck = deck;
					CompleteAll();
				}
			});
			PushViewController(mSelectTribeViewController);

			// Covers the case where the download finished before this screen existed.
			// OnDownloadComplete covers the opposite order.
			if (mIsDownloadComplete)
			{
				mSelectTribeViewController.EnableOKButton();
			}
		}

		private void CompleteAll()
		{
			if (mCompleteCallback != null)
			{
				// The deck built in SelectTribeViewController is forwarded to the callback.
				mCompleteCallback(mSelectedDeck);
			}
		}
		
		private void RetryTest()
		{
			PopToTopViewController();
			PushTestViewController();
		}

		private void StartDownloadAssetBundles()
		{
			mDownloadTask = AssetBundlePreloader.Preload(false, OnDownloadProgress, OnDownloadFailure);
			UnityUtils.StartCoroutine(mDownloadTask);
		}

		private void StopDownloadAssetBundles()
		{
			if (mDownloadTask != null)
			{
				UnityUtils.StopCoroutine(mDownloadTask);
			}
		}

		private void AddDownloadView()
		{
			// Completion is reported by this bar view rather than by the preloader. The flag is
			// reset here because OnRetry recreates the bar.
			mDownload_mc = new DownloadBarWithCommentView(false, OnDownloadComplete);
			mDownload_mc.Progress = 0;
			mIsDownloadComplete = false;
		}

		private void RemoveDownloadView()
		{
			if (mDownload_mc != null)
			{
				mDownload_mc.Destroy();
				mDownload_mc = null;
			}
		}

		private void OnDownloadProgress(float progress)
		{
			mDownload_mc.Progress = progress;
		}

		private void OnDownloadComplete(IProgressView downloadBarView)
		{
			mIsDownloadComplete = true;
			AdLogger.SendCompleteDownloadBundle();

			if (mSelectTribeViewController != null)
			{
				mSelectTribeViewController.EnableOKButton();
			}
		}

		private void OnDownloadFailure(string error, CacheErrorType cacheErrorType)
		{
			// Stops the failed preload before alerting. The button of either alert leads to
			// OnRetry.
			StopDownloadAssetBundles();

			if (cacheErrorType == CacheErrorType.AUDIOBANK_STATUS)
			{
				AlertsFactory.CreateAudioBankStatusError(CameraHelper.AlertLayer, error, (IAlert sender, int index) =>
					{
					OnRetry();
					});
			}
			else
			{
				AlertsFactory.CreateAssetBundleError(CameraHelper.AlertLayer, 0, 0, (IAlert sender, int index) =>
					{
						OnRetry();
					});
			}
		}

		private void OnRetry()
		{
			// Replaces the bar with a fresh one at progress 0 and shows it at once, unlike the
			// first run, which waits for the test to begin. It then starts preloading again.
			RemoveDownloadView();
			AddDownloadView();
			mDownload_mc.ShowAt(mView_mc);
			StartDownloadAssetBundles();
		}
	}
}
