/*
 * Deck-selection step for quick battles, built on the base with the normal deck type. When the
 * base calls Next, it pushes SearchQuickViewController, which sends the selected deck object to
 * the search.
 */
using pumpkin.display;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Controllers.PvPBattle
{
	public class SelectDeckQuickViewController : AbstractSelectPvPDeckViewController
	{
		public SelectDeckQuickViewController(DisplayObjectContainer container)
			: base(container, DeckType.NORMAL)

		{
			this.ReadyType = PvPReadyType.QU;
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
			var viewController = new SearchQuickViewController(mContainer_mc);
			NavigationController.PushViewController(viewController);
		}
	}
}
