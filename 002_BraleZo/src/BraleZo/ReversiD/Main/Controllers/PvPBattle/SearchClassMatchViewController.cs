/*
 * Runs the class-match opponent search screen. On appearing it builds a countdown search view,
 * connects for PvP, and asks the search helper for a class-match opponent using the selected deck
 * number and the ready info's target season and date. A found opponent is wrapped as a list and
 * pushed onward, after the elapsed matching time is recorded. An API error removes the view and
 * passes the error to the base handler. The countdown view's timeout and cancel callbacks go to
 * TimeoutSearch and CancelSearch, and disappearing leaves the matching ticket before the base
 * teardown.
 */
using pumpkin.display;

using BraleZo.ReversiD.Main.Views.PvPBattle;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Controllers.PvPBattle
{
	public class SearchClassMatchViewController : AbstractSearchViewController
	{
		/// <summary>
		/// Null whenever no search view is shown. RemoveSearchView resets it, and SuccessSearch
		/// checks it so that a result arriving after removal is dropped.
		/// </summary>
		private SearchMatchingView mSearchView_mc;

		public SearchClassMatchViewController(DisplayObjectContainer container)
			: base(container)

		{
			this.Content = Content.PVP_READY_CLASS_MATCH;
			this.Title = "対戦相手検索";

			this.mTimeOutSeconds = StaticData.Instance.ClassMatchingTimeoutSeconds;
			this.ReadyType = PvPReadyType.CM;
		}


		#region Overridden from AppViewController

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			Search();
		}

		public override void Disappear(bool animated)
		{
			LeaveMatchingTicket();
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		#endregion


		#region Overridden from AbstractSearchViewController

		protected override void AddSearchView()
		{
			base.AddSearchView();

			mSearchView_mc = new SearchMatchingView(
				() =>
				{
					TimeoutSearch();
				},
				() =>
				{
					CancelSearch();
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

		protected override void CancelSearch()
		{
			NavigationController.PopViewController();
		}

		#endregion


		#region Search

		private void Search()
		{
			AddSearchView();
			ConnectPvP();

			mSearchView_mc.StartHint(HintType.PVP, 604f);
			mSearchView_mc.StartCountDown(mTimeOutSeconds);
			mSearchHelper.SearchClassMatch(UserManager.Instance.Session, null, Controller.SelectedDeck.No, Controller.ReadyInfo.TargetSeason, Controller.ReadyInfo.TargetDate, 500,
				opponent =>
				{
					SuccessSearch(opponent);
				},
				apiError =>
				{
					// The view is torn down before the error is handled, so mSearchView_mc is
					// already null if a late success callback arrives.
					RemoveSearchView();
					OnSearchAPIError(apiError);
				}
			);
		}

		private void SuccessSearch(ImmutablePvPBattleOpponentModel opponent)
		{
			if (mSearchView_mc == null)
			{
				return;
			}

			// Elapsed time is the timeout minus the view's Count. For example, a timeout of 60 and
			// a Count of 45 records 15.
			int matchingSeconds = mTimeOutSeconds - mSearchView_mc.Count;

			PvPSearchOpponentAPIHelper.MacthingTimeSeconds = matchingSeconds;

			PushOpponentListIfRequired(ReadyType, ConvertOpponentList(opponent));
		}
		#endregion
	}
}
