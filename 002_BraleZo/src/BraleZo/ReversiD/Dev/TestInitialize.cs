/*
 * Brings a development session to a ready state. The constructor applies TestSettings, and Ready
 * prepares the screen layout, then runs ReadyRoutine as a coroutine. ReadyRoutine yields each
 * setup step in turn and calls the supplied callback at the end. Because each step is yielded,
 * embedded bundles and essential SWFs are loaded before static data and board JSON are fetched,
 * and the remote bundle manager is initialized after its base URL is set.
 */
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Cache;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using UnityEngine.SceneManagement;
using SimpleJSON;
using System;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.Dev
{
    public class TestInitialize
    {
        public TestInitialize()
        {
            TestSettings.SetUp();
        }

        public void Ready( Action readyComplete )
        {
            LayoutUtils.InitScreenResolution();
            LayoutUtils.SetUp();
            // ReadyRoutine is started through UnityUtils.StartCoroutine because this class is not
            // a MonoBehaviour and has no StartCoroutine of its own.
            var routine = ReadyRoutine(readyComplete);

            UnityUtils.StartCoroutine( routine );
        }

        public IEnumerator ReadyRoutine( Action readyComplete )
        {
            var activeVariants = new string[] { "dxt5" };
            // Variants are set before any bundle manager initializes. LoadAllSwfs later filters
            // bundle names by ActiveVariants[0], which is this single entry.
            AssetBundleManager.ActiveVariants = activeVariants;

            yield return SetupAssetManagers();
            yield return AssetBundleCacheManager.Initialize();

            yield return AssetBundleManager.InitializeForEmbedAssets();
            yield return LoadEssentialSwfs();

            yield return RetrieveStaticData();
            yield return RetrieveBattleBoardJSON();

            string url = "http://192.168.11.9:7888/";
            AssetBundleManager.SetAssetBundleBaseDownloadingURL( url );
            
            yield return AssetBundleManager.Initialize();
            
            MaterialManager.Initialize();

            yield return LoadAllSwfs();

            // The callback runs even if the static-data request failed, because the failure
            // handler only logs and marks the wait done.
            readyComplete();
        }

        private IEnumerator SetupAssetManagers()
        {
            string sceneName = "AssetManagers";
            yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            Scene loadedScene = SceneManager.GetSceneByName(sceneName);
            // The first root object of the additively loaded scene is marked DontDestroyOnLoad, so
            // it outlives the unload on the next line. This requires the scene to have at least
            // one root object.
            GameObject root = loadedScene.GetRootGameObjects()[0];
            GameObject.DontDestroyOnLoad(root);
            SceneManager.UnloadScene(sceneName);
        }

        private static IEnumerator LoadEssentialSwfs()
        {
            yield return LinkageSWF.LoadSwfs(
                LinkageSWF.EMBED_ASSETS,
                LinkageSWF.EMBED_ALERT,
                LinkageSWF.EMBED_DOWNLOAD_HINT
            );
        }

        private static IEnumerator SetupAudio()
        {
            yield return AudioManager.Initialize();

            var downloadProjectRequest = AudioManager.SetupDownloadProjectAsync();
            yield return downloadProjectRequest;
        }

        private static IEnumerator LoadAllSwfs()
        {
            // Each audio bank and each filtered bundle name is entered with the value false.
            // Yielding the AssetBundlePreloadOperation built from both dictionaries waits for that
            // operation to finish.
            var audioBankPreloadSettings = new System.Collections.Generic.Dictionary<string, bool>();

            AudioBankType[] banks = {
            AudioBankType.EMBED_GLOBAL
            };
            foreach (AudioBankType audioBank in banks)
            {
                audioBankPreloadSettings[audioBank.ToString()] = false;
            }

            var assetBundlePreloadSettings = new System.Collections.Generic.Dictionary<string, bool>();

            string[][] bunldeRequirements = {
                new string[] { "swf", "common" },
                new string[] { "swf", "embed" },
                new string[] { "swf", "main" }
            };
            var filteredBundleNames = AssetBundleUtils.GetFilteredAssetBundleNames(
                false,
                AssetBundleManager.ActiveVariants[0],
                bunldeRequirements
            );
            foreach (var assetBundleName in filteredBundleNames)
            {
                assetBundlePreloadSettings[assetBundleName] = false;
            }

            var request = new AssetBundlePreloadOperation(
                audioBankPreloadSettings,
                assetBundlePreloadSettings);

            yield return request;
        }

        private IEnumerator RetrieveStaticData()
        {
            bool isDone = false;

            var api = new GetStaticDataAPI();

            // Waits for either the success or the failure callback.
            api.RegisterCallback((sender, node) =>
            {
                StaticData.Instance.RegisterStaticData(node);
                isDone = true;
            },
            ((sender, APIError) =>
            {
                Debug.LogError(APIError);
                isDone = true;
            }));
            api.Send();

            // The loop yields one frame at a time until a callback sets isDone. If neither
            // callback is ever invoked, the routine never completes.
            while (!isDone)
            {
                yield return null;
            }
        }

        private IEnumerator RetrieveBattleBoardJSON()
        {
            bool isDone = false;

            // Any completion ends the wait, including one that reports an error message; the
            // message itself is not inspected.
            BattleBoardJSON.RetrieveJSONIfRequired((errorMessage) =>
            {
                isDone = true;
            });

            while (!isDone)
            {
                yield return null;
            }
        }
    }
}
