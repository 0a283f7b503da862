/*
 * Drives the evolution entry screen: a card box whose thumbnails are enabled only for cards that
 * have an evolution at the captured display time. An EvolutionResultStatus instance is shared with
 * the evolution screens pushed from here. When they mark a card evolved or an item purchased, the
 * next Appear drops the cached deck list so the base class fetches it again. A short tap validates
 * the card and pushes either the candidate list or the evolution screen directly. A navigation
 * option carrying a card unique id can trigger the same push once the table is built.
 */
using BraleZo.ReversiD.Main.Controllers.CardBox;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.CardBox;
using BraleZo.ReversiD.Models;
using pumpkin.display;
using pumpkin.events;

namespace BraleZo.ReversiD.Main.Controllers.CardBox
{
	/// <summary>
	/// Flags set by later evolution screens and read when returning to the card box.
	/// </summary>
	public class EvolutionResultStatus
	{
		public bool					EvolutedCard;
		public bool					PurchasedEvoItem;

		public EvolutionResultStatus()
		{
		}

		public bool CheckUpdateRequired()
		{
			bool required				= true;
			// Equality binds tighter than ||, so this is true when either flag is set; for
			// example, false and true gives false || (true == true), which is true.
			return EvolutedCard || PurchasedEvoItem == required;
		}

		public void Reset()
		{
			EvolutedCard				= false;
			PurchasedEvoItem			= false;
		}
	}

	public class EvolutionCardBoxViewController : CardBoxViewController
	{
		private EvolutionResultStatus	mResultStatus;

		private DeckValidator			mDeckValidator;
		/// <summary>
		/// Time snapshot from APIClock used for every evolution availability check, so the enabled
		/// thumbnails and the push decision agree.
		/// </summary>
		private double					mDisplayTime;

		/// <summary>
		/// Passing a null deck list makes the first Appear fetch it, with mWithCanEvolutionFlag
		/// sent to the API.
		/// </summary>
		public EvolutionCardBoxViewController( DisplayObjectContainer container ) : base( container, null )
		{
			Content							= global::Content.CARD_BOX_EVOLUTION_TOP;
			Title							= "進化 駒選択";

			mWithCanEvolutionFlag			= true;
			mResultStatus					= new EvolutionResultStatus();
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public override void Appear( bool animated, Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null )
		{
			// Checked before Reset, and mDisplayTime is refreshed before base.Appear so the
			// rebuilt thumbnails use the new time.
			if( mResultStatus.CheckUpdateRequired() ) {
				mDeckList					= null;
			}
			mResultStatus.Reset();

			mDisplayTime					= APIClock.Instance.Now;

			base.Appear( animated, destinationContent, navigationOptions );
		}

		override protected void DelegateSelectCard( CardBoxView sender, int index, CardThumbnail thumb )
		{
			ImmutableCardModel card			= thumb.Card;
			if( thumb.IsLongTouch == true ) {
				mDisplayTime				= APIClock.Instance.Now;
				CardSpecialInfo specialInfo = mDeckList.GetCardSpecialInfo( card );
				PresentModalCardDetailView( card as MutableCardModel, specialInfo, true, mDeckValidator, () => { mCardBoxView_mc.ReloadVisibleThumbnailAtIndex( index ); } );
			} else {
				PushNextViewControllerIfPossible( card );
			}
		}

		override protected void DelegateAppearCards( CardBoxView sender, int index, CardThumbnail thumb )
		{
			thumb.Enabled					= EvolutionValidator.ExistEvolutionCard( thumb.Card, mDisplayTime );
			thumb.CanEvolution				= thumb.Card.CanEvolution;
		}

		override protected void AddCardBoxView()
		{
			base.AddCardBoxView();

			CheckNavigationOptions();
		}

		override protected void OnDeckListRetrieved( MutableCardDeckTypeListModel deckTypeList )
		{
			mDeckValidator					= new DeckValidator( deckTypeList );
			mDisplayTime					= APIClock.Instance.Now;
		}

		private void CheckNavigationOptions()
		{
			if( mNavigationOptions == null || mNavigationOptions.CardUqId == null ) {
				return;
			}

			int index						= mDeckList.CardBox.SearchIndexByUqId( mNavigationOptions.CardUqId );
			if( index < 0 ) {
				return;
			}

			PushNextViewControllerIfPossible( mDeckList.CardBox[ index ] );
			// Options are cleared only after a matching card is found, so an unmatched id is tried
			// again on the next rebuild.
			mNavigationOptions				= null;
		}

		private void PushNextViewControllerIfPossible( ImmutableCardModel card )
		{
			EvolutionValidator.ShowExistEvolutionCardValidationAlertIfRequired( CameraHelper.AlertLayer, card, mDisplayTime, ( bool positive ) => {
				if( positive == false ) {
					return;
				}

				mSelectedCard				= card;
				mResultStatus.Reset();

				// With more than one candidate the player chooses from a list; otherwise the
				// evolution screen opens with index 0 and no check model.
				if( mSelectedCard.GetEvolutionCardsCount( mDisplayTime ) > 1 ) {
					PushEvolutionCardListViewController();
				} else {
					PushEvolutionViewController();
				}
			} );
		}

		private void PushEvolutionViewController()
		{
			// The card box view is hidden while the pushed screen is shown.
			mView_mc.visible				= false;
			var baseCard					= mSelectedCard as MutableCardModel;
			var next						= new EvolutionViewController( NavigationController.ContentView, mDeckValidator, null, mDeckList, baseCard, 0, mResultStatus );
			NavigationController.PushViewController( next );
		}

		private void PushEvolutionCardListViewController()
		{
			mView_mc.visible				= false;
			var baseCard					= mSelectedCard as MutableCardModel;
			var next						= new EvolutionCardListViewController( NavigationController.ContentView, mDeckValidator, mDeckList, baseCard, mResultStatus );
			NavigationController.PushViewController( next );
		}
	}
}
