/*
 * Preloads every asset bundle listed in AssetsVersions in the background and republishes its
 * progress through static events. Start runs a coroutine that executes PreloadAll and then
 * Complete in series, so Complete only runs after the preload enumerator finishes. Each progress
 * report goes through the Progress setter, which raises ProgressEvent. Completed is derived from
 * Progress reaching 1, and Pause and Restart forward to the bulk-load controls of
 * AssetBundleUtils.
 */
using SimpleJSON;
using TouchScript;
using BraleZo.ReversiD;
using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BraleZo.ReversiD.Main.Helpers
{
    public static class AssetBundleBackgroundLoader
    {
        private static float mProgress = 0f;
        /// <summary>
        /// Guards Start and is never cleared, so every later call returns at once, even after
        /// loading completes.
        /// </summary>
        private static bool mStarted = false;

        /// <summary>
        /// Both events start with an empty handler, so they can be raised without a null check even
        /// when nobody subscribed.
        /// </summary>
        public static event EventHandler<EventArgs> CompleteEvent = (object sender, EventArgs args) => {};
        public static event EventHandler<EventArgs> ProgressEvent = (object sender, EventArgs args) => {};

        public static void Start()
        {
            if (mStarted) {
                return;
            }

            mStarted = true;

            UnityUtils.StartCoroutine(
                Routine.Serial
                (     
                      AssetBundleUtils.PreloadAll
                      (
                          AssetsVersions.Instance.All,
                          percent => 
                          {
                              // Assigning through the property rather than the field makes every
                              // reported percent also raise ProgressEvent.
                              Progress = percent;
                          },
                          e => {}
                      )
                    , Complete()
                )
            );
        }

        /// <summary>
        /// 進捗率を取得
        /// </summary>
        public static float Progress 
        {
            get 
            {
                return mProgress;
            }
            set 
            {
                mProgress = value;
                // The sender is null because the class is static and has no instance to pass.
                ProgressEvent(null, new EventArgs()); // イベント通知
            }
        }

        /// <summary>
        /// ロード完了を返す
        /// </summary>
        public static bool Completed 
        {
            get
            {
                // Becomes true either when a progress report reaches 1 or when Complete forces it.
                return Progress >= 1f;
            }
        }

        public static void Pause()
        {
            Debug.LogWarning("AssetBundleUtils.BulkLoadPause");
            AssetBundleUtils.BulkLoadPause();
        }

        public static void Restart()
        {
            Debug.LogWarning("AssetBundleUtils.BulkLoadRestart");
            AssetBundleUtils.BulkLoadRestart();
        }
 
        /// <summary>
        /// ダウンロードが完了したらイベント発火
        /// </summary>
        private static IEnumerator Complete()
        {
            // Forces 1 even if the last reported percent was lower, so Completed is already true
            // when CompleteEvent handlers run.
            Progress = 1f;

            Debug.LogWarning("AssetBundleBackgroundLoader.Complete.");
            CompleteEvent(null, new EventArgs()); // イベント通知
            yield return null;
        }
    }
}
