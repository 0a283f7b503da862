/*
 * Lists candidate opponents that were found under a reserved matching ticket. Appear adds an
 * OpponentListView and registers the back-key handler. The view reports taps back to this
 * controller. Tapping an opponent's leader card opens that card's detail, and tapping elsewhere on
 * the row pushes an invite for that opponent. Cancel calls CancelReady, and searching again pops
 * this controller. Disappear and Destroy both leave the ticket through PvPReadyHelper and then
 * remove the view and the handler.
 */
using pumpkin.display;

using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.PvPBattle;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Services;

namespace BraleZo.ReversiD.Main.Controllers.PvPBattle
{
	public class PvPOpponentListViewController : AbstractPvPReadyViewController
	{
#region Fields

		/// <summary>
		/// Passed to LeaveMatchingTicket in both Disappear and Destroy, so either teardown path
		/// leaves the ticket.
		/// </summary>
		private string mReservedTicket;

		private ImmutablePvPBattleOpponentListModel mOpponents;

		private OpponentListView mOpponentListView_mc = null;

#endregion
	
#region Constructors

		public PvPOpponentListViewController(DisplayObjectContainer container, PvPReadyType readyType, ImmutablePvPBattleOpponentListModel list, string reservedTicket) : base(container)
		{
			Content = Content.PVP_BATTLE_OPPONENT_LIST;
			Title = "対戦相手一覧";

			ReadyType = readyType;
			mOpponents = list;
			mReservedTicket = reservedTicket;
		}

#endregion

#region Methods

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			AddOpponentListView();

			HardKeyInputService.Instance.RegisterBackEvent(OnBackEvent);
		}


		public override void Disappear(bool animated)
		{
			// Leaves the ticket before tearing down the view; Destroy repeats this same order.
			PvPReadyHelper.LeaveMatchingTicket(ReadyType, mReservedTicket);
			RemoveOpponentListView();

			HardKeyInputService.Instance.UnregisterBackEvent(OnBackEvent);

			base.Disappear(animated);
		}

		public override void Destroy()
		{
			PvPReadyHelper.LeaveMatchingTicket(ReadyType, mReservedTicket);
			RemoveOpponentListView();

			HardKeyInputService.Instance.UnregisterBackEvent(OnBackEvent);

			base.Destroy();
		}

		private void AddOpponentListView()
		{
			RemoveOpponentListView();

			mOpponentListView_mc = new OpponentListView(ReadyType, mOpponents,
				(index, isLeaderCard) => {
					if (isLeaderCard)
					{
						// The detail screen is given a mutable copy, so the immutable opponent
						// model is not handed on.
						var cardModel = mOpponents[index].LeaderCard.CopyAsMutableCardModel();
						PresentOthersCardDetail(cardModel);
					}
					else
					{
						PushInvite(ReadyType, mOpponents[index]);
					}
				}, () => {
					CancelReady();
				}, () => {
					//対戦相手を探し直すはPOPで行う
					NavigationController.PopViewController();
				});

			mView_mc.addChild(mOpponentListView_mc);
		}

		private void RemoveOpponentListView()
		{
			if (mOpponentListView_mc != null)
			{
				mOpponentListView_mc.Destroy();
				mView_mc.removeChild(mOpponentListView_mc);
				mOpponentListView_mc = null;
			}
		}

		/// <summary>
		/// The back key cancels only when BackablePvPReadyNavigation allows it.
		/// </summary>
		private void OnBackEvent (object sender, HardKeyBackEventArgs args)
		{
			if (HardKeyBackable.BackablePvPReadyNavigation())
			{
				CancelReady();
			}
		}
#endregion
	}
}
