/*
 * Hosts the Lilia navigation in one of three modes, chosen by which Show method the caller runs
 * after Create: the normal main panel, a welcome panel after the first play, or a reward alert for
 * a newly completed status. AddView reads mRequireWelcomeView to decide whether to build the
 * welcome panel or the main panel. While the welcome panel exists it owns the back key, and it is
 * later swapped for the main panel. Every route ends in Close, which triggers Create's callback:
 * that callback destroys the controller and then notifies the caller.
 */
namespace BraleZo.ReversiD.Main.Controllers
{
    using System;
    using UnityEngine;
    using pumpkin.display;
    using BraleZo.ReversiD.Alerts;
    using BraleZo.ReversiD.Assets;
    using BraleZo.ReversiD.Common;
    using BraleZo.ReversiD.Main.Helpers;
    using BraleZo.ReversiD.Main.Models;
    using BraleZo.ReversiD.Main.Views;
    using BraleZo.ReversiD.Main.Views.LiliaNav;
    using BraleZo.ReversiD.Models;
    using BraleZo.ReversiD.Prefs;
    using BraleZo.ReversiD.Services;
    using BraleZo.ReversiD.Utils;
    using BraleZo.ReversiD.Views;

    public class LiliaNavMainPanelViewController : AbstractLiliaNavPanelViewController
    {
		/// <summary>
		/// Set only by ShowWhenCompletedFirstPlay; AddView builds the welcome panel when it is true
		/// and the main panel otherwise.
		/// </summary>
		private bool mRequireWelcomeView = false;
		private LiliaNavWelcomePanelView mWelcomePanel_mc = null;
		private LiliaNavMainPanelView mMainPanel_mc = null;

		private LiliaNavMainPanelViewController(DisplayObjectContainer container, float delay, Action closeCallback)
			: base(container, delay, closeCallback){ }
		#region Static Member
		
        /// <summary>
        /// The delay defaults to 0.1 seconds and is passed straight to the base controller.
        /// </summary>
        public static LiliaNavMainPanelViewController Create(DisplayObjectContainer container, Action closeCallback, float delay = 0.1f)
		{
			LiliaNavMainPanelViewController controller = null;
			controller = new LiliaNavMainPanelViewController(container, delay, () => {
				controller.Destroy();
				controller = null;
				if (closeCallback != null){
					closeCallback.Invoke();
				}
			});
			controller.Appear(true);
			return controller;
		}
        #endregion

        #region Overrirde Method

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

        public void ShowWhenCompletedFirstPlay()
        {
            mRequireWelcomeView = true;
            StartAppearTask(() => {
				HardKeyInputService.Instance.RegisterBackEvent(OnHardKeyBackEvent);
                // Relies on AddView having built the welcome panel, which it does only when
                // mRequireWelcomeView was already true.
                mWelcomePanel_mc.Show();
            });
        }

        public void ShowNormal()
        {
            StartAppearTask(() => {
				HardKeyInputService.Instance.RegisterBackEvent(OnHardKeyBackEvent);
				// Relies on the main panel existing, which AddView provides when
				// mRequireWelcomeView is false.
				mMainPanel_mc.ShowNormal();
            });
        }

		public void ShowWhenCompletedStatus(ImmutableLiliaRewardModel newReward)
		{
			// Incomplete reward data closes the controller at once, without changing the user's
			// status or registering the back key. This covers a null model, a null new status, or
			// an UNKNOWN target bit.
			if (newReward == null || newReward.NewLiliaStatus == null || newReward.TargetBit == LiliaStatusBit.UNKNOWN){
				Close();
				return;
			}
			// The user's Lilia status is updated before the reward alert appears, not after it is
			// dismissed.
			UserManager.Instance.ChangeLiliaStatus(newReward.NewLiliaStatus);
			StartAppearTask(() => {
				HardKeyInputService.Instance.RegisterBackEvent(OnHardKeyBackEvent);
				ShowRewardAlert(newReward);
			});
		}

		protected override void AddView()
		{
			base.AddView();
			// Exactly one of the two panels is built per call.
			if (mRequireWelcomeView){
				AddWelcomeView();
			}
			else {
				AddMainView();
			}
		}

		protected override void RemoveView()
		{
			base.RemoveView();
			// Both removals are null-guarded, so this is harmless whichever panel, if any,
			// currently exists.
			RemoveMainView();
			RemoveWelcomeView();
		}
		
		protected override void OnHardKeyBackEvent(object sender, HardKeyBackEventArgs args)
		{
			// While the welcome panel exists, the back key never closes the controller. A press
			// outside the gacha state shows the gacha, and a press in the gacha state replaces the
			// welcome panel with the main panel.
			if (mWelcomePanel_mc != null){
				if (mWelcomePanel_mc.IsGachaState){
					RemoveWelcomeThenMain();
				}
				else {
					mWelcomePanel_mc.ShowGacha();
				}
				return;
			}
			// Without a welcome panel, the back key closes the controller unless an alert is
			// active.
			if (!Alert.IsActive){
				Close();
			}
		}
		#endregion

		#region Update View

		private void AddWelcomeView()
		{
			RemoveWelcomeView();
			this.mWelcomePanel_mc = new LiliaNavWelcomePanelView(() => {
				RemoveWelcomeThenMain();
			});
			mView_mc.addChild(mWelcomePanel_mc);
		}
		private void RemoveWelcomeView()
		{
			if (mWelcomePanel_mc != null){
				mWelcomePanel_mc.Destroy();
				mView_mc.removeChild(mWelcomePanel_mc);
				mWelcomePanel_mc = null;
			}
		}
		private void RemoveWelcomeThenMain()
		{
			// The main panel is added and shown before the welcome panel is removed, so the view
			// is never left without a panel during the swap.
			AddMainView();
			mMainPanel_mc.ShowNormal();
			RemoveWelcomeView();
		}
		
		private void AddMainView()
		{
			RemoveMainView();
			// Closing the main panel closes the whole controller.
			this.mMainPanel_mc = new LiliaNavMainPanelView(() => {
				Close();
			});
			mView_mc.addChild(mMainPanel_mc);
		}
		private void RemoveMainView()
		{
			if (mMainPanel_mc != null){
				mMainPanel_mc.Destroy();
				mView_mc.removeChild(mMainPanel_mc);
				mMainPanel_mc = null;
			}
		}
		#endregion

		#region Nav Status

		private void ShowRewardAlert(ImmutableLiliaRewardModel newReward)
		{
			// The background is hidden while the reward alert is up and restored to full opacity
			// when the alert is dismissed.
			SetBgAlpha(0);			
			RewardLiliaNavAlert alert = new RewardLiliaNavAlert(
				newReward.Title, newReward.Message, newReward.VCCount,
				(sender, index) => {
					SetBgAlpha(1);
					// If no main panel was built, for example in welcome mode, dismissing the
					// alert simply closes the controller.
					if (mMainPanel_mc == null){
						Close();
						return;
					}
					// When every status is complete, the all-completed display is shown. Otherwise
					// only the single completion at TargetBit is shown.
					if (LiliaNavHelper.IsAllCompleted) {
						mMainPanel_mc.ShowWhenAllCompleted(newReward.TargetBit);
					}
					else {
						mMainPanel_mc.ShowWhenCompletedAt(newReward.TargetBit, null);
					}
				}
			);
			// The alert is attached to the container's stage rather than to this controller's
			// view.
			alert.ShowAt(mContainer_mc.stage, "sfx_sys005");
		}
		#endregion

		private void SetBgAlpha(float to)
		{
			if (mBg_mc != null){
				mBg_mc.alpha = to;
			}
		}
    }
}
