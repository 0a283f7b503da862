/*
 * Drives a summon test scene. Start sets up the 2D camera and battle warm-up, loads the asset
 * manager scene, the embedded and remote asset bundles and two SWFs. It then initializes the
 * battle object pool and calls StartTest, one after the other. StartTest builds two empty
 * substitute decks, initializes the summons registry, and then in series loads its assets, creates
 * ten pieces from the pool and shows the skill icons.
 */
using NSubstitute;
using System;
using System.Collections;
using System.Text.RegularExpressions;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Cache;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Dev;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using UniLinq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Presentations;

public class SummonTestMain : MonoBehaviour
{
	private IEnumerator Start()
	{

		//UI CAMERA初期化
		UniSWFUtils.Initialize( "2D Camera" );
		BattleWarmup.Initialize();

		yield return SetupAssetManagers();
		yield return SetupEmbedAssetBundles();
		yield return SetupAssetBundles();
		yield return LinkageSWF.LoadSwf(LinkageSWF.COMMON_NUMBER);
		yield return LinkageSWF.LoadSwf(LinkageSWF.COMMON_SKILL_ICON);
		// Routine2.Serial makes pool initialization come before StartTest, which takes pieces from
		// BattleObjectPool.PiecePool.
		StartCoroutine(Routine2.Serial(
			BattleObjectPool.Initialize( 1 ),
			Routine2.Func( StartTest )
		));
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

		// Android devices whose graphics device name contains Adreno or Imageon get the "atc8"
		// variant; every other device gets "dxt5".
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
		AssetBundleManager.SetAssetBundleBaseDownloadingURL( "http://assets.example/dev5/" );

		var request = AssetBundleManager.Initialize();
		yield return request;

		// A failed initialization is logged and ends this routine early, which skips the
		// expiration settings. Start still goes on to its next step.
		if (request.error != null)
		{
			Debug.LogError("AssetBundleManager.Initialize's failed.");
			yield break;
		}

		yield return StartCoroutine(AssetBundleManager.InitializeExpirationSettings());
	}

	private void StartTest()
	{
		IDeck mydeck = Substitute.For<IDeck>();
		// Both substitute decks report an empty Cards list, so LoadAssets gets no cards from
		// either side.
		mydeck.Cards.Returns(new System.Collections.Generic.List<ICard>());
		IDeck otherdeck = Substitute.For<IDeck>();
		otherdeck.Cards.Returns(new System.Collections.Generic.List<ICard>());

		SummonsRegistory.Initialize();
		StartCoroutine(
			Routine2.Serial(
				SummonsRegistory.LoadAssets( mydeck, otherdeck),
				CreatePieceDummy(),
				SkillIconLv.ShowAll()
			)
		);
	}

	private System.Collections.IEnumerator CreatePieceDummy()
	{
		// LINQ's Select is deferred, so the ten pieces are taken from the pool as the sequence is
		// enumerated. Each piece is activated, rotated 270 degrees about x, and contributes an
		// empty routine.
		return Routine2.Lazy(() => Routine2.Serial(
			Enumerable.Range(1, 10)
				.Select( i => {
				
				var piece = BattleObjectPool.PiecePool.New();
				piece.gameObject.SetActive( true );
				piece.transform.localRotation = Quaternion.Euler( new Vector3(270,0,0));
				return Routine2.Empty();
			})
				.Cast<System.Collections.IEnumerator>()
		));
	}


}
