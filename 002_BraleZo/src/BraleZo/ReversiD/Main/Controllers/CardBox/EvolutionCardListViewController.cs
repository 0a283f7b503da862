/*
 * Shows the evolution candidates for one base card and pushes the evolution screen for the chosen
 * one. The candidates come from CardBoxEvolutionCheckAPI on the first appear and are cached; the
 * list view is destroyed on disappear and rebuilt from the cache. The deck validator, deck list
 * and EvolutionResultStatus are those handed over by the card box screen and are passed on
 * unchanged to EvolutionViewController.
 */
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.CardBox;
using BraleZo.ReversiD.Models;
using pumpkin.display;
using pumpkin.events;

namespace BraleZo.ReversiD.Main.Controllers.CardBox
{
	public class EvolutionCardListViewController : AppViewController
	{
		private EvolutionResultStatus				mResultStatus;
		private DeckValidator						mDeckValidator;
		private MutableCardDeckListModel			mDeckList;
		private MutableCardModel					mBaseCard;
		private MutableEvolutionCheckModel			mEvolutionCheck;

		private EvolutionCardListView				mListView_mc;

		public EvolutionCardListViewController( DisplayObjectContainer container, DeckValidator deckValidator, MutableCardDeckListModel deckList, MutableCardModel baseCard, EvolutionResultStatus resultStatus ) : base( container )
		{
			Content										= global::Content.CARD_BOX_EVOLUTION_LIST;
			Title										= "進化 合成";

			mDeckValidator								= deckValidator;
			mDeckList									= deckList;
			mBaseCard									= baseCard;
			mResultStatus								= resultStatus;
		}

		override public void Appear( bool animated, Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null )
		{
			// When a pushed evolution screen has marked a card evolved, this screen pops itself
			// without rebuilding and returns to the card box, which then reloads its deck list.
			if( mResultStatus.EvolutedCard ) {
				Back();
				return;
			}

			base.Appear( animated, destinationContent, navigationOptions );

			if( mEvolutionCheck == null ) {
				RetrieveEvolutionCheck();
			} else {
				AddListView();
			}
		}

		public override void Disappear( bool animated )
		{
			RemoveListView();
			base.Disappear( animated );
		}

		public override void Destroy()
		{
			RemoveListView();
			base.Destroy();
		}

		public void RetrieveEvolutionCheck()
		{
			var api										= new CardBoxEvolutionCheckAPI( UserManager.Instance.Session );
			api.RegisterCallback( ( AppAPI sender, ImmutableCardModel originalCard, MutableEvolutionCheckModel check ) => {
				mEvolutionCheck							= check;
				MainScene.Instance.Unlock();
				AddListView();
			},
			( AppAPI sender, APIError apiError ) => {
				MainScene.Instance.Unlock();
				// The pop runs when the error alert is dismissed, since without the check model
				// there is nothing to list.
				AlertsFactory.CreateAPIError( CameraHelper.AlertLayer, apiError, ( IAlert alert, int index ) => { Back(); } );
			} );
			MainScene.Instance.Lock( true );
			api.Send( mBaseCard );
		}

		private void AddListView()
		{
			RemoveListView();
			// The first callback pushes the evolution screen for the tapped candidate index. The
			// second opens a detail modal on a mutable copy of that candidate's card, with no
			// special info.
			mListView_mc							= new EvolutionCardListView( mEvolutionCheck.EvolutionCards, ( int index ) => { PushEvolutionViewController( index ); }, ( int index, bool isLongTouch ) => {
				ImmutableCardModel card				= mEvolutionCheck.EvolutionCards[index].Card;
				MutableCardModel copy				= card.CopyAsMutableCardModel();
				PresentModalCardDetailView( copy, null, false, null );
			} );
			mView_mc.addChild( mListView_mc );
		}

		private void RemoveListView()
		{
			if( mListView_mc != null ) {
				mListView_mc.Destroy();
				mView_mc.removeChild( mListView_mc );
				mListView_mc						= null;
			}
		}

		private void PushEvolutionViewController( int index )
		{
			// The tapped index is handed over together with the cached check model and the shared
			// result status.
			var next								= new EvolutionViewController( NavigationController.ContentView, mDeckValidator, mEvolutionCheck, mDeckList, mBaseCard, index, mResultStatus );
			NavigationController.PushViewController( next );
		}

		private void Back()
		{
			NavigationController.PopViewController();
		}
	}
}
