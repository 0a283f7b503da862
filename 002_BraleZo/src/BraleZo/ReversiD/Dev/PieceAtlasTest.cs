/*
 * A Unity test scene that builds, reverts and destroys the piece atlases. Start sets the server
 * subdomains, then initializes asset bundles and warmup. The generate button runs that setup again
 * before building atlases from one enemy deck resource. The other buttons revert the player atlas,
 * destroy both atlases, or unload assets and collect garbage.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Battles.Models;

namespace BraleZo.ReversiD.Dev {
	public class PieceAtlasTest : MonoBehaviour {

		// Use this for initialization
		void Start () {

            var sub_domain = "qa1-";
            ApplicationSettings.ApiSubDomain = sub_domain + "api";
            ApplicationSettings.MatchSubDomain = sub_domain + "match";
            ApplicationSettings.ExtSubDomain = sub_domain + "ext";
            ApplicationSettings.UpdateAPIModeInstance();

            FPSManager.ChangeFPS(FPS.LOW);

            StartCoroutine(Routine2.Serial(
                AssetBundleUtils.Initialize(),
                Routine2.Lazy(()=> BattleWarmup.WarmUp()),
                Routine2.LogError("ok")));
		}
		
		void OnGUI () {

            var style = MockGUI.GetButtonStyle(12);

			int w = Screen.width;
			int h = Screen.height;
            // y is an int, so each row step truncates btn_h: with a height of 1334, buttons are
            // 133.4 pixels tall but rows advance 133.
            int y = 0;
            var x = w;

            var btn_h = h*0.1f;

            if (GUI.Button(new Rect(0, y, x, btn_h), "生成", style)) {

                // Bundles and warmup are run again before each atlas build, and the deck is loaded
                // inside the last lambda, so it happens only after those steps.
                StartCoroutine(Routine2.Serial(
                    AssetBundleUtils.Initialize(),
                    Routine2.Lazy(()=>BattleWarmup.WarmUp()),
                    Routine2.Lazy(()=>{
                        var text_asset = Resources.Load("Json_BattleDev/enemyDeck") as TextAsset;
                        var json = SimpleJSON.JSON.Parse(text_asset.text);
                        // The JSON is turned into an immutable deck, and a mutable copy of it is
                        // used for the atlas task.
                        var deck_model = ImmutableDeckModel.InitializeWithJSON(json as SimpleJSON.JSONArray).GetMutableCopy() as MutableDeckModel;

                        // The same deck model fills player key 1 and enemy keys 1 to 3.
                        var deck_player = new Dictionary<int, MutableDeckModel>{{1, deck_model}};
                        var deck_enemy = new Dictionary<int, MutableDeckModel>(){ {1,deck_model}, {2,deck_model} ,{3,deck_model} };


                        // The lambda returns AtlasTask's result to Routine2.Lazy as the last step
                        // of the sequence.
                        return BattleWarmup.AtlasTask(deck_player, deck_enemy);
                    })));
            }

			y += (int)btn_h;


            if (GUI.Button(new Rect(0, y, x, btn_h), "Revert", style)) {

                // Acts only on the player atlas; the opponent atlas is left untouched.
                PieceAtlas.Atlas_player.Revert();
            }
            
			y += (int)btn_h;





            if (GUI.Button(new Rect(0, y, x, btn_h), "破棄", style)) {
                
                PieceAtlas.DestroyPlayerAtlas();
                PieceAtlas.DestroyOpponentAtlas();
            }

            // Full-width button on the bottom row that unloads unreferenced assets and forces a
            // managed collection, for example after the atlases are destroyed.
            if (GUI.Button(new Rect(0, h - btn_h, x, btn_h), "GC", style)) {
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
            }
        }
	}
}
