/*
 * Runs the cup opponent search screen. Appear builds a countdown view, connects for PvP, and
 * searches the target battle area with the selected deck number. Its timeout comes from the
 * colosseum matching timeout setting. A success records the elapsed matching time and pushes the
 * opponent as a list. An error removes the view and defers to the base error handler. Disappearing
 * leaves the matching ticket, and cancel pops this controller from the navigation stack.
 */
using pumpkin.display;

using BraleZo.ReversiD.Main.Views.PvPBattle;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
namespace BraleZo.ReversiD.Main.Controllers.PvPBattle
{
	public class SearchCupViewController : AbstractSearchViewController
	{
		/// <summary>
		/// Set by AddSearchView and cleared by RemoveSearchView. While it is null, search results
		/// are ignored.
		/// </summary>
		private SearchMatchingView mSearchView_mc;

		public SearchCupViewController(DisplayObjectContainer container)
			: base(container)

		{
			this.Content = Content.PVP_READY_CUP;
			this.Title = "対戦相手検索";
			this.ReadyType = PvPReadyType.CP;

			this.mTimeOutSeconds = StaticData.Instance.ColosseumMatchingTimeoutSeconds;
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
			mSearchHelper.SearchCup(UserManager.Instance.Session, TargetBattleArea.Id, null, Controller.SelectedDeck.No, 500,
				opponent =>
				{
					SuccessSearch(opponent);
				},
				apiError =>
				{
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

			// Count is read from the live view, so this must run before anything removes it. For
			// example, a timeout of 60 and a Count of 20 stores 40.
			int matchingSeconds = mTimeOutSeconds - mSearchView_mc.Count;

			PvPSearchOpponentAPIHelper.MacthingTimeSeconds = matchingSeconds;

			PushOpponentListIfRequired(ReadyType, ConvertOpponentList(opponent));
		}

		#endregion
	}
}
