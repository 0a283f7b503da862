/*
 * Runs the quick-battle opponent search screen. Appear first asks for the guide panel tied to the
 * quick-battle status bit, and the search starts only from that panel's completion callback. The
 * search builds the countdown view, connects for PvP, and requests an opponent with the whole
 * selected deck object. A success records the elapsed time and pushes the opponent as a list. On
 * an error the error handler runs first and the view is removed afterwards. Disappearing leaves
 * the matching ticket.
 */
using pumpkin.display;

using BraleZo.ReversiD.Main.Views.PvPBattle;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Controllers.PvPBattle
{
	public class SearchQuickViewController : AbstractSearchViewController
	{
		private SearchMatchingView mSearchView_mc;

		public SearchQuickViewController(DisplayObjectContainer container)
			: base(container)

		{
			this.Content = Content.PVP_READY_QUICK_BATTLE;
			this.Title = "対戦相手検索";
			this.mTimeOutSeconds = StaticData.Instance.QuickBattleMatchingTimeoutSeconds;
			this.ReadyType = PvPReadyType.QU;
		}


		#region Overridden from AppViewController

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			// The search starts only from this callback, so nothing is requested until
			// ShowLiliaNavPanelIfRequired invokes it.
			ShowLiliaNavPanelIfRequired(LiliaStatusBit.QUICK_BATTLE,
				() =>
				{
					Search();
				}
			);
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
			mSearchHelper.SearchQuick(UserManager.Instance.Session, null, 500, Controller.SelectedDeck,
				opponent =>
				{
					SearchSuccess(opponent);
				},
				apiError =>
				{
					// The order differs from the other search screens: the error is handled before
					// the view is removed.
					OnSearchAPIError(apiError);
					RemoveSearchView();
				}
			);
		}

		private void SearchSuccess(ImmutablePvPBattleOpponentModel opponent)
		{
			if (mSearchView_mc == null)
			{
				return;
			}

			// This uses the same elapsed-seconds formula as the other matching screens. A timeout
			// of 45 with a Count of 5 gives 40.
			int matchingSeconds = mTimeOutSeconds - mSearchView_mc.Count;

			PvPSearchOpponentAPIHelper.MacthingTimeSeconds = matchingSeconds;

			PushOpponentListIfRequired(ReadyType, ConvertOpponentList(opponent));
		}

		#endregion
	}
}
