/*
 * Test harness for the PvP start screen. Start initializes UniSWF and a TestInitialize whose Ready
 * callback sets the cup PvP type. OnGUI lets both ids be edited, and its start button runs a
 * serial chain that loads SWF bundles, loads both boss textures, then builds and shows the PvP
 * start view with those ids and textures.
 */
using System;
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Dev;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using UnityEngine;
using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Battles.Views;


public class PVPStartMain : MonoBehaviour
{
	/// <summary>
	/// Editable through OnGUI before start is pressed; the first letter also decides the tribe
	/// passed to the view.
	/// </summary>
	private string selfId = "g507";
	private string enemyId = "e513";
	private Texture2D playerLeaderTex;
	private Texture2D opponentLeaderTex;
	private PvPType _pvpType;

	// Use this for initialization
	void Start ()
	{
		UniSWFUtils.Initialize (string.Empty);
		var init = new TestInitialize();
		init.Ready(this.Initialize);
	}

	private string Path(string id)
	{
		var platform = "editor";
		switch (Application.platform) {
		case RuntimePlatform.IPhonePlayer:
			platform = "ios";
			break;
			
		case RuntimePlatform.Android:
			platform = "android";
			break;
		}
		
		return string.Format("boss/{0}/boss_{1}", platform, id);
	}

	private Tribe TribeType(string id)
	{
		// Only the first character matters: "e513" gives DEMON, "g507" gives GOD, and any other
		// prefix falls back to DRAGON.
		if (id.StartsWith("e")) {
			return Tribe.DEMON;
		}
		if (id.StartsWith("g")) {
			return Tribe.GOD;
		}

		return Tribe.DRAGON;
	}

	private IEnumerator LoadBoss()
	{
		// In quest or how-to-battle mode it ends at once and neither texture is set.
		if (ApplicationSettings.IsGameModeQuest || ApplicationSettings.IsGameModeHowToBattle) {
			yield break;
		}

		var playerBossOperation = AssetBundleUtils.LoadChara(this.selfId, "Boss");
		// keepWaiting is polled once per frame until the load completes.
		while (playerBossOperation.keepWaiting) {
			yield return null;
		}

		this.playerLeaderTex = playerBossOperation.GetAsset<Texture2D>();
		Debug.LogError("playerLeaderTex: " + this.playerLeaderTex);

		var opponentBossOperation = AssetBundleUtils.LoadChara(this.enemyId, "Boss");
		while (opponentBossOperation.keepWaiting) {
			yield return null;
		}
		
		this.opponentLeaderTex = opponentBossOperation.GetAsset<Texture2D>();
	}

	void Initialize()
	{
		Debug.LogError("Initialize");
		this._pvpType = PvPType.CUP;
	}

	/// <summary>
	/// Lowercase, so Unity never calls it as a message; only the start button in OnGUI reaches it.
	/// </summary>
	void start()
	{
		StartCoroutine(Routine2.Serial(
			BattleWarmup.InitializeSwfBundles_PvPStart(),
			BattleWarmup.InitializeSwfBundles_OpeningBattle(),
			LoadBoss(),
			this.ShowPvPStartView()
		));
	}

	private IEnumerator ShowPvPStartView()
	{
		// The view is created inside the lambda given to Routine2.Lazy, so the texture fields are
		// read when that lambda runs rather than when start() builds the chain, which happens
		// before LoadBoss has set them.
		return Routine2.Serial(
			Routine2.Lazy(() => {
				var pvpView = PvPStartFactory.CreatePvPStartView();
				return Routine2.Serial(
					pvpView.Build(this.TribeType(this.selfId), TribeType(this.enemyId), "ぺこりんくるくる", "ロマーノ",
					             this.playerLeaderTex, this.opponentLeaderTex, this.selfId, this.enemyId,
					             this._pvpType, "begginer_01", "expert_04", 10, 0, 1, 0),
					Routine2.Lazy(() => pvpView.Show(null, null))
				);
			})
		);
	}

	void OnGUI() {
		
		Rect r = new Rect(10, 10, (Screen.width / 5), 30);
		// Each field accepts at most 20 characters and writes the edited text straight back into
		// the id used by the next start.
		enemyId = GUI.TextField(r, enemyId, 20);
		
		Rect rr = new Rect (10, 50, (Screen.width / 5), 30);
		selfId = GUI.TextField (rr, selfId, 20);
		
		if (GUI.Button (new Rect (Screen.width / 2, 0, Screen.width / 2, Screen.height / 10), "start")) {
			this.start ();
		}
	}
}
