/*
 * Adds alpha blinking to the S-rank piece art. It wraps named child clips that the base
 * constructor has already loaded in BlinkView.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;

using pumpkin.display;

namespace BraleZo.ReversiD.Main.Views
{
	public class PieceBack_S : PieceBack
	{
		public PieceBack_S(RarityType type) : base(type)
		{
			mAsset_mc.addChild(CreateBlink("light_1_mc", 3));
			mAsset_mc.addChild(CreateBlink("flash_mc", 3));
			// Inserted at index 0, so this light draws behind the rest of the art.
			mAsset_mc.addChildAt(CreateBlink("light_2_mc", 3), 0);
		}

		private BlinkView CreateBlink(string name, float speed)
		{
			var mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, name);
			var blink = new BlinkView(mc);
			blink.BlinkAlpha(speed, 0, 1);
			
			return blink;
		}
	}
}
