/*
 * Sets up a test scene for the player UI's back-stage pieces. Start caps the frame rate,
 * initializes the SWF helper, then runs asset-bundle setup, loads two SWF bundles and calls Build,
 * all as one serial routine. Build creates the player UI, lays out its hit areas over named scene
 * planes and initializes its HP bar. It then loads the character JSON and passes Rt2.Then a
 * parallel routine that builds four pieces from random characters, together with a call that shows
 * every piece. The top-of-screen button replays that show on its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Dev;

using SimpleJSON;
using BraleZo.ReversiD.Battles.Presentations;

using Utils = BraleZo.ReversiD.Utils;

using Rt = BraleZo.ReversiD.Utils.Routine;
using Rt2 = BraleZo.ReversiD.Utils.Routine2;

public class BSPieceMain : MonoBehaviour
{
    void Start()
    {
        Application.targetFrameRate = 30;
        Utils.UniSWFUtils.Initialize ();
		// Build is the last step in the serial chain, so the PlayerUI assets it uses come from
		// bundles set up earlier in the same chain.
		StartCoroutine(
			Rt2.Serial(
				AssetBundleUtils.Initialize (),
                AssetBundleUtils.InitializaSWF ("battle@playerUI.swf"),
                AssetBundleUtils.InitializaSWF ("battle@hpBar.swf"),
				Rt2.Func(Build)
			)
		);
    }

	void Build ()
	{
		#region hlprv
		var ply = PlayerUI.Create ();
		ply.x = Screen.width / 2;
		ply.y = Screen.height;
		ply.Env = Env.HEAVEN;
		// p and ply are the same PlayerUI instance.
		var p = ply;
		var hlprv_wh = new List<GameObject> ();
        hlprv_wh.Add (GameObject.Find ("Plane0"));
        hlprv_wh.Add (GameObject.Find ("Plane1"));
        hlprv_wh.Add (GameObject.Find ("Plane2"));
        hlprv_wh.Add (GameObject.Find ("Plane3"));
		// GameObject.Find returns null for a name that is not in the scene, so a missing plane
		// puts a null entry in this list.
		HitAreaLayout.LayoutBackStagePieceHitArea (p, hlprv_wh);
		HitAreaLayout.LayoutChatHitArea (ply, GameObject.Find ("Plane4"));
		#endregion

		var hpbar = ply.Hpbar;
        hpbar.Initialize (1000, 2000, 2000, PlayerType.PLAYER);

		var json = GetCharaJSON ();

        StartCoroutine (Rt2.Then (1,
			Rt.Parallel(
				Enumerable.Range(0, 4).Select(i =>
				{
					// i runs from 0 to 3 and becomes the piece's slot index, which decides its
					// flags in BuildPiece.
					var back = BuildPiece (GetRandomCharaOne (json), i);
					return back.BuildTumbnail ();
				})
			),
			PlayerUI.Instance.ShowAllPieces (true, true, true)
		));
    }

    void OnGUI ()
    {
        GUIStyle style = MockGUI.GetButtonStyle (20);
        int w = Screen.width;
        int h = Screen.height;
        // The button covers the full width and the top tenth of the screen.
        if (GUI.Button (new Rect (0, 0, w, h * 0.1f), "again", style))
        {
            StartCoroutine (PlayerUI.Instance.ShowAllPieces (true, true, true));
        }
    }

	JSONNode GetCharaJSON ()
	{
        var asset = Resources.Load ("Json_BattleDev/charas") as TextAsset;

        if (asset == null)
            throw new System.Exception ("failed loading json.");

        return JSON.Parse (asset.text);
	}

	JSONNode GetRandomCharaOne (JSONNode json)
	{
		var rnd = new System.Random ();
		// Next(Count) returns an index from 0 to Count - 1. For an empty node, Next(0) returns 0
		// and ElementAt(0) then throws.
		var i = rnd.Next (json.Count);
		return json.Childs.ElementAt (i);
	}

	/// <summary>
	/// Slot 0 gets "d001" and every other slot gets "g001". The two boolean arguments are true only
	/// for slots 0 and 1. Each call creates two fresh GUIDs, and the character's "element" integer
	/// is cast directly to Tribe.
	/// </summary>
	IBackStagePiece BuildPiece (JSONNode chara, int i)
	{
		return PlayerUI.Instance.AddBackStagePiece (
			Region.BLACK,
            i != 0 ? "g001" : "d001",
			String.Empty,
			Guid.NewGuid ().ToString (),
			(Tribe) chara ["element"].AsInt,
            (i == 0),
            (i == 1),
			1,
			"BF_SC1_1",
			1,
			5,
			Guid.NewGuid ().ToString (),
			"HL_SC1_1",
			2,
			4,
			1000,
			1.2f,
			1,
			i
		);
	}
}
