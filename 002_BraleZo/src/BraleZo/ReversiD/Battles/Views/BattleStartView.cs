/*
 * Builds the full-screen pre-battle card: area, stage and number titles over a background chosen
 * by the boss tribe, plus a navigation bar. Create makes the single Instance centred on screen but
 * hidden. Show builds the loading bar and tips while fading in. Hide fades out and then calls
 * Destroy, which frees the nav bar, tips, loading bar and SWFs and clears Instance. The Env picks
 * both the text colour and the frame of the 'symbol' and 'excellent' clips.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.geom;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;
using Text = pumpkin.text.TextField;

namespace BraleZo.ReversiD.Battles.Views
{
	public class BattleStartView : DisplayObjectContainer
	{
		public static BattleStartView Instance { get; private set; }

		public static void Create(Env env, int areaID, Tribe areaBossTribe, int stageID , string areaName, string stageName, bool isEvent)
		{
			Instance = new BattleStartView(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_START, "battleStart"), env, areaID, areaBossTribe, stageID, areaName, stageName, isEvent);
			// Children below are offsets from this screen-centre origin, which is why each title
			// sets x = -width / 2 to centre itself.
			Instance.x = UnityEngine.Screen.width / 2;
			Instance.y = UnityEngine.Screen.height / 2;
			Overlay2DCamera.AddToDisplayList(Instance, true, Layer.STAGE);
		}

		public IProgressView Loading { get; private set; }

		private IDestroyable Tips;

		pumpkin.display.MovieClip Asset;

		DisplayObjectContainer nav;

		public BattleStartView(pumpkin.display.MovieClip asset, Env env, int areaID, Tribe areaBossTribe, int stageID, string areaName, string stageName, bool isEvent):base()
		{
			this.Asset = asset;
			// Event stages always use Env.EVENT, and otherwise a dragon area boss switches to
			// Env.TITAN. For events, the greedy bracket match (first '[' to last ']') moves from
			// the stage name to the area name: 'Stage [Ex]' becomes 'Stage ', and '  [Ex]' is
			// appended to the area name.
			env = isEvent ? Env.EVENT : env;
			if (isEvent)
			{
				Regex regex = new Regex(@"\[.*\]");
				Match match = regex.Match(stageName);
				if (match.Success)
				{
					stageName = regex.Replace(stageName, string.Empty);
					areaName += "  " + match;
				}
			}else if (areaBossTribe == Tribe.DRAGON)
				env = Env.TITAN;
			
			base.addChild( asset );

			var color = GetColor(env);
			// Each clip jumps to the frame labelled with the lower-cased Env name, so the labels
			// must match Env names.
			SetAsset(asset, "symbol", env );
			SetAsset(asset, "excellent" , env);

			var areaTitle		= ReversidText.CreateTF(FontFace.MODEMIN, 36, color, TextFieldAlign.CENTER, 1.2f, 2f);
			areaTitle.width 	= 800;
			areaTitle.height 	= 60;
			areaTitle.x 		= -areaTitle.width/2f;
			areaTitle.y 		= -317;
			areaTitle.text 		= areaName;
			base.addChild( areaTitle );

			var stageTitle 		= ReversidText.CreateTF(FontFace.MODEMIN, 78, color, TextFieldAlign.CENTER, 1.2f, 2f);
			stageTitle.width 	= 1092;
			stageTitle.height 	= 100;
			stageTitle.x 		= -stageTitle.width/2f;
			stageTitle.y 		= -255;
			stageTitle.text 	= stageName;
			base.addChild( stageTitle );

			var numberTitle		= ReversidText.CreateTF(FontFace.MARVERICK, 30, color, TextFieldAlign.CENTER, 1.2f, 2f);
			numberTitle.width 	= stageTitle.width;
			numberTitle.height 	= 400;
			numberTitle.x 		= -stageTitle.width/2f;
			numberTitle.y 		= -117;
			numberTitle.text 	= isEvent ? "EVENT STAGE" : string.Format("AREA{0}  STAGE{1}", areaID, stageID);
			base.addChild( numberTitle );

			// The first-time bonus clip and the whole view start hidden until ShowFirstTimeBonus
			// and Show reveal them.
			var mc = asset.getChildByName<MovieClip> ("excellent");
			mc.visible = false;
			base.visible = false;

			// The nav bar is inserted just below the last child added so far, so it must come
			// after the titles. The background then goes to index 0, beneath everything.
			SetupNavigationbar (isEvent);

			SetUpBg(areaBossTribe, isEvent);
		}

		public void ShowFirstTimeBonus()
		{
			var mc = Asset.getChildByName<MovieClip> ("excellent");
			mc.visible = true;
		}

		private void Destroy()
		{
			if (nav != null)
			{
				MainBattleBridge.DestroyAppDisplayObjectContainer(nav);
			}
			if (Tips != null)
			{
				Tips.Destroy();
			}
			if (Loading != null)
			{
				((IDestroyable)Loading).Destroy();
			}
			UniSWFUtils.RemoveFromDisplayList(this);
			LinkageSWF.UnloadSwf(LinkageSWF.BATTLE_START,false);
			LinkageSWF.UnloadSwf(LinkageSWF.COMMON_ICON, false);
			Instance = null;
		}

		private void SetUpBg(Tribe areaBossTribe, bool isEvent)
		{
			var style = BackgroundStyle.EVENT;
			if (!isEvent)
			{
				switch (areaBossTribe)
				{
					case Tribe.DEMON:
						style = BackgroundStyle.DEMON;
						break;
					case Tribe.DRAGON:
						style = BackgroundStyle.DRAGON;
						break;
					case Tribe.GOD:
						style = BackgroundStyle.GOD;
						break;
				}
			}

			var bg = new BackgroundView(style, 1f, true);
			// Dividing by UniSWFUtils.fluidScale cancels that scale for the background, which is
			// then centred on the view origin.
			var adjastScale = 1f/UniSWFUtils.fluidScale;
			bg.scaleY = bg.scaleX = adjastScale;
			bg.x = -adjastScale * bg.width / 2f;
			bg.y = -adjastScale * bg.height / 2f;
			base.addChildAt(bg, 0);
		}

		private void SetupNavigationbar(bool isEvent)
		{
			nav =  MainBattleBridge.CreateQuestNavigationBar ("対戦準備", isEvent);

			var inv = 1f/UniSWFUtils.fluidScale; 
			nav.scaleY = nav.scaleX = inv;
			base.addChildAt (nav, base.numChildren - 1);
			nav.x = nav.width /2 * -1;
			nav.y = UnityEngine.Screen.height * 0.5f * -inv;
		}

		private void SetupLoading()
		{
			Loading = MainBattleBridge.CreateLoadingBar(null);
			base.addChild((DisplayObject)Loading);
			var loading = Loading as DisplayObject;
			if (loading == null)
			{
				return;
			}

			LayoutChild(loading, 0, 70);
			Loading.Progress = 0f;
		}

		private void LayoutChild(DisplayObject child, float globalX, float offsetY)
		{
			if (child == null)
			{
				return;
			}

			var inv = 1f/UniSWFUtils.fluidScale; 
			child.scaleY = child.scaleX = inv;
			// Converts a screen target into local coordinates, with offsetY scaled by the fluid
			// scale and measured from Screen.height. For example, height 1920, fluid scale 2 and
			// offset 70 give global Y 1780.
			var globalPos = new UnityEngine.Vector2(globalX, UnityEngine.Screen.height - offsetY * UniSWFUtils.fluidScale);
			var localPos = base.globalToLocal(globalPos);
			child.x = localPos.x;
			child.y = localPos.y;
		}

		IEnumerator SetupTips()
		{
			var init_cb = new Action<IDestroyable>((tips) =>
				{
					// Tips is set only inside this callback, so Destroy releases it only if the
					// bridge has invoked it.
					Tips = tips;
					var tipsView = tips as DisplayObject;
					LayoutChild(tipsView, (UnityEngine.Screen.width - tipsView.width) / 2, 500);
				});

			return MainBattleBridge.CreateTipsView(this,init_cb);
		}

		public IEnumerator Show()
		{
			// Loading setup, the tips coroutine and the 0.8 s fade run in parallel. The fade's
			// start makes the view visible at alpha 0 and plays the sound.
			return Routine.Parallel(Routine.Func(SetupLoading),SetupTips(),Routine.Tween(Tween.Create (0f,1f,0.8f,0f, Easing.easeInOutExpo).OnStart (() => 
				{
						base.visible = true;
						base.alpha = 0f;
						AudioManager.PlayAudioEvent("sfx_me001");
				}).OnUpdate((v) =>
					{
						base.alpha = v;
					})));
		}

		public IEnumerator Hide()
		{
			// Destroy runs only after the fade-out completes, so the view, its SWFs and Instance
			// stay alive until then.
			return Routine.Tween(Tween.Create(1f, 0f, 0.8f, 0f, Easing.easeInOutExpo).OnUpdate((v) =>
				{
					base.alpha = v;
				}).OnComplete(Destroy));
		}

		MovieClip SetAsset( MovieClip asset, string mcName, Env env )
		{
			var mc = asset.getChildByName<MovieClip> (mcName);
			mc.gotoAndStop (env.ToString().ToLower ());
			return mc;
		}
			
		ReversidColor GetColor( Env env )
		{
			// HELL and any unlisted Env share PURE_WHITE.
			switch (env) {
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
	}
}
