/*
 * Shows one deck at a time under a page indicator and lets the user swipe between decks. Swipes
 * from the scene's shared recognizer are turned into the number of the neighbouring deck and sent
 * through the swipe callback. Change then takes the deck to display, records the slide direction
 * and animates the DeckView in from the matching screen edge. The DeckView is built on the first
 * Change or Reload through the overridable CreateDeckView. After that it is reused and only
 * refilled. Card taps go to the edit callback together with the active deck number.
 */
using BraleZo.ReversiD.Models;
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views.Deck
{
		public class DeckListView : AppDisplayObjectContainer
		{
				protected ImmutableCardDeckModel mActiveDeck;
				protected DeckView mDeckView_mc = null;

				private int mDeckCount;
				private Rect mMaxRect;
				private float mResizedScale;
				private GestureType mType;
				private bool mLockedPlate = false;

				// data
				private Action<int> mSwipeCallback;
				private Action<int, int, bool> mEditCardCallback;

				// children
				private PageControl mPageControl_mc;
				private bool mIsMoving;

				public DeckListView( int deckCount, Action<int> swipeCallback, Action<int, int, bool> editCardCallback )
				{
						// This subscription is removed in Destroy and toggled by Lock.
						MainScene.Instance.SwipeRecognizer.SwipeGestureEvent += this.OnSwipeEvent;
						mDeckCount = deckCount;
						mSwipeCallback = swipeCallback;
						mEditCardCallback = editCardCallback;
						// The MaxRect setter also derives mResizedScale, which AddChildren and
						// Layout rely on, so it must be set first.
						MaxRect = LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR;
						AddChildren();
						Layout();
				}

				/// <summary>
				/// Converts the deck's local position to stage coordinates. It needs Change or
				/// Reload to have created the deck view.
				/// </summary>
				public Vector2 GlobalDeckPosition { get { return mDeckView_mc.parent.localToGlobal( new Vector2( mDeckView_mc.x, mDeckView_mc.y ) ); } }

				public override void Destroy()
				{
						MainScene.Instance.SwipeRecognizer.SwipeGestureEvent -= OnSwipeEvent;
						RemoveDeckView();
						base.Destroy ();
				}

				public override void Lock( bool isLock )
				{
						base.Lock( isLock );

						// Clearing the gesture makes the next AddDeckView show the deck in place
						// without a slide.
						mType = GestureType.UNKNOWN;

						if( isLock )
						{
								MainScene.Instance.SwipeRecognizer.SwipeGestureEvent -= this.OnSwipeEvent;
						}
						else
						{
								// Removing the handler before adding it keeps exactly one
								// subscription even when Lock(false) is called repeatedly.
								MainScene.Instance.SwipeRecognizer.SwipeGestureEvent -= this.OnSwipeEvent;
								MainScene.Instance.SwipeRecognizer.SwipeGestureEvent += this.OnSwipeEvent;
						}
				}

				public void LockCardTable( bool locked )
				{
						// The stored state is reapplied after each slide or snap-back, because
						// those lock the plate while they run.
						mLockedPlate = locked;

						if( mDeckView_mc != null )
						{
								mDeckView_mc.LockPlate( mLockedPlate );
						}
				}

				public void Change( ImmutableCardDeckModel deck, int force = 0 )
				{
						mActiveDeck = deck;
						// Deck numbers start at 1 and page indices at 0.
						mPageControl_mc.SelectedIndex = deck.No - 1;

						// A force of -1 slides the deck in from the left and 1 from the right. A
						// force of 0 keeps whatever gesture was last recorded.
						if( force == -1 )
						{
								mType = GestureType.SWIPE_TO_RIGHT;
						}
						else if( force == 1 )
						{
								mType = GestureType.SWIPE_TO_LEFT;
						}

						this.AddDeckView();
				}

				public void Reload()
				{
						this.AddDeckView();
				}

				public DeckView DeckView { get { return mDeckView_mc; } }
				public Rect MaxRect
				{
						get { return mMaxRect; }
						set
						{
								mMaxRect = value;
								// Scale is measured against a 1024-wide design. For example, a
								// width of 768 gives 0.75.
								mResizedScale = mMaxRect.width / 1024;
						}
				}

				protected override void Layout()
				{
						base.Layout();

						mAsset_mc.y = mMaxRect.y;
						Scale( mPageControl_mc, mResizedScale );
						// Centres the page control horizontally on the stage.
						mPageControl_mc.x = (LayoutUtils.STAGE_W - mPageControl_mc.width) * 0.5f;
						mPageControl_mc.y = 10 * mResizedScale;
				}

				protected virtual DeckView CreateDeckView( Action<DeckView, int, bool> selectCardCallback )
				{
						return new DeckView( selectCardCallback, null, CardSort.LEVEL );
				}

				private void AddChildren()
				{
						AddAsset();

						this.AddPageControl();
				}

				private void AddPageControl()
				{
						mPageControl_mc = new PageControl( mDeckCount );
						mAsset_mc.addChild( mPageControl_mc );
				}

				private void AddDeckView()
				{
						if( mDeckView_mc == null )
						{
								mDeckView_mc = this.CreateDeckView( ( DeckView sender, int index, bool isLongTouch ) =>
								{
										if (mIsMoving) return;

										mEditCardCallback( mActiveDeck.No, index, isLongTouch );
								} );

								float resizedScale = mResizedScale;

								float width = mDeckView_mc.width * resizedScale;
								float height = mDeckView_mc.height * resizedScale;

								// Places the deck 10 scaled units below the page control.
								mDeckView_mc.y = mPageControl_mc.height + mPageControl_mc.y + 10 * resizedScale;

								// Shrinks the deck further if its bottom edge would pass the
								// height of MaxRect. For example, with height 600, deck y 80 and a
								// scaled height of 720, deltaScale is 0.75, so the scale is
								// multiplied by 0.75.
								float deltaScale = mMaxRect.height / (mDeckView_mc.y + height);
								if( deltaScale < 1 )
								{
										resizedScale *= deltaScale;
										width = mDeckView_mc.width * resizedScale;
										height = mDeckView_mc.height * resizedScale;
								}

								Scale( mDeckView_mc, resizedScale );
								// Centres the deck using its scaled width.
								mDeckView_mc.CenterX = (LayoutUtils.STAGE_W - width) * 0.5f;
								mAsset_mc.addChild( mDeckView_mc );
								// Vertically centres the whole asset inside MaxRect.
								mAsset_mc.y = ((mMaxRect.height - mAsset_mc.height) * 0.5f) + mMaxRect.y;
						}

						// Runs on every call and refills the existing view with the active deck.
						mDeckView_mc.Update( mActiveDeck );

						var centerX = mDeckView_mc.CenterX;
						var fromX = centerX;
						// After a left swipe the next deck enters from the right edge, and after a
						// right swipe from the left edge. Any other gesture starts at centre, so
						// there is no visible slide.
						switch( mType )
						{
						case GestureType.SWIPE_TO_LEFT:
								fromX = UnityEngine.Screen.width;
								break;
						case GestureType.SWIPE_TO_RIGHT:
								fromX = UnityEngine.Screen.width * -1;
								break;
						}

						// Reapplies the stored lock state, because a new deck view starts without
						// it.
						this.LockCardTable( mLockedPlate );
						MoveDeck( fromX, centerX );
				}

				private void MoveDeck( float fromX, float toX )
				{
						// The plate stays locked during the tween. Completion restores the stored
						// state rather than simply unlocking.
						mDeckView_mc.LockPlate( true );

						mDeckView_mc.ShowFromTo
						(
								fromX,
								toX,
								0.3f,
								0f,
								() =>
								{
										mDeckView_mc.LockPlate( mLockedPlate );
								}
						);
				}

				/// <summary>
				/// Returns a dragged or rejected deck to its resting place, locking the plate while
				/// it moves.
				/// </summary>
				private void BackDeck()
				{
						mDeckView_mc.LockPlate( true );

						mDeckView_mc.Back
						(
								0.2f,
								0f,
								() =>
								{
										mDeckView_mc.LockPlate( mLockedPlate );
								}
						);
				}

				private void RemoveDeckView()
				{
						if( mDeckView_mc != null )
						{
								mDeckView_mc.Destroy();
								mAsset_mc.removeChild( mDeckView_mc );
								mDeckView_mc = null;
						}
				}

				private void OnSwipeEvent( object sender, SwipeGestureEventArgs args )
				{
						// Swipes are ignored until a deck view exists and while an alert is
						// showing.
						if( mDeckView_mc == null ){ return; }

						if( BraleZo.ReversiD.Alerts.Alert.IsActive )
						{
								return;
						}

						mType = args.Type;
						bool noSwipe = true;

						switch( mType )
						{
						case GestureType.SWIPE_TO_RIGHT:
								// Decks are numbered 1 to mDeckCount. At either end the swipe is
								// not forwarded and the deck snaps back.
								if( mActiveDeck.No > 1 )
								{
										mSwipeCallback(mActiveDeck.No - 1);
										this.PlaySwapeSE();
										noSwipe = false;
								}
								break;
						case GestureType.SWIPE_TO_LEFT:
								if( mActiveDeck.No < mDeckCount )
								{
										mSwipeCallback( mActiveDeck.No + 1 );
										this.PlaySwapeSE();
										noSwipe = false;
								}
								break;
						// While the finger moves, running tweens stop and the deck follows the
						// finger's offset from centre.
						case GestureType.MOVING_FINGER:
								RemoveTweens( mDeckView_mc );
								mDeckView_mc.x = args.Direction.x + mDeckView_mc.CenterX;
								noSwipe = false;
								break;
						default:
								break;
						}

						// Every gesture that neither changed the deck nor dragged it makes the
						// deck snap back.
						if( noSwipe )
						{
								BackDeck();
						}
				}

				private void PlaySwapeSE()
				{
						BraleZo.ReversiD.Audio.AudioManager.Instance.PlaySE( SE_MAIN.PAGING );
				}
		}
}
