/*
 * Builds the stage selection overlay from the stageSelector SWF clip: a panel and a bar at the
 * content center, plus left and right arrows above and below it. The arrows are shown only while
 * the panel is closed and the scroll location leaves room in that direction. Opening hands the
 * region to StageSelectorPanel.
 */
using System.Collections;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.LandScape;

namespace BraleZo.ReversiD.LandScape
{
	public class StageSelector : DisplayObjectContainer
	{
		public StageSelector(MovieClip asset)
		{
			addChild(asset);
			// The content center is converted from camera to screen coordinates, so the panel and
			// the bar line up with the landscape content.
			var cp = LandScapeDefinition.CameraToScreen(LandScapeDefinition.CONTENT_CENTER_CAMERA);
			var h = LandScapeDefinition.CONTENT_HEIGHT_SCREEN;

			Panel = new StageSelectorPanel( asset.getChildByName<MovieClip>("panel"));
			addChild(Panel);
			Panel.x = cp.x;
			Panel.y = cp.y;
			Panel.scaleX = Panel.scaleY = LandScapeDefinition.ResourceToScreen;

			Bar = asset.getChildByName<MovieClip>("bar");
			Bar.x = cp.x;
			Bar.y = cp.y;
			Bar.scaleX = Bar.scaleY = LandScapeDefinition.ResourceToScreen;

			arrow_hvn_l = asset.getChildByName<MovieClip>("arrow_hvn_left");
			arrow_hvn_r = asset.getChildByName<MovieClip>("arrow_hvn_right");
			arrow_hvn_l.x = 0;
			arrow_hvn_r.x = Screen.width;
			arrow_hvn_r.y = arrow_hvn_l.y = cp.y-h/2;
			arrow_hvn_l.scaleX = arrow_hvn_l.scaleY = LandScapeDefinition.ResourceToScreen;
			arrow_hvn_r.scaleX = arrow_hvn_r.scaleY = LandScapeDefinition.ResourceToScreen;

			arrow_hl_l = asset.getChildByName<MovieClip>("arrow_hll_left");
			arrow_hl_r = asset.getChildByName<MovieClip>("arrow_hll_right");
			arrow_hl_l.x = arrow_hvn_l.x;
			arrow_hl_r.x = arrow_hvn_r.x;
			arrow_hl_l.y = cp.y+h/2;
			arrow_hl_r.y = arrow_hl_l.y;
			arrow_hl_l.scaleX = arrow_hl_l.scaleY = LandScapeDefinition.ResourceToScreen;
			arrow_hl_r.scaleX = arrow_hl_r.scaleY = LandScapeDefinition.ResourceToScreen;

			// The arrows are hidden first, then UpdateArrow(0) shows only the right ones, because
			// the panel starts closed.
			Reset();
			UpdateArrow(0);
		}

		public static StageSelector Create(DisplayObjectContainer container)
		{
			var instance = new StageSelector( new MovieClip("swf/stageSelector.swf:stageSelector") );
			container.addChild(instance);
			return instance;
		}
		public MovieClip Bar {get; private set;}
		public StageSelectorPanel Panel {get; private set;}
		public MovieClip arrow_hvn_l {get; private set;}
		public MovieClip arrow_hvn_r {get; private set;}
		public MovieClip arrow_hl_l {get; private set;}
		public MovieClip arrow_hl_r {get; private set;}

		public void Reset()
		{
			arrow_hvn_l.visible = false;
			arrow_hvn_r.visible = false;
			arrow_hl_l.visible = false;
			arrow_hl_r.visible = false;
		}

		public void UpdateArrow(float location)
		{
			// A location of 0 is the far left, so the left arrows hide there. At 1 the right
			// arrows hide. All arrows stay hidden while the panel is open.
			arrow_hvn_l.visible = arrow_hl_l.visible = location > 0 && Panel.IsClose;
			arrow_hvn_r.visible = arrow_hl_r.visible = location < 1 && Panel.IsClose;
		}

		public IEnumerator Open(LandscapeType Region)
		{
			// The arrows are hidden and the panel opens only when the returned routine runs, not
			// when Open is called.
			return Routine.Func(()=>{
				arrow_hvn_l.visible = arrow_hl_l.visible = false;
				arrow_hvn_r.visible = arrow_hl_r.visible = false;
				Panel.Open(Region);
			});
		}
	}
}
