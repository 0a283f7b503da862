/*
 * Starts a battle-end flow from a button. Start points the API, match and ext subdomains at the
 * "qa1-" prefix. Pressing Battle sends GetStaticDataAPI, registers the returned data, loads the
 * battle-end SWF bundles and then loads the QuestEnd2 scene.
 */
using UnityEngine;
using System;

using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Main.Models;

public class QuestEndMain : MonoBehaviour
{
	private bool selected = false;
	
	private static Action<AppAPI, APIError> dlg;

	private void Start()
	{
		FPSManager.ChangeFPS(FPS.LOW);
		
		const string HOST = "qa1-";
		ApplicationSettings.ApiSubDomain = HOST + "api";
		ApplicationSettings.MatchSubDomain = HOST + "match";
		ApplicationSettings.ExtSubDomain = HOST + "ext";
		
		ApplicationSettings.UpdateAPIModeInstance();
	}
	
	private void OnGUI()
	{
		if (selected) return;
		
		if (GUI.Button(new Rect(0, 0, Screen.width, Screen.height * 0.1f), "Battle")) {
			// Set before Show, so the button disappears and no second request can be sent.
			selected = true;
			Show();
		}
	}
	
	private void Show()
	{
		GetStaticDataAPI api = new GetStaticDataAPI();
		api.RegisterCallback(
			(sender, node) => {
				StaticData.Instance.RegisterStaticData(node);
				
				StartCoroutine(Routine.Serial(
					AssetBundleUtils.Initialize(),
					BattleWarmup.InitializeSwfBundles_BattleEnd(false),
					Routine2.Func(LoadNext)
				));
			},
			(sender, apiError) => {
				// On error only the message is logged; selected stays true, so the button does not
				// come back.
				Debug.LogError(apiError.Message);
			}
		);
		
		api.Send();
	}
	
	private void LoadNext()
	{
		Application.LoadLevelAsync("QuestEnd2");
	}
	
}
