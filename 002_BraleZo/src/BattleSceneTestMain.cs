/*
 * Sets up API sub-domains, a UniSWF stage and alert font caches, then offers buttons that either
 * run the full battle path or just load a scene named Empty. The battle path fetches static data,
 * opens a session, loads asset bundles, builds a battle model from server and JSON data, and loads
 * the battle scene. Several steps wait on server callbacks by polling a local flag or a singleton
 * value each frame. Once a scene load is released the component destroys itself, and OnDestroy
 * tears down the camera behaviour and related objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using pumpkin.display;

using BraleZo.ReversiD;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Audio;
using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Battles.Models;

public class BattleSceneTestMain : MonoBehaviour
{
	private GameObject mMainCamera;
	private MovieClipOverlayCameraBehaviour mUniSWFCamera;
	private Stage mStage;
	private DisplayObjectContainer mContainer;
	/// <summary>
	/// Set when either load path starts; OnGUI then draws nothing, so a second press cannot start
	/// another sequence.
	/// </summary>
	private bool selected = false;


	void Start ()
	{
		ApplicationSettings.FPSViewEnabled = false;
		this.SetAPISetting ();
		this.SetApplicationMainDummy ();
	}

	void OnGUI() {
		
		if (this.selected)
			return;
		
		// Each button is a tenth of the screen high: on a 1000-pixel screen the first two sit at y
		// 0 and 100, and the history-clear button at y 900.
		if (GUI.Button (new Rect (0, 0, Screen.width, Screen.height * 0.1f), "Battle"))
			this.StartBattle ();

		if (GUI.Button (new Rect (0, Screen.height * 0.1f, Screen.width, Screen.height * 0.1f), "Empty"))
			this.StartEmpty ();

		if (GUI.Button (new Rect (0f, (float)Screen.height - Screen.height * 0.1f, Screen.width, Screen.height * 0.1f), "ヒストリークリア"))
			BattleSnapShoot.DeleteQuestSnapShoot ();
	}

	void OnDestroy()
	{
		// Runs after the Destroy(this) at the end of either load sequence, removing the overlay
		// camera behaviour, this object, and each MonoBehaviour on the named object before that
		// object itself.
		var com = this.GetComponent<MovieClipOverlayCameraBehaviour> ();
		Debug.LogError (com);
		UnityEngine.Object.Destroy (com);
		UnityEngine.Object.Destroy (this.gameObject);

		var sakasho = GameObject.Find ("Sakasho");
		sakasho.GetComponents<MonoBehaviour> ().ToList ().ForEach (UnityEngine.Object.Destroy);
		UnityEngine.Object.Destroy (sakasho);
	}

	private void SetStats ()
	{
		// Returns early if an object named stats exists, so at most one FPSView is created;
		// DontDestroyOnLoad keeps it through scene loads.
		if (GameObject.Find ("stats") != null)
			return;

		ApplicationSettings.FPSViewEnabled = true;
		var stats = new GameObject ("stats");
		stats.AddComponent<FPSView> ();
		UnityEngine.Object.DontDestroyOnLoad (stats);
	}

	private void StartBattle()
	{
		this.selected = true;

		// SetBattleInfo reads UserManager.Instance.Session, which CreateSession waits to become
		// non-null, so the session step is listed first.
		this.StartCoroutine(Routine2.Serial (new IEnumerator[] {
			this.GetStaticData (),
			this.CreateSession (),
			AssetBundleUtils.Initialize (),
			AssetBundleUtils.InitializeEssentialSwf (),
			this.SetBattleInfo (),
			this.LoadBattle(ApplicationScene.BattleMain.ToString()),
			Routine2.Func(() => {
				UnityEngine.Object.Destroy(this);
			})				
		}));
	}

	private void StartEmpty()
	{
		this.selected = true;

		this.StartCoroutine(Routine2.Serial (new IEnumerator[] {
			this.LoadBattle("Empty"),
			Routine2.Func(() => {
				UnityEngine.Object.Destroy(this);
			})				
		}));
	}

	private void SetAPISetting ()
	{
		var prefix = "qa1-";

		ApplicationSettings.ApiSubDomain = prefix + "api";
		ApplicationSettings.MatchSubDomain = prefix + "match";
		ApplicationSettings.ExtSubDomain = prefix + "ext";

		ApplicationSettings.UpdateAPIModeInstance ();
	}

	private void SetApplicationMainDummy ()
	{
		this.InitStage ();
		this.InitTTFFontCacheManager ();
	}

	private void InitStage ()
	{
		this.mMainCamera = GameObject.FindGameObjectWithTag ("ApplicationMain2DCamera");
		// Keeps the camera, and the stage held by its MovieClipOverlayCameraBehaviour, alive when
		// LoadLevelAsync replaces the scene.
		UnityEngine.Object.DontDestroyOnLoad (this.mMainCamera);

		this.mUniSWFCamera = this.mMainCamera.GetComponent<MovieClipOverlayCameraBehaviour> ();
		this.mStage = this.mUniSWFCamera.stage;

		this.mContainer = new DisplayObjectContainer ();
		this.mStage.addChild (this.mContainer);
	}

	private void InitTTFFontCacheManager ()
	{
		// The cache is bound to the stage before registering; alert titles and labels use the
		// mincyo font at 58 and 44, messages the gothic font at 42.
		TTFFontCacheManager.Instance.Initialize (this.mStage);

		AlertDefinition.GetAllTitleString ().ForEach (s => {
			TTFFontCacheManager.Instance.Register (s, ReversidText.FONT_MINCYO, 58, TTFFontCacheManager.SceneKey.ALERT);
		});
		AlertDefinition.GetAllMessageString ().ForEach (s => {
			TTFFontCacheManager.Instance.Register (s, ReversidText.FONT_GOTHIC, 42, TTFFontCacheManager.SceneKey.ALERT);
		});
		AlertDefinition.GetAllLabelString ().ForEach (s => {
			TTFFontCacheManager.Instance.Register (s, ReversidText.FONT_MINCYO, 44, TTFFontCacheManager.SceneKey.ALERT);
		});
	}

	private IEnumerator GetStaticData()
	{
		// Cleared only in the AudioReady success callback, which starts after static data is
		// registered, so the loop resumes when both are done.
		var waiting = true;

		var api = new GetStaticDataAPI ();
		api.RegisterCallback ((sender, node) => {
			StaticData.Instance.RegisterStaticData (node);

			AudioReady.Init(StaticData.Instance.AssetBundleVersionURL, () => {
				waiting = false;
			}, s => {
				Debug.LogError(s.ToString());
			});
		}, (sender, apiError) => {
			Debug.LogError(apiError);
		});
		api.Send ();
		while (waiting) yield return null;
	}

	private IEnumerator CreateSession()
	{
		var api = new CreateSessionAPI ();
		api.RegisterCallback ((sender, session) => {
			UserManager.Instance.InitWithSession(session);
		}, (sender, error) => {
			Debug.LogError(error);
		});
		api.Send (166913L, null, 1440L);
		while (UserManager.Instance.Session == null) yield return null;

		// A second flag waits for the login helper and then RetrieveUserData; it is cleared
		// whatever err holds.
		var waiting = true;
		var loginHelper = new BraleZo.ReversiD.Main.Helpers.LoginHelper ();
		loginHelper.RetrieveSessionWithUserId (166913, delegate {
			UserManager.Instance.RetrieveUserData(err => {
				waiting = false;
			});
		}, null);
		while (waiting) yield return null;
	}

	private IEnumerator SetBattleInfo()
	{
		var helperModel = (ImmutableBattleHelperModel)null;
		var api = new BattleHelperAPI (UserManager.Instance.Session);
		api.RegisterCallback ((sender, helperList) => {
			// Only the first helper in the list is used; the loop below waits until it is set.
			helperModel = helperList [0];
		}, (sender, error) => {
			Debug.LogError(error);
		});
		api.Send ();
		while (helperModel == null) yield return null;

		var areaModel = this.CreateAreaModel ();
		var stageModel = areaModel [0];

		var deckModel = this.CreateDeck ();

		var battleModel = new ImmutableBattleModel (areaModel, stageModel, deckModel, helperModel);
		MainBattleBridge.SetBattleInfo (battleModel);
	}

	private ImmutableBattleAreaModel CreateAreaModel()
	{
		var json = this.GetJson ("Jsons/Dev/Battle/area");
		var areaModel = new ImmutableBattleAreaModel (BattleAreaType.QUEST, json);
		return areaModel;
	}

	private ImmutableCardDeckModel CreateDeck()
	{
		var cardBoxModel = this.CreateCardBox ();
		var json = this.GetJson ("Jsons/Dev/Battle/deck");
		return new ImmutableCardDeckModel (json, cardBoxModel);
	}

	private ImmutableCardBoxModel CreateCardBox()
	{
		var json = this.GetJson ("Jsons/Dev/Battle/cardbox");
		return new ImmutableCardBoxModel (json);
	}

	private SimpleJSON.JSONNode GetJson(string path)
	{
		var asset = Resources.Load(path) as TextAsset;
		// A missing resource yields an empty JSONNode, so the model constructors get an empty node
		// rather than null.
		if (asset == null)
			return new SimpleJSON.JSONNode ();

		var json = SimpleJSON.JSON.Parse (asset.text);
		return json;
	}

	private IEnumerator LoadBattle(string destination) {
		var operation = Application.LoadLevelAsync (destination);
		// With activation held back, Unity stops async loading at progress 0.9; the loop breaks on
		// that value, or on isDone, and setting the flag true lets the scene switch.
		operation.allowSceneActivation = false;
		while (!operation.isDone) {
			if (operation.progress == 0.9f)
				break;
			yield return null;
		}
		operation.allowSceneActivation = true;
	}
}
