/*
 * Shows the opponents found among the player's friends. On appear it locks the scene and requests
 * the friend list through the search helper. On success it unlocks and hands the returned list to
 * PushOpponentListIfRequired. On an API error it passes the error to the base handler. There is no
 * countdown view or matching ticket on this screen.
 */
using pumpkin.display;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.PvPBattle;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Prefs;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Controllers.PvPBattle
{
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
			MainScene.Instance.Lock();

			mSearchHelper.SearchFriendList(UserManager.Instance.Session,
				opponents =>
				{
					// The scene is unlocked before the push, so the next screen appears with input
					// enabled.
					MainScene.Instance.Unlock();
					PushOpponentListIfRequired(ReadyType, opponents);
				},
				apiError =>
				{
					OnSearchAPIError(apiError);
				}
			);
		}
	}
}
