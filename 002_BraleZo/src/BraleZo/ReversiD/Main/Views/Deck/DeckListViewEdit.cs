/*
 * Turns the deck list into an editing screen. Its DeckView variant carries three extra actions:
 * edit deck, change leader and clear deck. Each action reports the number of the deck currently
 * shown.
 */
using System;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Views;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views.Deck
{
		public class DeckListViewEdit : DeckListView
		{
				//data
				private Action<int> mSelectEditDeckCallback;
				private Action<int> mSelectChangeLeaderCallback;
				private Action<int> mSelectClearDeckCallback; 
				private Action<int, DeckView> mSelectChangeShowElemCallback;

				/// <summary>
				/// swapCallback and selectCardCallback go to the base class; the three action
				/// callbacks are kept here.
				/// </summary>
				public DeckListViewEdit( int deckCount, Action<int> swapCallback, Action<int, int, bool> selectCardCallback, Action<int> selectEditDeckCallback, Action<int> selectChangeLeaderCallback, Action<int> selectClearDeckCallback ) : base( deckCount, swapCallback, selectCardCallback )
				{
						this.mSelectEditDeckCallback = selectEditDeckCallback;
						this.mSelectChangeLeaderCallback = selectChangeLeaderCallback;
						this.mSelectClearDeckCallback = selectClearDeckCallback;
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
				/// Each lambda reads mActiveDeck when it is invoked, so it always reports the deck
				/// on screen at that moment, not the deck present when the view was built.
				/// </summary>
				protected override DeckView CreateDeckView( Action<DeckView, int, bool> selectCardCallback )
				{
						return new DeckViewEdit( selectCardCallback,
												( DeckView sender ) =>
														{
																this.mSelectEditDeckCallback( this.mActiveDeck.No );
														}
						                        ,
												( DeckView sender ) =>
														{
																this.mSelectChangeLeaderCallback( this.mActiveDeck.No );
														}
						                        ,
												( DeckView sender ) =>
				                                        {
                                                            this.mSelectClearDeckCallback( this.mActiveDeck.No );
                                                        }
						);
				}
		}
}
