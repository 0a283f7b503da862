/*
 * Runs the colosseum opponent search screen. Appear builds the countdown view, connects for PvP,
 * and searches the target battle area with the selected deck number. On success the elapsed
 * matching time is stored and the opponent is pushed as a one-item list. On an API error the view
 * is removed first, and after the base error handling a class-undecided status switches to the PvP
 * battle tab's top content. Timeout and cancel from the countdown view go to TimeoutSearch and
 * CancelSearch, where cancel pops this controller.
 */
using pumpkin.display;

using BraleZo.ReversiD.Main.Views.PvPBattle;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Controllers.PvPBattle
{
	public class SearchColosseumViewController : AbstractSearchViewController
	{
		/// <summary>
		/// Null when no countdown view is on screen; SuccessSearch treats null as "search already
		/// ended" and does nothing.
		/// </summary>
		private SearchMatchingView mSearchView_mc;

		public SearchColosseumViewController(DisplayObjectContainer container)
			: base(container)

		{
			this.Content = Content.PVP_READY_COLOSSEUM;
			this.Title = "対戦相手検索";
			this.ReadyType = PvPReadyType.CS;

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
			mSearchHelper.SearchColosseum(UserManager.Instance.Session, TargetBattleArea.Id, null, Controller.SelectedDeck.No, 500,
				opponent =>
				{
					SuccessSearch(opponent);
				},
				apiError =>
				{
					RemoveSearchView();
					OnSearchAPIError(apiError, () =>
					{
						// This runs as the completion passed to OnSearchAPIError. Only
						// ERRORS_PVPBATTLE_CLASSUNDECIDED triggers a tab change; any other status
						// adds nothing here.
						if (apiError.Status == APIStatus.ERRORS_PVPBATTLE_CLASSUNDECIDED)
						{
							MainSceneHelper.SelectTab(TabContent.PVP_BATTLE, Content.BATTLE_TOP);
						}
					});
				}
			);
		}

		private void SuccessSearch(ImmutablePvPBattleOpponentModel opponent)
		{
			if (mSearchView_mc == null)
			{
				return;
			}

			// Same elapsed-time rule as the other matching screens: a timeout of 90 with 30 left
			// on the counter stores 60 in the shared static helper field.
			int matchingSeconds = mTimeOutSeconds - mSearchView_mc.Count;

			PvPSearchOpponentAPIHelper.MacthingTimeSeconds = matchingSeconds;

			PushOpponentListIfRequired(ReadyType, ConvertOpponentList(opponent));
		}

		#endregion
	}
}
