/*
 * Deck-selection step for class matches, built on the base with the class-match deck type. It also
 * overrides the navigation bar to the blue style and the class-match title icon. When the base
 * calls Next, it pushes SearchClassMatchViewController.
 */
using pumpkin.display;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Controllers.PvPBattle
{
	public class SelectDeckClassMatchViewController : AbstractSelectPvPDeckViewController
	{
		public SelectDeckClassMatchViewController(DisplayObjectContainer container)
			: base(container, DeckType.CLASS_MATCH)

		{
			this.ReadyType = PvPReadyType.CM;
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


		#region Overridden from AppViewController

		/// <summary>
		/// These overrides apply only while this step is on top; the search screen that follows
		/// does not override them.
		/// </summary>
		public override NavigationBarStyle PreferredNavigationBarStyle()
		{
			return NavigationBarStyle.BLUE;
		}

		public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
		{
			return NavigationBarTitleIcon.CLASS_MATCH;
		}

		#endregion

		
		protected override void Next()
		{
			PushSearchViewControoler();
		}

		private void PushSearchViewControoler()
		{
			var viewController = new SearchClassMatchViewController(mContainer_mc);
			NavigationController.PushViewController(viewController);
		}
	}
}
