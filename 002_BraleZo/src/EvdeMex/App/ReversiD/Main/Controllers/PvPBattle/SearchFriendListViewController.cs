using pumpkin.display;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common;
using EvdeMex.App.ReversiD.Main.Assets;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views.PvPBattle;
using EvdeMex.App.ReversiD.Main.ViewModels.Traits;
using EvdeMex.App.ReversiD.Main.ViewModels.Maps;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Prefs;
using EvdeMex.App.ReversiD.Presenters;
using EvdeMex.App.ReversiD.Skip;
using EvdeMex.App.ReversiD.Storages;
using EvdeMex.App.ReversiD.Utils;
using Dialog = EvdeMex.App.ReversiD.Main.Views.Dialog;

namespace EvdeMex.App.ReversiD.Main.Controllers.PvPBattle
{
	/// <summary>
	/// Shows the friend list as candidate opponents. The list is fetched every time the screen
	/// appears.
	/// </summary>
	public class SearchFriendListViewController : AbstractSearchViewController
	{
		public SearchFriendListViewController(DisplayObjectContainer container)
			: base(container)

		{
			this.Content = Content.PVP_SEARCH_FRIEND_LIST;
			this.Title = "戦友から探す";
			this.ReadyType = PvPReadyType.FL;
		}


		#region Overridden from AppViewController

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			
			Search();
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

		private void Search()
		{
			// The scene stays locked until the request returns. The success path unlocks before
			// pushing.
			MainScene.Instance.Lock();

			mSearchHelper.SearchFriendList(UserManager.Instance.Session,
				opponents =>
				{
					MainScene.Instance.Unlock();
					PushOpponentListIfRequired(ReadyType, opponents);
				},
				apiError =>
				{
					// This path does not call Unlock itself; the lock release is left to
					// OnSearchAPIError.
					OnSearchAPIError(apiError);
				}
			);
		}
	}
}
