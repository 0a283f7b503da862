/*
 * Shows a deck while the user picks a new leader. An instruction text clip, taken from its own
 * asset, sits 30 units below the plate. The view borrows DeckViewEdit's layout height so both
 * variants scale the same way. The text is recentred on the plate after every Update.
 */
using UnityEngine;

using pumpkin.display;
using pumpkin.text;
using pumpkin.utils;
using pumpkin.events;
using pumpkin.tweener;

using BraleZo.ReversiD;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;



using BraleZo.ReversiD.UIControls;

using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Views.Deck
{
	public class DeckViewLeader : DeckView
	{
		
		private MovieClip mText_mc;
		
		public DeckViewLeader(System.Action<DeckView, int, bool> selectCardCallback) : base(selectCardCallback)
		{
			this.mPSDDeckHeight = DeckViewEdit.PSD_HEIGHT;
			
			AddFooter();
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
		
		public override void Update(ImmutableCardDeckModel deck)
		{
			base.Update(deck);
			
			// The text is centred on the plate width. For example, a text width of 600 gives x =
			// (966 - 600) / 2 = 183.
			mText_mc.x = (PSD_PLATE_WIDTH - mText_mc.width) * 0.5f;
		}
		
		private void AddFooter()
		{
			MovieClip footer = LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "DeckChangeLeaderView");
			// Only the text_mc child is added to this view; its parent footer clip is not.
			mText_mc = AppDisplayObjectContainer.AsMovieClip(footer, "text_mc");
			mText_mc.y = PSD_PLATE_HEIGHT + 30;
			mAsset_mc.addChild(mText_mc);
		}
		
	}
}
