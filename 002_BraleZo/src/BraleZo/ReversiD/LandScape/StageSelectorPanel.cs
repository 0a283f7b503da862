/*
 * Animates the region panel that slides in over the landscape. Open picks the region's frames,
 * sizes the background and tweens the panel to y=0 while the title fades in. Close tweens it back
 * off-screen and starts the landscape zoom-out. IsClose becomes true only when that tween
 * completes.
 */
using pumpkin.display;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.LandScape;

namespace BraleZo.ReversiD.LandScape
{
	public class StageSelectorPanel : DisplayObjectContainer
	{
		MovieClip Asset;
		MovieClip bg;
		MovieClip title;
		MovieClip dummy;
		LandscapeType Region;

		public StageSelectorPanel(MovieClip asset)
		{
			Asset = asset;
			addChild(asset);
			bg = asset.getChildByName<MovieClip>("bg");
			title = asset.getChildByName<MovieClip>("title");
			dummy = asset.getChildByName<MovieClip>("dummy");
			PrepareAssets();
			Reset();
		}

		public void Reset()
		{
			Asset.x = 0;
			// Reset runs after PrepareAssets in the constructor, so the initial y is bg.height no
			// matter which region is set.
			Asset.y = bg.height;
			title.alpha = 0;
			title.visible = false;
			IsClose = true;
		}

		public bool IsClose {get; private set;}
		private float BGResetY 
		{
			get{return Region == LandscapeType.HEAVEN ? bg.height : -bg.height;} 
		}

		void PrepareAssets()
		{
			var h = LandScapeDefinition.CONTENT_HEIGHT_SCREEN;
			h += LandScapeDefinition.BANNER_HEIGHT_SCREEN;
			// The background height is content plus banner height, converted to resource units,
			// plus 100.
			h *= LandScapeDefinition.ScreenToResource;
			h += 100;
			bg.height = h;
			bg.gotoAndStop((int)Region);
			title.gotoAndStop((int)Region);
			dummy.gotoAndStop((int)Region);
			// For HEAVEN the panel starts bg.height below, and for other regions bg.height above.
			// Close returns it to the same side.
			Asset.y = BGResetY;
		}

		public void Open(LandscapeType region)
		{
			IsClose = false;
			// Region must be set before PrepareAssets, so the frames and the start offset match
			// the new region.
			Region = region;
			PrepareAssets();
			Tween.Create(Asset.y, 0, 0.4f, 0, Easing.easeOutBack)
				.OnUpdate(v=>Asset.y = v)
				.Play();
			Tween.Create(title.alpha, 1, 0.55f, 0.2f, Easing.easeInOutExpo)
				.OnStart(()=>{title.visible = true;})
				.OnUpdate(v=>title.alpha = v)
				.Play();
		}

		public void Close()
		{
			// The title hides at once, and IsClose stays false until the slide ends, so
			// StageSelector keeps the arrows hidden during the animation.
			Tween.Create(Asset.y, BGResetY, 0.3f, 0, Easing.easeOutQuad)
				.OnStart(()=>{UnityUtils.StartCoroutine(LandscapePresentation.ZoomOut());})
				.OnUpdate(v=>Asset.y = v)
				.OnComplete(()=>{IsClose = true;})
				.Play();
			title.alpha = 0;
			title.visible = false;
		}
	}
}
