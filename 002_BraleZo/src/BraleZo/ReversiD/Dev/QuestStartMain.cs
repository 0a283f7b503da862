/*
 * Shows a battle start view built from fixed arguments and moves its loading bar from 0 to 1
 * between Show and Hide, once asset bundles are initialized.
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
using BraleZo.ReversiD.Stages;
using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Bridge;

namespace BraleZo.ReversiD.Dev
{
	public class QuestStartMain : MonoBehaviour
	{
		
		private void Start()
		{
			Application.targetFrameRate = 60;
			
			UniSWFUtils.Initialize("2D Camera");
			
			BattleStartView view = BattleStartView.Create(
				Env.HEAVEN,
				1,
				1,
				"ヴァルハラの消失",
				"夢魔の舞踏",
				false
			);
			
			// view.Show() and view.Hide() are called while this argument list is built; only work
			// they return as enumerators waits for its turn.
			StartCoroutine(Routine.Serial(
				AssetBundleUtils.Initialize(),
				view.Show(),
				LoadingTest(view),
				view.Hide()
			));
		}
		
		private IEnumerator LoadingTest(BattleStartView view)
		{
			float t = 0;
			while (t <= 1f) {
				view.Loading.Progress = t;
				// At 0.002 per frame while t <= 1 this runs about 500 frames, roughly 8 seconds at
				// 60 fps.
				t += 0.002f;
				yield return null;
			}
		}
		
	}
}
