/*
 * Shows the pre-battle title card: the SWF is loaded asynchronously, one instance is built and
 * centred on screen, and area, stage and environment captions are laid over environment-specific
 * artwork. Create must finish before Instance, Show or Hide are used. Show fades the card in and
 * attaches a loading bar and a tips view placed relative to the screen bottom. Hide fades it out
 * and, on completion, Destroy releases those children, unloads the SWF and clears Instance.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using pumpkin.display;
using pumpkin.text;

using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Views
{
	public class BattleStartView : DisplayObjectContainer
	{
		/// <summary>
		/// Filled in by the tips callback in SetupTips; null until then.
		/// </summary>
		IDestroyable Tips;
		MovieClip Asset;

		public static BattleStartView Instance { get; private set; }

		public static IEnumerator Create(Env env, int areaID, int stageID, string areaName, string stageName, bool isEvent)
		{
			var src = LinkageSWF.LoadSwf(LinkageSWF.BATTLE_START);
			while (src.keepWaiting)
				yield return null;

			Instance = new BattleStartView(
				LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_START, "battleStart"),
				env, areaID, stageID, areaName, stageName, isEvent);

			Instance.x = Screen.width / 2;
			Instance.y = Screen.height / 2;

			Overlay2DCamera.AddToDisplayList(Instance, true, Layer.STAGE);

			// Must run after the instance exists, since it reads the view's own scale.
			Instance.SetUpBlack();
		}

		public IProgressView Loading { get; private set; }

		public void ShowFirstTimeBonus()
		{
			var excellent = Asset.getChildByName<MovieClip>("excellent");
			excellent.visible = true;	
		}

		private void Destroy()
		{
			if(Tips != null)
				Tips.Destroy();

			if(Loading != null)
				((IDestroyable)Loading).Destroy();

			this.RemoveFromDisplayList ();
			LinkageSWF.UnloadSwf (LinkageSWF.BATTLE_START);

			Instance = null;
		}

		private void SetUpBlack()
		{
			var black = Asset.getChildByName<MovieClip>("black");
			var bg = Asset.getChildByName<MovieClip>("bg");

			// Screen size divided by the view's scale gives local units; the extra 4 units leave
			// no gap at the edges.
			var scaledScreenSize = new Vector2 (Screen.width * (1 / scaleX), Screen.height * (1 / scaleY));

			black.width = bg.width = scaledScreenSize.x + 4;
			black.height = bg.height = scaledScreenSize.y + 4;
		}
		
		private void SetupLoading()
		{
			Loading = MainBattleBridge.CreateLoadingBar();
			this.addChild ((DisplayObject)Loading);

			var dO = Loading as DisplayObject;
			if (dO == null)
				return;
			// Placed 70 units above the screen bottom, at the left edge.
			LayoutChild (dO, 0f, 70f);
			Loading.Progress = 0;
		}

		void LayoutChild(DisplayObject child, float globalX, float offsetY)
		{
			if (child == null)
				return;

			// The child is drawn at 1 / fluidScale, while offsetY is multiplied by fluidScale. For
			// example, with fluidScale 2, a 1536-pixel screen and offsetY 70, the screen y is
			// 1396, which is then converted to local space around the centred view.
			var scale = 1 / UniSWFUtils.fluidScale;

			child.scaleX = child.scaleY = scale;
			var screenPos = new Vector2(globalX, Screen.height - offsetY * UniSWFUtils.fluidScale);
			screenPos = this.globalToLocal (screenPos);
			child.x = screenPos.x;
			child.y = screenPos.y;
		}

		IEnumerator SetupTips()
		{
			return MainBattleBridge.CreateTipsView(this, (tips) => {
				Tips = tips;
				var dO = tips as DisplayObject;
				// Tips are centred horizontally and placed 500 units above the bottom.
				LayoutChild (dO, (Screen.width - dO.width) / 2f, 500);
			});
		}
		
		public IEnumerator Show()
		{
			return Routine.Parallel(
				Routine.Func(SetupLoading),
				SetupTips(),
				Routine.Tween(
					 Tween.Create(0,1,0.8f,0,Easing.easeInOutExpo)
					.OnStart(()=>{
						// The constructor leaves the view hidden; it becomes visible only when the
						// fade-in begins.
						visible = true;
						alpha = 0.0f;
						AudioManager.PlayAudioEvent("sfx_me001");
					})
					.OnUpdate((v)=>{ alpha = v; })
				)
			);
		}

		public IEnumerator Hide()
		{
			return Routine.Tween(
				 Tween.Create(1,0,0.8f,0,Easing.easeInOutExpo)
				.OnUpdate((v)=>{ alpha = v; })
				.OnComplete(Destroy)
			);
		}

		MovieClip SetAsset(MovieClip asset, string mcName, Env env)
		{
			var mc = asset.getChildByName<MovieClip>(mcName);
			// The lowercase environment name is used as the frame label.
			mc.gotoAndStop(env.ToString().ToLower());

			return mc;
		}

		ReversidColor GetColor(Env env)
		{	
			switch(env)
			{
				case Env.HEAVEN:
					return ReversidColor.HEAVEN_WHITE;
				case Env.HELL:
					return ReversidColor.PURE_WHITE;
				case Env.TITAN:
					return ReversidColor.TITAN_WHITE;
				case Env.EVENT:
					return ReversidColor.EVENT_WHITE;
				default:
					return ReversidColor.PURE_WHITE;
			}
		}

		public BattleStartView(MovieClip asset, Env env, int areaID, int stageID, string areaName, string stageName, bool isEvent)
		{
			Asset = asset;
			// Event stages always use the EVENT environment, whatever env was passed.
			env = isEvent ? Env.EVENT : env;

			if (isEvent)
			{
				// The greedy pattern spans the first "[" to the last "]". For example, "Stage
				// [Sp]" becomes "Stage " and the area name gains "  [Sp]".
				var match = new Regex("\\[.*\\]").Match(stageName);
				if (match.Success)
				{
					stageName = new Regex("\\[.*\\]").Replace(stageName, string.Empty);
					areaName += "  " + match;
				}
			}

			addChild(asset);

			var color = GetColor(env);
								
			var bg = SetAsset(asset, "bg", env);
			var symbol = SetAsset(asset, "symbol", env);
			var excellent = SetAsset(asset, "excellent", env);
				
			var aname = ReversidText.CreateTF(
				FontFace.MODEMIN,
				36, 
				color, 
				TextFieldAlign.CENTER,
				1.2f,
				2.0f
				);
			aname.width = 800;
			aname.height = 60;
			aname.x = -aname.width/2;
			aname.y = -317;
			aname.text = areaName;
			addChild(aname);

			var sname = ReversidText.CreateTF(
				FontFace.MODEMIN, 
				78, 
				color, 
				TextFieldAlign.CENTER,
				1.2f,
				2.0f
				);
			sname.width = 1092;
			sname.height = 100;
			sname.x = -sname.width/2;
			sname.y = -255;
			sname.text = stageName;
			addChild(sname);

			var envText = ReversidText.CreateTF(
				FontFace.MARVERICK, 
				30, 
				color, 
				TextFieldAlign.CENTER,
				1.2f,
				2.0f
				);
			envText.width = sname.width;
			envText.height = 400;
			envText.x = -sname.width/2;
			envText.y = -117;
			envText.text = 
				!isEvent
					? $"{env}  AREA{areaID}  STAGE{stageID}"
					: "EVENT STAGE";
			addChild(envText);

			// Hide Excellent Banner
			var excellent_mc = asset.getChildByName<MovieClip>("excellent");
			// Stays hidden until ShowFirstTimeBonus reveals it.
			excellent_mc.visible = false;

			this.visible = false;
		}
	}
}
