/*
 * A modal navigation controller whose top screen is an EventDeckListViewController for one battle
 * area. That screen's complete action and this controller's own Dismiss both go to the dismiss
 * callback, which fires at most once. On Destroy it can unload all materials, depending on a
 * constructor flag.
 */
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers.Deck
{
	public class EventDeckModalNavigationController : ModalNavigationController
	{
		private bool mUnloadAllMaterialsOnDestroy;

		private MutableCardDeckListModel mDeckList;

		private ImmutableBattleAreaModel mBattleArea;

		private Action<MutableCardDeckListModel> mDismissCallback;

		private EventDeckListViewController mDeckListViewController;

		public EventDeckModalNavigationController ( DisplayObjectContainer container, MutableCardDeckListModel deckList, ImmutableBattleAreaModel battleArea, bool connectLiveServerOnDismiss, bool unloadAllMaterialsOnDestroy, Action<MutableCardDeckListModel> dismissCallback ) : base ( container, connectLiveServerOnDismiss )
		{
			this.mBattleArea = battleArea;
			this.mDismissCallback   = dismissCallback;

			mUnloadAllMaterialsOnDestroy = unloadAllMaterialsOnDestroy;

			mDeckList = deckList;
		}

		public override void Appear ( bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null )
		{
			base.Appear ( animated, destinationContent, navigationOptions );
		}

		public override void Disappear ( bool animated )
		{
			base.Disappear ( animated );
		}

		public override void Destroy ()
		{
			// Every material is unloaded only when the creator asked for it, and this happens
			// before the base teardown.
			if ( mUnloadAllMaterialsOnDestroy )
			{
				MaterialManager.UnloadAllMaterials ();
			}

			this.mDeckListViewController = null;

			base.Destroy ();
		}

		protected override AppViewController CreateTopViewController ( Content destinationContent )
		{
			// The Dismiss(deckList) overload becomes the list screen's completion callback.
			mDeckListViewController = new EventDeckListViewController ( ContentView, mDeckList, mBattleArea, Dismiss );

			return mDeckListViewController;
		}

		protected void Dismiss ( MutableCardDeckListModel deckList )
		{
			if ( mDismissCallback != null )
			{
				mDismissCallback ( deckList );

				// Clearing the callback means the footer's complete button and a later
				// parameterless Dismiss cannot both report.
				mDismissCallback = null;
			}
		}

		protected override void Dismiss ()
		{
			// Sends the list screen's current deck list, or null if the top controller was never
			// created or has been released.
			Dismiss ( mDeckListViewController != null ? mDeckListViewController.GetDeckList () : null );
		}
	}
}
