/*
 * Presents the mission screen as a modal on the modal layer and tracks in the static Presented
 * flag whether one is showing. Create wraps the caller's callback so that, when the screen
 * finishes, the modal hides, clears Presented, notifies the caller and destroys itself. The
 * wrapped callback fires once: either with the chosen mission from MissionViewController, or with
 * no mission and the total badge count from Dismiss.
 */
using System;
using pumpkin.events;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Controllers
{
	public class MissionModalNavigationController : ModalNavigationController
	{
		/// <summary>
		/// 表示中かどうか
		/// </summary>
		public static bool Presented { get; private set; }

		private bool mForceDisplay;
		private Action<IMission, int> mDismissCallback;

		private MissionViewController mController;

		private MissionModalNavigationController(pumpkin.display.DisplayObjectContainer container, bool connectLiveServerOnDismiss, bool forceDisplay, System.Action<IMission, int> dismissCallback) : base(container, connectLiveServerOnDismiss)
		{
			this.mForceDisplay = forceDisplay;
			this.mDismissCallback = dismissCallback;
		}

		/// <summary>
		/// 静的生成
		/// </summary>
		public static MissionModalNavigationController Create(bool force, Action<IMission, int> dismissCallback)
		{
			MissionModalNavigationController controller = null;

			// controller is assigned before the callback can run, so the closure can refer to the
			// instance it hides and destroys.
			controller = new MissionModalNavigationController(CameraHelper.ModalLayer, connectLiveServerOnDismiss: true, forceDisplay: force, dismissCallback: (selectedMission, newBadgeCount) => {

				// 閉じる
				controller.Disappear(true);
				Presented = false;

				// 通知を行う
				dismissCallback(selectedMission, newBadgeCount);

				// 自身を破棄
				controller.Destroy();
				controller = null;
			});

			controller.Appear(true);
			Presented = true;

			return controller;
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
		}

		/// <summary>
		/// 消える
		/// </summary>
		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
		}

		/// <summary>
		/// 破棄する
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// 最上位のビューコントローラを生成する
		/// </summary>
		protected override AppViewController CreateTopViewController(Content destinationContent)
		{
			// Clearing mDismissCallback after the first call keeps a later Dismiss from reporting
			// the modal a second time.
			this.mController = new MissionViewController(ContentView, mForceDisplay, (selectedMission, newBadgeCount) => {
				if (mDismissCallback != null) {
					mDismissCallback(selectedMission, newBadgeCount);
					mDismissCallback = null;
				}
			});
			return this.mController;
		}

		/// <summary>
		/// 閉じる
		/// </summary>
		protected override void Dismiss()
		{
			if (mDismissCallback != null) {
				// Closing without a choice reports a null mission together with the current total
				// badge count.
				mDismissCallback(null, mController.GetTotalBadge());
				mDismissCallback = null;
			}
		}
	}
}
