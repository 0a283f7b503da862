/*
 * Empty PvP ready screen for the ready-top content. It sets a null title and the SLEEPING ready
 * type, and every lifecycle call only defers to AbstractPvPReadyViewController.
 */
using pumpkin.display;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Controllers.PvPBattle
{
	public class TopEmptyViewController : AbstractPvPReadyViewController
	{
		public TopEmptyViewController(DisplayObjectContainer container)
			: base(container)

		{
			this.Content = Content.PVP_READY_TOP;
			this.Title = null;
			// SLEEPING is the only state this controller sets; it has no search or view logic.
			this.ReadyType = PvPReadyType.SLEEPING;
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
	}
}
