/*
 * Deck-selection step for cup battles, built on the base with the cup deck type. When the base
 * calls Next, it pushes SearchCupViewController, which reads the chosen deck through
 * Controller.SelectedDeck.
 */
using pumpkin.display;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Controllers.PvPBattle
{
	public class SelectDeckCupViewController : AbstractSelectPvPDeckViewController
	{
		public SelectDeckCupViewController(DisplayObjectContainer container)
			: base(container, DeckType.CUP)

		{
			this.ReadyType = PvPReadyType.CP;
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
			var viewController = new SearchCupViewController(mContainer_mc);
			NavigationController.PushViewController(viewController);
		}
	}
}
