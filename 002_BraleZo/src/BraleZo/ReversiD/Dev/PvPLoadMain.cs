/*
 * Runs the PvP loading screen by itself. Start sets the frame rate and screen helpers, then one
 * coroutine initializes asset bundles and the PvP-common SWF bundles, shows the loading view
 * labelled for VS_FRIEND, and lets SimmulateLoad fill its bar.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Bridge;

namespace BraleZo.ReversiD.Dev
{
	public class PvPLoadMain : MonoBehaviour
	{
		private PvPLoadingView loadingView;
		
		private void Start()
		{
			Application.targetFrameRate = 60;
			
			UniSWFUtils.Initialize("2D Camera");
			LayoutUtils.SetUp();
			
			StartCoroutine(Routine2.Serial(
				AssetBundleUtils.Initialize(),
				BattleWarmup.InitializeSwfBundles_PvPCommon(),
				Routine2.Lazy(() => {
					// The lambda defers reading PvPLoadingView.Instance until Lazy invokes it, so
					// the view is looked up only when this step runs.
					loadingView = PvPLoadingView.Instance;
					loadingView.SetNavLabel(PvPType.VS_FRIEND);
					return loadingView.Show();
				}),
				SimmulateLoad()
			));
		}
		
		private IEnumerator SimmulateLoad()
		{
			if (loadingView == null) yield return null;
			
			while (loadingView.Progress < 1f)
			{
				// At 0.0001 per frame the bar needs 10,000 frames to fill, about 167 seconds at
				// the requested 60 fps.
				loadingView.Progress += 0.0001f;
				yield return null;
			}
			
			loadingView.Progress = 1f;
		}
		
		private void OnGUI()
		{
		}
		
	}
}
