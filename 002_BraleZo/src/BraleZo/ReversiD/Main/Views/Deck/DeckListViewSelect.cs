/*
 * Deck list whose DeckView offers a single select action. The action reports the number of the
 * deck being shown.
 */
using System;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Views.Deck
{
		public class DeckListViewSelect : DeckListView
		{
				private Action<int> mSelectDeckCallback;

				public DeckListViewSelect( int deckCount, Action<int> swipeCallback, Action<int> selectDeckCallback, Action<int, int, bool> selectCardCallback ) : base( deckCount, swipeCallback, selectCardCallback )
				{
					mSelectDeckCallback = selectDeckCallback;
				}

				public override void Destroy()
				{
						base.Destroy();
				}

				protected override void Layout()
				{
						base.Layout();
				}

				/// <summary>
				/// mActiveDeck is read when the action fires, so the action reports the deck shown
				/// at that time.
				/// </summary>
				protected override DeckView CreateDeckView( Action<DeckView, int, bool> selectCardCallback )
				{
						return new DeckViewSelect( selectCardCallback, delegate( DeckView sender )
						{
									mSelectDeckCallback(mActiveDeck.No);
						} );
				}
		}
}
