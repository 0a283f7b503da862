/*
 * Deck-selection step for the colosseum ready type. Unlike the other deck pickers shown, the deck
 * type comes from the caller instead of being fixed. When the base calls Next, it pushes
 * SearchColosseumViewController.
 */
using pumpkin.display;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Controllers.PvPBattle
{
	public class SelectDeckColosseumViewController : AbstractSelectPvPDeckViewController
	{
		public SelectDeckColosseumViewController(DisplayObjectContainer container, DeckType type)
			: base(container, type)

		{
			this.ReadyType = PvPReadyType.CS;
		}


		#region Overridden from AppViewController

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		#endregion



		protected override void Next()
		{
			PushSearchViewControoler();
		}

		private void PushSearchViewControoler()
		{
			// The deck type chosen here is not passed along; the search screen only receives the
			// container.
			var viewController = new SearchColosseumViewController(mContainer_mc);
			NavigationController.PushViewController(viewController);
		}
	}
}
