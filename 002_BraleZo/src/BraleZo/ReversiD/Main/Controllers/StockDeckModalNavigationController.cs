/*
 * Hosts the stock deck screens in a modal navigation stack on the modal layer, with
 * StockDeckListViewController as its root. Create builds the controller with a callback that hides
 * the modal, passes the read deck to the caller's callback, and then destroys the controller. That
 * deck is null when the modal is closed without picking one.
 */
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using pumpkin.display;
using System;

namespace BraleZo.ReversiD.Main.Controllers
{
	public class StockDeckModalNavigationController : ModalNavigationController
	{
		private DeckValidator mDeckValidator;
		private ICardDeck mTargetCardDeck;
		private Action<StockDeckModel> mDismissCallback;

		public StockDeckModalNavigationController(DisplayObjectContainer container, DeckValidator deckValidator, ICardDeck targetCardDeck, Action<StockDeckModel> dismissCallback) :
			base(container, true)
		{
			mDeckValidator = deckValidator;
			mTargetCardDeck = targetCardDeck;
			mDismissCallback = dismissCallback;
		}

		public static StockDeckModalNavigationController Create(DeckValidator deckValidator = null, ICardDeck targetCardDeck = null, Action<StockDeckModel> dismissCallback = null)
		{
			StockDeckModalNavigationController controller = null;
			// The variable is declared before assignment so the lambda can capture it and hide or
			// destroy this same controller.
			controller = new StockDeckModalNavigationController(CameraHelper.ModalLayer, deckValidator, targetCardDeck, (targerReadStockDeck) => {
				controller.Disappear(true);
				if (dismissCallback != null)
				{
					dismissCallback(targerReadStockDeck);
				}
				controller.Destroy();
				controller = null;
			});
			// Closing through this button uses Dismiss(), which passes null as the deck.
			controller.AddCloseButton();
			controller.Appear(true);
			return controller;
		}

		protected override AppViewController CreateTopViewController(Content destinationContent)
		{
			var controller = new StockDeckListViewController(ContentView, mDeckValidator, mTargetCardDeck, Dismiss);
			return controller;
		}

		protected override void Dismiss()
		{
			if (mDismissCallback != null)
			{
				// The callback is cleared after its first call, so a close and a deck pick cannot
				// both dismiss the modal.
				mDismissCallback(null);
				mDismissCallback = null;
			}
		}

		/// <summary>
		/// This overload is handed to the root list screen as its deck callback.
		/// </summary>
		private void Dismiss(StockDeckModel targetReadStockDeck)
		{
			if (mDismissCallback != null)
			{
				mDismissCallback(targetReadStockDeck);
				mDismissCallback = null;
			}
		}
	}
}
