/*
 * Shows the user's message history. On first appearance it fetches the list from the server under
 * a scene lock, then builds a list view; tapping a row fetches that message's details and shows
 * them in an alert. The fetched list is kept in mMessageList, so later appearances rebuild the
 * view from it without a new request. Disappear only tears down the view, while Destroy also drops
 * the list.
 */
using pumpkin.events;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Notifications;
using BraleZo.ReversiD.Main.Views.Menu;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Controllers.Menu
{
	public class MessageListViewController : AppViewController
	{
		public MessageListViewController(pumpkin.display.DisplayObjectContainer container)
			: base(container)
		{
			Content = Content.MESSAGES;
			Title = "メッセージ履歴";
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			// A null list means no fetch has succeeded yet. A fetched empty list is not null, so
			// on a later appearance it is shown as an empty view rather than fetched again.
			if (mMessageList == null) {
				RetrieveMessageList();
			} else {
				AddMessageListView();
			}
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
			RemoveMessageListView();
		}

		public override void Destroy()
		{
			RemoveMessageListView();

			mMessageList = null;
			base.Destroy();
		}

		private void RetrieveMessageList()
		{
			var session = UserManager.Instance.Session;
			var api = new MessageHistListAPI(session);

			api.RegisterCallback((AppAPI sender, ImmutableMessageListModel messages) => {
				MainScene.Instance.Unlock();
				mMessageList = messages;
				// An empty result shows an alert whose button pops this screen, instead of
				// building an empty list view.
				if (mMessageList.Count == 0) {
					ShowEmptyAlert();
				} else {
					AddMessageListView();
				}
			}, (AppAPI sender, APIError apiError) => {
				MainScene.Instance.Unlock();
				// A failed fetch leaves mMessageList null and pops this screen once the error
				// alert is closed.
				AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) => {
					NavigationController.PopViewController();
				}, "閉じる");
			});

			MainScene.Instance.Lock(true);
			api.Send();
		}

		private void RetrieveMessageDesc(ImmutableMessageModel message)
		{
			var session = UserManager.Instance.Session;
			var api = new MessageHistDescAPI(session);

			api.RegisterCallback((AppAPI sender, ImmutableMessageModel desc) => {
				MainScene.Instance.Unlock();
				AlertsFactory.CreateMessage(CameraHelper.AlertLayer, desc, null);
			}, (AppAPI sender, APIError apiError) => {
				MainScene.Instance.Unlock();
				AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) => {}, "閉じる");
			});

			MainScene.Instance.Lock(true);
			api.Send(message.MessageId, message.MessageType);
		}

		private void AddMessageListView()
		{
			// Removing the old view first keeps only one list view attached when this runs again
			// on a repeat appearance.
			RemoveMessageListView();

			mMessageListView_mc = new MessageListView(mMessageList, (index) => {
				RetrieveMessageDesc(mMessageList[index]);
			});

			mView_mc.addChild(mMessageListView_mc);
		}

		private void RemoveMessageListView()
		{
			if (mMessageListView_mc != null) {
				mMessageListView_mc.Destroy();
				mView_mc.removeChild(mMessageListView_mc);
				mMessageListView_mc = null;
			}
		}

		private void ShowEmptyAlert()
		{
			AlertsFactory.CreateMessageListEmpty(CameraHelper.AlertLayer, (alert, index) => {
				NavigationController.PopViewController();
			});
		}

		private ImmutableMessageListModel mMessageList;
		private MessageListView mMessageListView_mc;
	}
}
