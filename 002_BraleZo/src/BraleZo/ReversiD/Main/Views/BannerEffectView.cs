/*
 * Plays the banner particle clip in an endless frame loop at 30 frames per second.
 */
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Views
{
	public class BannerEffectView : BlinkView
	{
		pumpkin.display.MovieClip mEffect_mc;
		
		public BannerEffectView()
		{
			mEffect_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_PARTICLES, "BannerEffect");
			AddAsset(mEffect_mc);
			LoopFrame(mEffect_mc, 30);
		}

		public override void Destroy()
		{
			// The loop listener sits on the particle clip rather than on this view, so
			// BlinkView.Destroy alone would leave it attached.
			mEffect_mc.removeAllEventListeners(pumpkin.events.CEvent.ENTER_FRAME);
			
			base.Destroy();
		}
	}
}
