/*
 * Fills the view with a movie clip loaded from the menu asset library, plus a TreeBoardScrollView
 * built on that clip and placed just below the navigation bar. Destroy calls the scroll view's
 * Destroy before the base teardown.
 */
using UnityEngine;

using pumpkin.display;
using pumpkin.events;


using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Views.Menu
{
	public class HistoryView : AppDisplayObjectContainer
	{

		private TreeBoardScrollView	mTreeBoardView_mc;

		public HistoryView()
		{

			AddChildren();

			Layout();

		}

		public override void Destroy()
		{
			mTreeBoardView_mc.Destroy();

			base.Destroy();
		}

		protected override void Layout()
		{
			base.Layout();

		}
		private void AddChildren()
		{
			// The loaded clip is handed to the scroll view, and the scroll view itself is added to
			// this container rather than to the clip.
			mAsset_mc	= LinkageSWF.CreateMovieClip(LinkageSWF.MENU, "HistoryView");
			AddTreeBoard(mAsset_mc);
		}

		private void AddTreeBoard( DisplayObjectContainer detail_mc )
		{

			mTreeBoardView_mc	= new TreeBoardScrollView(detail_mc);
			mTreeBoardView_mc.y	= LayoutUtils.NAV_BAR_H;

			addChild( mTreeBoardView_mc );
		}





	}//HistoryView
}//namespace
