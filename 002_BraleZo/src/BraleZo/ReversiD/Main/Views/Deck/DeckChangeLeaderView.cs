/*
 * Shows one deck inside a library asset together with a text clip, and passes card taps to a
 * callback supplied by the caller. The callback receives this container as the sender instead of
 * the inner DeckView. The constructor loads the "DeckChangeLeaderView" asset, builds a DeckView
 * sorted by level and filled with the given deck, and then looks up the text clip. SetPosition
 * later moves the deck and places the text underneath it.
 */
using System;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Models;
using pumpkin.display;
using pumpkin.geom;
using pumpkin.events;
using UnityEngine;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Views.Deck
{
		public class DeckChangeLeaderView : AppDisplayObjectContainer
		{
				// working
				private bool mIsDeckTutorial = false;

				// data
				private ImmutableCardDeckModel mDeck;
				private Action<DeckChangeLeaderView, int, bool> mSelectedCardCallback;

				// children
				public DeckView mDeckView_mc;
				private MovieClip mText_mc;

				public DeckChangeLeaderView( ImmutableCardDeckModel deck, Action<DeckChangeLeaderView, int, bool> selectedCardCallback )
				{
						mDeck = deck;
						mSelectedCardCallback = selectedCardCallback;
						
						AddChildren();
						
						Layout();
				}

				public override void Destroy()
				{
						mDeckView_mc.Destroy();
						base.Destroy();
				}

				public void ReloadAtIndex( int index )
				{
						mDeckView_mc.ReloadAtIndex( index );
				}

				public void SetPosition( Vector2 deckPos )
				{
						mDeckView_mc.x = deckPos.x;
						mDeckView_mc.y = deckPos.y;
						// The text sits 13 units below the bottom edge of the deck.
						mText_mc.y = mDeckView_mc.y + mDeckView_mc.height + 13;
						// Centres the text horizontally on the deck. For example, a deck at x 50
						// with width 600 and text width 200 gives text x 50 + 200 = 250.
						mText_mc.x = mDeckView_mc.x + (mDeckView_mc.width - mText_mc.width) / 2;
				}

				protected override void Layout()
				{
						base.Layout();
				}

				private void AddChildren()
				{
						AddAsset( LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "DeckChangeLeaderView" ));

						AddDeck();
						// SetPosition uses both the deck and this text clip, so it can only be
						// called after AddChildren has run in the constructor.
						mText_mc = AsMovieClip( mAsset_mc, "text_mc" );
				}

				private void AddDeck()
				{
						mDeckView_mc = new DeckView(( DeckView sender, int selectedIndex, bool isLongTouch ) =>
						{
								// Swaps the DeckView sender for this container, so the caller can
								// tell which leader view raised the tap.
								mSelectedCardCallback( this, selectedIndex, isLongTouch );
						}
						, null, CardSort.LEVEL );
						mDeckView_mc.Update( mDeck );
						mAsset_mc.addChild( mDeckView_mc );
				}
		}
}
