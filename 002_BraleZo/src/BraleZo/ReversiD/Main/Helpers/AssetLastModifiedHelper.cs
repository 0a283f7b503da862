/*
 * Decides, once first play is complete, whether asset bundles must be downloaded again, and
 * reports the answer through a callback. Check chains coroutine steps in order: fetch the server's
 * asset timestamps, refresh static data and board JSON when the server's asset timestamp is newer
 * than the stored one, then compare the new bundle version and card asset timestamp against
 * snapshots taken just before the refresh. All state is held in static fields, so only one check
 * runs at a time. Result stops the running task and hands the outcome to the stored callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Helpers
{
    /// <summary>
    /// アセット最終更新日時ヘルパー
    /// </summary>
    public static class AssetLastModifiedHelper
    {
        //------------------------------------------------------
        // ■定義
        //------------------------------------------------------
        /// <summary>
        /// エラー値
        /// </summary>
        const double ERROR_VALUE = 0.0;
        
        //------------------------------------------------------
        // ■プロパティ
        //------------------------------------------------------
        /// <summary>
        /// アセット最終更新日
        /// </summary>
        static double mAssetLastModified = 0.0;

        /// <summary>
        /// カードアセット最終更新日
        /// </summary>
        static double mCardAssetLastModified = 0.0;
        
        /// <summary>
        /// 前回のカードアセット最終更新日
        /// </summary>
        static double mPrevCardAssetLastModified = 0.0;
        
        /// <summary>
        /// 前回のアセットバンドルバージョン
        /// </summary>
        static string mPrevAssetBundleVersion = null; 
        
        /// <summary>
        /// タスク
        /// </summary>
        static Routine mTask = null;
        
        /// <summary>
        /// 結果コールバック
        /// </summary>
        static Action<bool> mResultCallback = null;
        
        //------------------------------------------------------
        // ■メソッド
        //------------------------------------------------------
        /// <summary>
        /// 確認
        /// </summary>
        public static void Check(Action<bool> resultCallback)
        {
            // Before first play is complete, the answer is false at once and nothing is fetched.
            if (!FirstPlayHelper.Completed)
            {
                resultCallback(false);
                return;
            }
            // While a check is running, a new call returns without ever calling its own callback;
            // only the first caller's callback is kept.
            if (mTask != null)
            {
                return;
            }
            mResultCallback = resultCallback;
            mTask = Routine.Serial(
                RetrieveAssetUpdate(),
                Routine.Func(() =>
                {
                    // The value is 0.0 both after an API error and when the key is absent (the
                    // parse default), so both cases count as failure and report false.
                    if (mAssetLastModified == ERROR_VALUE)
                    {
                        Debug.LogError("アセット更新を確認 - 失敗\n");
                        Result(false);
                        return;
                    }
                    // Example: a server asset_last_modified of 200 against a stored 150 goes on to
                    // the update steps; 150 against 150 ends with false and no download.
                    if (!RequiredStaticDataUpdate)
                    {
                        Result(false);
                        return;
                    }
                }),
                UpdateStaticData(),
                UpdateBoardJSONIfRequired(),
                Routine.Func(() =>
                {
                    // This runs only after UpdateStaticData has replaced the stored values, so it
                    // compares the new data with the snapshots taken before the replacement.
                    var requiredUpdate = RequiredAssetBundleDownload;
                    if (requiredUpdate)
                    {
                        Debug.Log("<color=lime>アセットバンドルのダウンロードが必要</color>\n");
                    } else
                    {
                        Debug.Log("<color=lime>アセットバンドルのダウンロードが不要</color>\n");
                    }
                    Result(requiredUpdate);
                }));
            UnityUtils.StartCoroutine(mTask);
        }
        
        /// <summary>
        /// 結果
        /// </summary>
        private static void Result(bool requiredUpdate)
        {
            // mTask is stopped and cleared before the callback runs, and the callback reference is
            // dropped afterwards, so a finished check does not call it again.
            StopTask();
            if (mResultCallback != null)
            {
                mResultCallback(requiredUpdate);
            }
            mResultCallback = null;
        }
        
        /// <summary>
        /// タスクの停止
        /// </summary>
        private static void StopTask()
        {
            UnityUtils.StopCoroutine(mTask);
            mTask = null;
        }
        
        /// <summary>
        /// アセットの更新
        /// </summary>
        private static IEnumerator RetrieveAssetUpdate()
        {
            bool retrieving = true;
            var apiCache = new GetAssetUpdateAPICache();
            apiCache.Retrieve(
                (JSONNode node) =>
                {
                    mAssetLastModified = AppModel.ParseJSONValue<double>(node, "asset_last_modified", 0.0);
                    mCardAssetLastModified = AppModel.ParseJSONValue<double>(node, "card_asset_last_modified", 0.0);
                    retrieving = false;
                },
                (APIError apiError) =>
                {
                    // エラー時
                    mAssetLastModified = 0.0;
                    // Resetting both to 0.0 makes Check see ERROR_VALUE and report failure.
                    mCardAssetLastModified = 0.0;
                    retrieving = false;
                });
            // Either callback clears the flag; until then the coroutine yields one frame at a
            // time.
            while (retrieving)
            {
                yield return null;
            }
        }
        
        /// <summary>
        /// スタティックデータの更新
        /// </summary>
        private static IEnumerator UpdateStaticData()
        {
            Debug.Log("<color=lime>スタティックデータを更新</color>\n");
            APICacheTable.Unset("GET_ASSET_UPDATE");
            // The old bundle version and card timestamp are copied before RegisterStaticData
            // overwrites them, and RequiredAssetBundleDownload compares against these copies.
            mPrevAssetBundleVersion = StaticData.Instance.AssetBundleVersion;
            mPrevCardAssetLastModified = StaticData.Instance.CardAssetLastModified;
            bool retrieving = true;
            var api = new GetStaticDataAPI();
            api.RegisterCallback(
                (AppAPI sender, JSONNode node) =>
                {
                    StaticData.Instance.RegisterStaticData(node);
                    retrieving = false;
                },
                (AppAPI sender, APIError apiError) =>
                {
                    // On failure nothing is registered and the sequence still moves on, so the
                    // final comparison sees the unchanged stored version.
                    retrieving = false;
                });
            api.Send();
            while (retrieving)
            {
                yield return null;
            }
        }
        
        /// <summary>
        /// ボードJSONの更新
        /// </summary>
        private static IEnumerator UpdateBoardJSONIfRequired()
        {
            bool waiting = true;
            BattleBoardJSON.RetrieveJSONIfRequired(
                (string error) =>
                {
                    // The error text is ignored; the sequence continues whether or not the board
                    // JSON was fetched.
                    waiting = false;
                });
            while (waiting)
            {
                yield return null;
            }
        }
        
        /// <summary>
        /// スタティックデータの更新が必要かどうか
        /// </summary>
        private static bool RequiredStaticDataUpdate
        {
            get
            {
                // The comparison is strict: an equal timestamp means no update.
                return (mAssetLastModified > StaticData.Instance.AssetLastModified);
            }
        }
        
        /// <summary>
        /// アセットバンドルのダウンロードが必要かどうか
        /// </summary>
        private static bool RequiredAssetBundleDownload
        {
            get
            {
                // Example: card timestamps of 100 before and 120 from the server require a
                // download even when the bundle version is unchanged; a changed version alone is
                // also enough.
                return ((StaticData.Instance.AssetBundleVersion != mPrevAssetBundleVersion)
                        ||
                        (mCardAssetLastModified > mPrevCardAssetLastModified));
            }
        }
    }
}
