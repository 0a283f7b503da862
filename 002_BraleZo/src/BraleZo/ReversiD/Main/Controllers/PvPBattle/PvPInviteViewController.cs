/*
 * Drives the PvP invite screen for one opponent. On appearing it keeps the device awake and hooks
 * the hardware back key. If no opponent is set or the invite call fails, it shows an alert whose
 * close button calls CancelReady. Otherwise it adds an InviteView that is given TimeoutReady and
 * CancelReady as callbacks and counts down mTimeoutSeconds. Disappear and Destroy both undo the
 * same three steps: they remove the view, unregister the back handler and restore the system sleep
 * setting.
 */
using UnityEngine;

using pumpkin.display;

using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Main.Views.PvPBattle;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Controllers.PvPBattle
{
	public class PvPInviteViewController : AbstractPvPReadyViewController
	{
#region Constants

		/// <summary>
		/// Default countdown length, used when the constructor is called without timeoutSeconds.
		/// </summary>
		public const int TIMEOUT_SECONDS_INVITE = 30;//秒

#endregion

#region Fields

		private int mTimeoutSeconds;

		private InviteView mInviteView_mc = null;

		private ImmutablePvPBattleOpponentModel mOpponent = null;

#endregion
	
#region Constructors
		/// <summary>
		/// The opponent may be null; Appear then shows an alert instead of sending an invite.
		/// </summary>
		public PvPInviteViewController(DisplayObjectContainer container, PvPReadyType readyType, ImmutablePvPBattleOpponentModel opponent, int timeoutSeconds = TIMEOUT_SECONDS_INVITE) : base(container)
		{
			Content = Content.PVP_INVITE;
			Title = "対戦相手 招待中";

			ReadyType = readyType;
			mOpponent = opponent;
			mTimeoutSeconds = timeoutSeconds;
		}

#endregion


#region Methods

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			HardKeyInputService.Instance.RegisterBackEvent(OnBackEvent);

			// Keeps the screen from sleeping while waiting for the opponent; Disappear and Destroy
			// reset it to SystemSetting.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;

			if (mOpponent == null)
			{
				Alert.Create(mView_mc.stage, "バトル招待", "対戦相手が見つかりません。時間をおいて再度お試しください。", (IAlert alert, int index) => {
					CancelReady();
				}, "閉じる", "sfx_sys005");
			}
			else
			{
				// If this returns false, no invite view is added, so the alert's close button is
				// the only way on, through CancelReady.
				bool inviteSucceeded = Ready.Invite(mOpponent, ReadyType, GetBoaradId());
				if (inviteSucceeded)
				{
					AddInviteView();
				}
				else
				{
					Alert.Create(mView_mc.stage, "バトル招待", "バトルの準備を開始できません。時間をおいて再度お試しください。", (IAlert alert, int index) => {
						CancelReady();
					}, "閉じる", "sfx_sys005");
				}
			}
		}

		public override void Disappear(bool animated)
		{
			// Teardown is repeated in Destroy; RemoveInviteView does nothing once the field is
			// null, so running both is harmless.
			RemoveInviteView();

			HardKeyInputService.Instance.UnregisterBackEvent(OnBackEvent);

			Screen.sleepTimeout = SleepTimeout.SystemSetting;

			base.Disappear(animated);
		}

		public override void Destroy()
		{
			RemoveInviteView();

			HardKeyInputService.Instance.UnregisterBackEvent(OnBackEvent);

			Screen.sleepTimeout = SleepTimeout.SystemSetting;

			base.Destroy();
		}

		private void AddInviteView()
		{
			// Clears any earlier view so that a repeated Appear does not stack a second InviteView
			// on the stage.
			RemoveInviteView();

			mInviteView_mc = new InviteView(() => {TimeoutReady();}, () => {CancelReady();});
			mView_mc.addChild(mInviteView_mc);

			mInviteView_mc.StartCountDown(mTimeoutSeconds);
			mInviteView_mc.StartHint(HintType.PVP, 604f);
		}

		private void RemoveInviteView()
		{
			if (mInviteView_mc != null)
			{
				mInviteView_mc.Destroy();
				mView_mc.removeChild(mInviteView_mc);
				mInviteView_mc = null;
			}
		}

		/// <summary>
		/// The back key cancels only when BackablePvPReadyNavigation allows it; otherwise the press
		/// is ignored.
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
