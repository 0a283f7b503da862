/*
 * Drives the asset bundle download screen. The constructor builds a progress view
 * (DownloadBarWithCommentView when isOpening is set) and positions a hint panel.
 * StartDownloadAssetBundles runs a coroutine that preloads bundles and reports progress, and the
 * progress view itself calls OnDownloadComplete, which unlocks the stage and invokes the success
 * callback. In the opening flow, preloading fills only the first 70% of the bar and the battle
 * warm-up steps fill the rest. The coroutine must be stopped before Destroy is called.
 */
using System;
using System.Collections;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Cache;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using UnityEngine;
using BraleZo.ReversiD.AssetBundles;

using FPSManager = BraleZo.ReversiD.Presentations.FPSManager;
using FPS = BraleZo.ReversiD.Presentations.FPS;

namespace BraleZo.ReversiD.Login.Controllers
{


	public class DownloadBundleViewController
	{

		// ----------------------------------------
		//  private properties
		// ----------------------------------------

		private Action mSucceedCallback;
		private Action<string, CacheErrorType> mFailureCallback;
		private DisplayObjectContainer mContainer_mc;
		private IProgressView mDownload_mc;
		private HintPalletView mHintPallete_mc;
		private bool mIsOpening;
		private IEnumerator mDownloadTask;
		
		public DownloadBundleViewController(DisplayObjectContainer container, bool hasBanners, bool isOpening,
		                                    Action succeedCallback, Action<string, CacheErrorType> failureCallback)
		{
			mIsOpening = isOpening;
			
			this.mContainer_mc = container;
			this.mSucceedCallback = succeedCallback;
			this.mFailureCallback = failureCallback;

			mDownload_mc = 
				isOpening ?
					new DownloadBarWithCommentView(isOpening, OnDownloadComplete) as IProgressView
				:
					new DownloadBarView(OnDownloadComplete)
				;

			mDownload_mc.ShowAt(mContainer_mc.stage);

			float value;
			mHintPallete_mc = new HintPalletView(HintType.ALL, 0);
			// Places the hint panel above the download bar and the optional banner strip. For
			// example, a hint height of 100, a bar height of 80, no banners and a STAGE_H of 1136
			// give y = 1136 - 180 = 956.
			value = mHintPallete_mc.height + (hasBanners ? 246f * LayoutUtils.SCALE_X : 0f) + mDownload_mc.height;
			mHintPallete_mc.y = LayoutUtils.STAGE_H - value;
		}

		public bool IsOpening
		{
			get {
				return this.mIsOpening;
			}
		}
		
		// 破棄する
		// 呼ぶ前に必ずStopDownloadAssetBundles()を呼んでおくこと
		public void Destroy()
		{
			mDownload_mc.Destroy();
			mHintPallete_mc.Destroy();
			// The callbacks are replaced with no-ops rather than set to null, so a completion or
			// error that arrives after destruction does nothing instead of throwing.
			mSucceedCallback = (() => {});
			mFailureCallback = ((_,__) => {});

			mContainer_mc = null;
		}

		// バンドルのダウンロードと進捗状況表示を開始する
		public void StartDownloadAssetBundles()
		{
			mDownloadTask = DownloadAssetBundlesRoutine();
			UnityUtils.StartCoroutine(mDownloadTask);
		}
		
		// バンドルのダウンロードと進捗状況表示を止める
		public void StopDownloadAssetBundles()
		{
			// Does nothing if the download was never started.
			if (mDownloadTask != null)
			{
				UnityUtils.StopCoroutine(mDownloadTask);
			}
		}

		public float DonwloadPlateHeight
		{
			get
			{
				return mDownload_mc.height;
			}
		}

		// ----------------------------------------
		//  private methods
		// ----------------------------------------
		
		private IEnumerator DownloadAssetBundlesRoutine()
		{
			yield return new WaitForSeconds(0.5f);

			FPSManager.ChangeFPS(FPS.HIGH);

			// The tips are loaded and the hint panel shown only outside the opening flow.
			if (!mIsOpening)
			{
				AssetBundleLoadAssetOperation loadOperation = AssetBundleUtils.LoadTips();
				while (loadOperation.keepWaiting)
				{
					yield return null;
				}
				mHintPallete_mc.ShowAt(loadOperation.GetAsset<TextAsset>(), mContainer_mc.stage);
			}

			yield return AssetBundlePreloader.Preload(
				mIsOpening,
				(percent) => {
					// In the opening flow, preload progress is mapped onto 0 to 0.7 (for example,
					// 50% becomes 0.35), which leaves 0.72 to 1 for the warm-up steps below.
					if (mIsOpening) {
						percent *= 0.7f;
					}
					Progress(percent);
				},
				OnDownloadError
				);

			// Runs only after Preload returns, and records the cached bundle versions.
			AssetBundleCacheManager.SaveAssetBundleCacheVersions();

			if (mIsOpening)
			{
				// Runs each step in order and moves the bar forward after every step, so it
				// reaches 1 only when the last battle warm-up has finished.
				yield return Routine2.Serial(
					Routine2.Func(()=>MainBattleBridge.SetFirstPlayInfo()),
					Routine2.Func(()=>Progress(0.72f)),
					MainBattleBridge.GetGameBoardDef(this.mContainer_mc.stage),
					Routine2.Func(()=>Progress(0.74f)),
					BattleWarmup.InitializeSwfBundles_OpeningBattle(),
					Routine2.Func(()=>Progress(0.76f)),
					BattleWarmup.InitializeSwfBundles_PreBattleCommon(),
					Routine2.Func(()=>Progress(0.86f)),
					BattleWarmup.InitializeSwfBundles_BattleCommon(),
					Routine2.Func(()=>Progress(1f)));
			}
		}

		private void Progress(float percent)
		{
			if (mDownload_mc != null)
			{
				mDownload_mc.Progress = percent;
			}
		}

		private void OnDownloadError(string error, CacheErrorType cacheErrorType)
		{
			FPSManager.ChangeFPS(FPS.LOW);
			UnlockStage();
			mFailureCallback.Invoke(error, cacheErrorType);
		}

		private void OnDownloadComplete(IProgressView downloadBarView)
		{
			FPSManager.ChangeFPS(FPS.LOW);
			UnlockStage();
			mSucceedCallback.Invoke();
		}
		
		private void LockStage()
		{
			if (mContainer_mc != null)
			{
				ApplicationUtils.LockStage(mContainer_mc.stage, true, true, false);
			}
		}
		
		private void UnlockStage()
		{
			if (mContainer_mc != null)
			{
				ApplicationUtils.UnlockStage(mContainer_mc.stage);
			}
		}
		
	}
	
}
