/*
 * Deck-selection step for the BW ready type, built on the base with the normal deck type. When the
 * base calls Next, it pushes SearchBWMatchViewController onto the same navigation stack.
 */
using pumpkin.display;

using BraleZo.ReversiD.Common;
using UnityEngine;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Controllers.PvPBattle
{
	public class SelectDeckBWMatchViewController : AbstractSelectPvPDeckViewController
	{
		public SelectDeckBWMatchViewController(DisplayObjectContainer container)
			: base(container, DeckType.NORMAL)

		{
			this.ReadyType = PvPReadyType.BW;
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
			// The search screen is given this controller's container, so it draws into the same
			// display parent.
			var viewController = new SearchBWMatchViewController(mContainer_mc);
			NavigationController.PushViewController(viewController);
		}
	}
}
