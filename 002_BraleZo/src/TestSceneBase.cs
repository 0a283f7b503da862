/*
 * Base MonoBehaviour for test scenes. Subclasses yield Setup, which lowers the frame rate and
 * initializes the 2D camera and embedded battle resources. It then runs, in order, the asset
 * manager scene load, the embedded bundle setup and the remote bundle setup. The serialized Server
 * field selects where asset bundles are downloaded from.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Cache;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TestSceneBase : MonoBehaviour
{
    [SerializeField]
    public TestServer Server;

    protected IEnumerator Setup()
    {
        FPSManager.ChangeFPS(FPS.LOW);

        //UI CAMERA初期化
        UniSWFUtils.Initialize( "2D Camera" );
        BraleZo.ReversiD.Battles.BattleEmbededResourceLoader.Initialize();
        yield return SetupAssetManagers();
        yield return SetupEmbedAssetBundles();
        yield return SetupAssetBundles();
    }

	private IEnumerator SetupAssetManagers()
	{
		string sceneName = "AssetManagers";
		yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
		Scene loadedScene = SceneManager.GetSceneByName(sceneName);
		GameObject root = loadedScene.GetRootGameObjects()[0];
		GameObject.DontDestroyOnLoad(root);
		SceneManager.UnloadScene(sceneName);
		yield return null;
	}

	private IEnumerator SetupEmbedAssetBundles()
	{
		AssetBundleCacheManager.Initialize();

		var activeVariants = new string[1];

		// The variant list has one entry: "atc8" on Android with an Adreno or Imageon device name,
		// and "dxt5" otherwise.
		if (Application.platform == RuntimePlatform.Android && Regex.IsMatch(SystemInfo.graphicsDeviceName, "(Adreno|Imageon)"))
		{
			activeVariants[0] = "atc8";
		} else
		{
			activeVariants[0] = "dxt5";
		}

		AssetBundleManager.ActiveVariants = activeVariants;

		yield return StartCoroutine(AssetBundleManager.InitializeForEmbedAssets());
		yield return LinkageSWF.LoadSwfs(LinkageSWF.EMBED_ASSETS, LinkageSWF.EMBED_ALERT, LinkageSWF.EMBED_DOWNLOAD_HINT);
	}
	
	private IEnumerator SetupAssetBundles()
	{

		// For LOCAL, the base URL is the text of the AssetBundleServerURL resource, which is also
		// stored in ApplicationSettings. Any other Server value builds a remote URL with the
		// lower-cased enum name as the sub-domain suffix.
		bool useLoaclServer = Server == TestServer.LOCAL;
		if (useLoaclServer)
		{

			ApplicationSettings.AssetServerType = AssetServerType.LOCAL;

			string localServerURL = Resources.Load<TextAsset>("AssetBundleServerURL").text;
			ApplicationSettings.LocalAssetServer = localServerURL;
		}

		string assetSubDomain = Server.ToString().ToLower();
		string assetBundleBaseURL = !useLoaclServer
			? "https://assets.example/assets5_" + assetSubDomain + "/"
				: ApplicationSettings.LocalAssetServer;

		AssetBundleManager.SetAssetBundleBaseDownloadingURL( assetBundleBaseURL );

		var request = AssetBundleManager.Initialize();
		yield return request;

		// On failure the error is logged and the expiration settings are skipped, but Setup's
		// caller carries on.
		if (request.error != null)
		{
			Debug.LogError("AssetBundleManager.Initialize's failed.");
			yield break;
		}

		yield return StartCoroutine(AssetBundleManager.InitializeExpirationSettings());
	}
}
