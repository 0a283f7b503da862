/*
 * A navigation panel view whose Show returns a TweenerObj from the pumpkin tweener library.
 */
using pumpkin.tweener;

namespace BraleZo.ReversiD.Main.Views.LiliaNav
{
	public interface IRriraNaviPanelView {
		TweenerObj Show ();
	}
}
