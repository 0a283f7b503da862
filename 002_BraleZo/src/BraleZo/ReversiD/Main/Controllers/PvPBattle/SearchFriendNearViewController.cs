/*
 * Runs a countdown search for nearby players. On appear it first leaves any existing matching
 * ticket, then builds the countdown view and starts the nearby search without a ConnectPvP call.
 * The result is a list carrying its own ticket. That ticket is passed on with the opponents after
 * the elapsed time is recorded. The view's timeout goes to TimeoutSearch and its cancel goes to
 * CancelReady. Destroy also leaves the matching ticket.
 */
using pumpkin.display;
using BraleZo.ReversiD.Main.Views.PvPBattle;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Prefs;
using BraleZo.ReversiD.Main.Models;
namespace BraleZo.ReversiD.Main.Controllers.PvPBattle
{
	public class SearchFriendNearViewController : AbstractSearchViewController
	{
		private SearchFriendNearView mSearchView_mc;

		public SearchFriendNearViewController(DisplayObjectContainer container)
			: base(container)

		{
			this.Content = Content.PVP_SEARCH_FRIEND_NEAR;
			this.Title = "対戦相手検索";
			this.ReadyType = PvPReadyType.FN;

			mTimeOutSeconds = StaticData.Instance.FriendNearTimeoutSeconds;
		}


		#region Overridden from AppViewController

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			// Leaving first clears any ticket left by an earlier visit, before the new search can
			// create one.
			LeaveMatchingTicket();
			AddSearchView();
			Search();
		}
		
		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			LeaveMatchingTicket();

			base.Destroy();
		}

		#endregion

		

		#region Overridden from AbstractSearchViewController

		protected override void AddSearchView()
		{
			base.AddSearchView();

			mSearchView_mc = new SearchFriendNearView(
				() =>
				{
					TimeoutSearch();
				},
				() =>
				{
					CancelReady();
				}
			);

			mView_mc.addChild(mSearchView_mc);	
		}

		protected override void RemoveSearchView()
		{
			if (mSearchView_mc != null)
			{
				mSearchView_mc.Destroy();
				mView_mc.removeChild(mSearchView_mc);
				mSearchView_mc = null;
			}
		}

		#endregion



		#region Search

		/// <summary>
		/// AddSearchView must run first; Appear calls it just before, because this method uses
		/// mSearchView_mc directly.
		/// </summary>
		private void Search()
		{
			mSearchView_mc.StartHint(HintType.PVP, 604f);
			mSearchView_mc.StartCountDown(mTimeOutSeconds);
			mSearchHelper.SearchNear(UserManager.Instance.Session, null, 500,
				opponents =>
				{
					SuccessSearch(opponents);
				},
				apiError =>
				{
					RemoveSearchView();
					OnSearchAPIError(apiError);
				}
			);
		}

		private void SuccessSearch(ImmutablePvPBattleOpponentListModel opponents)
		{
			// There is no null check on the view here. A timeout of 30 and a Count of 12 would
			// record 18.
			int matchingSeconds = mTimeOutSeconds - mSearchView_mc.Count;

			PvPSearchOpponentAPIHelper.MacthingTimeSeconds = matchingSeconds;

			// Unlike the single-opponent screens, the list's Ticket is forwarded along with the
			// opponents.
			PushOpponentListIfRequired(ReadyType, opponents, opponents.Ticket);
		}

		#endregion
	}
}
