/*
 * Runs cache-clearing flows as coroutines over a display Stage. StartClearAll asks for
 * confirmation twice, then deletes the API card cache, the asset bundle caches, nonessential
 * prefs, battle snapshots and the audio versions file. StartClearUnusedAssets asks once, then
 * removes unused bundles while a progress view shows how far it has got. Both wait for the alert
 * callbacks by checking local flags once per frame, and lock the stage only while the clearing
 * work runs.
 */
using System;
using System.Collections;

using UnityEngine;

using pumpkin.display;
using pumpkin.events;

using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Cache;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Prefs;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Cache {
    
    public static class CacheClearController {

        private const int mDepth = int.MaxValue;

		/// <summary>
		/// One shared 0.1-second wait, reused by every delay yield in both flows.
		/// </summary>
		private static WaitForSeconds mDelay = new WaitForSeconds(0.1f);

		#region Public Methods

		public static IEnumerator StartClearAll(Stage container)
		{
			bool doCacheClear = false;

			bool isCacheClearAlertFinished = false;
			// Unlocks the stage before showing the alert so the alert's buttons can receive input.
			ApplicationUtils.UnlockStage(container);

			AlertsFactory.CreateClearCache(container, false, (alert, index) => 
			{
				isCacheClearAlertFinished = true;
				doCacheClear = alert.IsSelectPositive;
			});

			while (!isCacheClearAlertFinished)
			{
				yield return null;
			}

			// Deletion happens only if both the first alert and the second one (created with true)
			// get a positive answer; any negative answer skips straight to the final unlock.
			if (doCacheClear)
			{
				isCacheClearAlertFinished = false;
				doCacheClear = false;

				AlertsFactory.CreateClearCache(container, true, (alert, index) =>
				{
					isCacheClearAlertFinished = true;
					doCacheClear = alert.IsSelectPositive;
				});

				while (!isCacheClearAlertFinished) 
				{
					yield return null;
				}

				if (doCacheClear)
				{
					ApplicationUtils.LockStage(container, true, true, false);
					yield return mDelay;

					APICardCache.DeleteCacheFile();
					Caching.CleanCache();
					AssetBundleCacheManager.CleanCache();
					UserPrefs.DeleteUnimpotantPrefs();
					BattleSnapShoot.DeleteQuestSnapShoot();
					BattleSnapShoot.DeletePvPSnapShoot();
					AudioManager.DeleteVersionsFile();

					yield return mDelay;
				}
			}

			ApplicationUtils.UnlockStage(container);
		}

		public static IEnumerator StartClearUnusedAssets(Stage container)
		{
			bool waiting = true;
			bool doCacheClear = false;
			
			AlertsFactory.CreateClearCacheUnused (container, (alert, index) => {
				waiting = false;
				doCacheClear = alert.IsSelectPositive;
			});

			while (waiting) {
				yield return null;
			}
				
			if (doCacheClear) {
				ApplicationUtils.LockStage(container, true, true, false);
				
				CacheRemovingView removingView_mc = new CacheRemovingView ();
				container.addChildAt (removingView_mc, mDepth);
				yield return mDelay;

				// Runs the unused-cache cleanup as a nested coroutine and passes each progress
				// value it reports to the removing view.
				yield return UnityUtils.StartCoroutine(AssetBundleCacheManager.CleanUnusedCache((progress) =>{
					removingView_mc.Progress = progress;
				}));

				yield return mDelay;

				removingView_mc.Destroy ();
				container.removeChild (removingView_mc);

				ApplicationUtils.UnlockStage(container);
			}
		}
		#endregion
	}
}
