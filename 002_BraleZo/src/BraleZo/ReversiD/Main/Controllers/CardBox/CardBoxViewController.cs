/*
 * Shows the player's card box as a sortable, filterable table and opens card details on long
 * touch. On appear, the deck list passed to the constructor is used directly; when it is null, it
 * is fetched from DeckListAPI under a scene lock, and the normal deck list is kept. The table view
 * is torn down on every disappear and rebuilt from the cached deck list on the next appear, with
 * the last reported scroll position restored. Subclasses extend it through the virtual select,
 * appear-cards, view-creation and retrieval hooks.
 */
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Controllers.CardBox;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.CardBox;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers.CardBox
{
	public class CardBoxViewController : AppViewController
	{
		/// <summary>
		/// Last scroll offset reported by the table through OnScroll. It starts at float.MaxValue
		/// until the first report and survives view rebuilds, so ScrollTo can restore it.
		/// </summary>
		protected float							mScrollY							= float.MaxValue;

		protected MutableCardDeckListModel		mDeckList;
		protected MutableCardBoxModel			mFilteredCardBox;
		protected ImmutableCardModel			mSelectedCard;

		protected bool							mWithCanEvolutionFlag;

		/// <summary>
		/// Current filter, reapplied to a fresh copy of the card box each time the view is rebuilt.
		/// </summary>
		protected CardFilter					mDeckFilter;
		protected CardBoxView					mCardBoxView_mc;

		public CardBoxViewController( DisplayObjectContainer container, MutableCardDeckListModel deckList ) : base( container )
		{
			this.mDeckList = deckList;
		}

		override public void Appear( bool animated, Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null )
		{
			base.Appear( animated, destinationContent, navigationOptions );
            if( mDeckList == null ) {
				RetrieveDeckList();
			} else {
				AddCardBoxView();
			}
		}

		public override void Disappear( bool animated )
		{
			RemoveCardBoxView();
			CardThumbnailSpecialInfo.StopSyncEngine();
			base.Disappear( animated );
		}

		public override void Destroy ()
		{
			mDeckList						= null;
			RemoveCardBoxView();
			CardThumbnailSpecialInfo.StopSyncEngine();
			base.Destroy();
		}

		override public bool PreferredNavigationBarShadowHidden()
		{
			return true;
		}

		override public NavigationBarStyle PreferredNavigationBarStyle()
		{
			// The event style, subtitle and icon are used only when a deck list is present and it
			// is not a normal one; before loading, the defaults apply.
			return mDeckList != null && mDeckList.IsNormal == false ? NavigationBarStyle.BLC_MOON : NavigationBarStyle.LIGHT_NAVY;
		}

		override public string PreferredNavigationBarSubTitle()
		{
			return mDeckList != null && mDeckList.IsNormal == false ? "イベント" : null;
		}

		override public NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
		{
			return mDeckList != null && mDeckList.IsNormal == false ? NavigationBarTitleIcon.EVENT : NavigationBarTitleIcon.NONE;
		}

		virtual protected void DelegateSelectCard( CardBoxView sender, int index, CardThumbnail thumb )
		{
			ImmutableCardModel card = thumb.Card;
			if( card == null )
			{
				UnityEngine.Debug.LogError( "Logic error.Card is null.\n" );
				return;
			}
			// Only a long touch reacts here. The completion callback refreshes the thumbnail at
			// the same index once the detail modal closes, so edits made there show in the table.
			if( thumb.IsLongTouch == true ) {
				CardSpecialInfo specialInfo = mDeckList.GetCardSpecialInfo( card );
				PresentModalCardDetailView( card as MutableCardModel, specialInfo, true, () => { mCardBoxView_mc.ReloadVisibleThumbnailAtIndex( index ); } );
			}
		}

		virtual protected void DelegateAppearCards( CardBoxView sender, int index, CardThumbnail thumb )
		{
		}

		protected void DelegateSelectCardSort( CardBoxView sender, CardSort sort )
		{
			// The sort is stored on the deck list as well as on the filtered copy, so a later
			// rebuild that copies the box again keeps the chosen order.
			mDeckList.SortOrder				= sort;
			mFilteredCardBox.SortOrder		= sort;
			mCardBoxView_mc.ReloadTable();
		}

		protected void DelegateSelectDeckFilter( CardBoxView sender, CardFilter filter )
		{
			mDeckFilter						= filter;
			// A new filtered copy replaces the old one, and the table is rebuilt rather than
			// reloaded because its contents change.
			mFilteredCardBox				= mDeckList.CopyCardBoxByFilter( filter );
			mCardBoxView_mc.BuildTable( mFilteredCardBox, mDeckFilter );
		}

		virtual protected CardBoxView CreateCardBoxView()
		{
			return new CardBoxView( LayoutUtils.TAB_BAR_H, mDeckList.DeckCount );
		}

		virtual protected void AddCardBoxView()
		{
			mFilteredCardBox				= mDeckList.CopyCardBoxByFilter( mDeckFilter );

			// The previous view is destroyed first, so at most one table is attached to mView_mc.
			RemoveCardBoxView();
			// Read before the new view's ScrollCallback is wired, so a scroll reported while
			// BuildTable runs cannot replace the offset that ScrollTo restores.
			float scrollY					= this.mScrollY;

			mCardBoxView_mc					= CreateCardBoxView();
			mCardBoxView_mc.DelegateSelectCard			= DelegateSelectCard;
			mCardBoxView_mc.DelegateAppearCards 		= DelegateAppearCards;
			mCardBoxView_mc.DelegateSelectCardSort		= DelegateSelectCardSort;
			mCardBoxView_mc.DelegateSelectDeckFilter	= DelegateSelectDeckFilter;
			mCardBoxView_mc.ScrollCallback				= OnScroll;
			mView_mc.addChild( mCardBoxView_mc );

			mCardBoxView_mc.BuildTable( mFilteredCardBox, mDeckFilter );
			mCardBoxView_mc.ScrollTo( scrollY );
		}

		virtual protected void OnDeckListRetrieved( MutableCardDeckTypeListModel deckTypeList )
		{
		}

		private void RetrieveDeckList()
		{
			var api								= new DeckListAPI( UserManager.Instance.Session );
			api.RegisterCallback( ( AppAPI sender, MutableCardDeckTypeListModel deckList ) => {
                // The unlock is deferred by UNLOCK_DELAY_TIME while the view is built at once; the
                // error path unlocks immediately and shows an alert.
                Timer.SetTimeout( UNLOCK_DELAY_TIME, () => MainScene.Instance.Unlock() );
				mDeckList						= deckList.GetDeckList( DeckType.NORMAL );
				OnDeckListRetrieved( deckList );
				AddCardBoxView();
			},
			( AppAPI sender, APIError apiError ) => {
				MainScene.Instance.Unlock();
				AlertsFactory.CreateAPIError( CameraHelper.AlertLayer, apiError );
			} );
			// The lock is taken after the callbacks are registered and before the request is sent;
			// each callback releases it.
			MainScene.Instance.Lock( true );
			api.Send( mWithCanEvolutionFlag );
		}

		private void RemoveCardBoxView()
		{
			if( mCardBoxView_mc != null )
			{
				mCardBoxView_mc.Destroy();
				mView_mc.removeChild( mCardBoxView_mc );
				mCardBoxView_mc					= null;
			}
		}

		private void OnScroll( float now )
		{
			mScrollY							= now;
		}
	}
}
