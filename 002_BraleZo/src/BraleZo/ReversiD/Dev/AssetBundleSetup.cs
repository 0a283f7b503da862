/*
 * Runs the game's startup sequence as one coroutine, with each step waiting on the one before it.
 * It sets the frame rate, keeps the root object of an additively loaded "AssetManagers" scene, and
 * prepares the bundle cache, download location, variant and embedded assets. It then initializes
 * the bundle manager, audio and the audio project download, and finally the material manager. Once
 * any awaited step reports an error, the later steps are skipped and the error is logged. isDone
 * becomes true only when every step succeeds.
 */
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Cache;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BraleZo.ReversiD.Dev
{
    public class AssetBundleSetup
    {
        /// <summary>
        /// Set false at the start of Setup, so callers that poll it see a rerun as not finished.
        /// </summary>
        public static bool isDone { get; private set; }
        public static IEnumerator Setup()
        {
            isDone = false;
            string error = null;
            
            Application.targetFrameRate = 60;
            
            yield return SetupAssetManagers();

            yield return AssetBundleCacheManager.Initialize();
            
            AssetBundleManager.SetAssetBundleBaseDownloadingURL("http://assets.example/assets5_dev2/");
            AssetBundleManager.ActiveVariants = new string[] { "dxt5" };
            yield return AssetBundleManager.InitializeForEmbedAssets();
            
            // AssetBundle init
            AssetBundleLoadAssetOperation request = AssetBundleManager.Initialize(null);
            yield return request;
            // A non-null error here skips audio and material setup.
            error = request.error;
            if (error == null)
            {
                // Audio init
                yield return AudioManager.Initialize();
                
                AudioSetupProjectOperation downloadProjectRequest = AudioManager.SetupDownloadProjectAsync();
                yield return downloadProjectRequest;
                error = downloadProjectRequest.error;
                if (error == null)
                {
                    MaterialManager.Initialize();
                }
            }

            if (error == null)
            {
                isDone = true;
            }
            else
            {
                Debug.LogError(error);
            }
        }

        static IEnumerator SetupAssetManagers()
        {
            string sceneName = "AssetManagers";
            yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            Scene loadedScene = SceneManager.GetSceneByName(sceneName);
            // Only the first root object of the scene is kept, so the scene needs its managers
            // under a single root.
            GameObject root = loadedScene.GetRootGameObjects()[0];

            // Must run before the unload so that root survives when the scene is unloaded.
            Object.DontDestroyOnLoad(root);
            SceneManager.UnloadScene(sceneName);
            yield return null;
        }
    }
}
