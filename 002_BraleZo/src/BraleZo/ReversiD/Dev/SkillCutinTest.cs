/*
 * Plays a skill cut-in on demand. Start loads the asset bundles and the battle effect and skill
 * SWFs, and only then sets isReady. OnGUI checks isReady before drawing an AutoRun button, which
 * creates and shows the cut-in for the single DummySkillDef instance.
 */
using UnityEngine;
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
	public class SkillCutinTest : MonoBehaviour
	{
		private bool isReady = false;
		
		private SkillCutin cutin;

		private void Start()
		{
			UniSWFUtils.Initialize("2D Camera");
			
			FPSManager.ChangeFPS(FPS.LOW);
			
			StartCoroutine(Routine2.Serial(
				AssetBundleUtils.Initialize(),
				AssetBundleUtils.InitializaSWF("battle@battle_effect.swf"),
				AssetBundleUtils.InitializaSWF("common@skill.swf"),
				Routine2.Func(() => {
					isReady = true;
				})
			));
		}
		
		private void OnGUI()
		{
			if (!isReady) return;
			
			GUIStyle btnStyle = MockGUI.GetButtonStyle(20);
			
			int sw = Screen.width;
			int sh = Screen.height;
			
			// The button fills the right quarter and the bottom tenth of the screen; at 1280x720
			// it is 320x72 at (960, 648).
			if (GUI.Button(new Rect(sw * 0.75f, sh * 0.9f, sw * 0.25f, sh * 0.1f), "AutoRun", btnStyle)) {
				AutoRun();
			}
		}
		
		private void AutoRun()
		{
			ISkillDef skill = DummySkillDef.Instance;
			StartCoroutine(
				Routine2.Serial(
					SkillPresentation.CreateCutIn(skill),
					SkillPresentation.AppearCutIn(skill)
				)
			);
		}
		
		private void ManualCreate()
		{
			ISkillDef skill = DummySkillDef.Instance;
			// The last argument is the screen height minus 260 times fluidScale, rounded; at
			// height 720 and scale 1 it is 460.
			cutin = SkillCutin.Create(skill.Type, skill.Id, skill.Level, Mathf.RoundToInt(Screen.height - (260f * UniSWFUtils.fluidScale)));
			StartCoroutine(cutin.Play());
		}
		
		private void ManualDispose()
		{
			// cutin is assigned only in ManualCreate, so ManualCreate must run first.
			StartCoroutine(cutin.Dispose());
		}
	}
	
	public class DummySkillDef : ImmutableSkillModel
	{
		private static DummySkillDef _instance;
		
		private DummySkillDef()
		{
			Id = "BF_A1_3";
			UqId = "DummySkillDef";
			LifeTime_Begin = string.Empty;
			InvokeTiming = new List<string>() {};
			LifeTime_End = string.Empty;
			Type = SkillType.BUFF;
			Level = 1;
		}
		
		/// <summary>
		/// Built on the first read and reused afterwards, so every caller gets the same skill
		/// definition with empty lifetimes and no invoke timings.
		/// </summary>
		public static DummySkillDef Instance
		{
			get
			{
				if (_instance == null) {
					_instance = new DummySkillDef();
				}
				return _instance;
			}
		}
	}
}
