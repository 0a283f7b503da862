/*
 * Wraps a win-count clip in a hidden container that takes over the clip's position. Build places a
 * gold number beside the clip's character, and Show pops the group in by scaling.
 */
using pumpkin.display;
using System.Collections;
using BraleZo.ReversiD.Utils;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Views
{
	public class WinCountView : DisplayObjectContainer
	{
		private BitmapFontDisplay winDisp;
		private MovieClip Asset;
    
		public WinCountView(MovieClip asset)
		{
			this.Asset = asset;
      
			// Moving the clip's offset onto the container makes later scaling pivot on the clip's
			// original spot.
			Vector2 pos = new Vector2(asset.x, asset.y);
			asset.x = 0;
			asset.y = 0;
			
			base.addChild(asset);
			
			base.x = pos.x;
			base.y = pos.y;
			asset.mouseEnabled = asset.mouseChildrenEnabled = false;
			
			base.visible = false;
		}
	
		public IEnumerator Show()
		{
			// Scale tweens from 0 to the current scaleX over 0.4 seconds, and the view turns
			// visible as the tween starts.
			return Routine2.Parallel(
				Tween.Create(0.0f, this.scaleX, 0.4f, 0.0f,Easing.easeOutBack)
					.OnStart(delegate { visible = true; })
					.OnUpdate(value => { this.scaleY = this.scaleX = value; })
					.ToRoutine());
		}
		
		public IEnumerator Build(int num)
		{
			int margin = (num < 10)? 10 : 0;
			MovieClip winCharacter = Asset.getChildByName<MovieClip>("winCharacter");
			DisplayObjectContainer winDispContainer = new DisplayObjectContainer();
			
			this.winDisp = BitmapFontDisplay.Create( NumberStyle.GOLD164, Align.CENTER, 1.0f);
			this.winDisp.Num = num;
			
			winDispContainer.y = 160;
			
			// With num 5 and a number 100 wide, totalWidth is 260, the container sits at x -80 and
			// the character at -80 + 50 + 10 + 75 = 55.
			float totalWidth = winDisp.Width + margin + 150;
			winDispContainer.x = (totalWidth - winDisp.width)/2 * -1;
			float charx = winDispContainer.x + winDisp.width/2 + margin + 75;
			
			winCharacter.x = charx;
			winDispContainer.addChild(winDisp);
			
			this.addChild (winDispContainer);
			
			yield return null;
		}
	}
}
