/*
 * Shows server messages one after another, fetching them at most once per MESSAGE_API_INTERVAL,
 * then reports back through the completion callback. Appear checks the time since the last
 * successful fetch; if enough has passed it fetches under a scene lock, otherwise it completes at
 * once. Each message type gets its own alert, and closing an alert advances via NextMessage until
 * the list runs out. The last fetch time is static, so the interval holds across controller
 * instances.
 */
using pumpkin.events;
using UnityEngine;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Controllers
{
	public class MessagesController : AppViewController
	{
		/// <summary>
		/// メッセージAPIの呼び出し間隔
		/// </summary>
		private const float MESSAGE_API_INTERVAL = 60000;

		/// <summary>
		/// サーバ時刻
		/// </summary>
		private static double mLastRetrievedServerTime;

		public bool Completed { get; private set; }

		/// <summary>
		/// 経過時間より上に行ったら
		/// </summary>
		private bool ValidMessageAPICallTime {
			get {
				// Compared in APIClock's units. For example, a last fetch at 100000 and a current
				// time of 170000 give 70000, which exceeds 60000 and allows a fetch. Before any
				// successful fetch the stored time is 0, so the elapsed time is the clock value
				// itself.
				return ViaTime > MESSAGE_API_INTERVAL;
			}
		}

		/// <summary>
		/// 時間を取っている
		/// </summary>
		private double ViaTime {
			get {
				var now = APIClock.Instance.Now;
				return now - mLastRetrievedServerTime;
			}
		}

		/// <summary>
		/// 通知
		/// </summary>
		private Models.ImmutableMessageListModel mMessageList;

		/// <summary>
		/// 完了時のコールバック
		/// </summary>
		private System.Action<Content> mCompleteCallback;

		/// <summary>
		/// mMessageTotal is the fetched count and mMessageIndex the position of the alert on
		/// screen; NextMessage moves the index past the end to finish.
		/// </summary>
		private int mMessageTotal;
		private int mMessageIndex;

		/// <summary>
		/// Container/callback
		/// </summary>
		public MessagesController(pumpkin.display.DisplayObjectContainer container, System.Action<Content> completeCallback)
			: base(container)
		{
			this.mCompleteCallback = completeCallback;
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			if (ValidMessageAPICallTime) {
				RetrieveMessage();
			} else {
				Complete();
			}
		}

		/// <summary>
		/// 画面が消えるときに呼ばれる
		/// </summary>
		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
		}

		/// <summary>
		/// 消すときに呼ばれる
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// 通知の取得
		/// </summary>
		private void RetrieveMessage()
		{
			var api = new MessageAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, messages) => {
				MainScene.Instance.Unlock();
				// The time is stored only on success; a failed fetch leaves it unchanged and
				// completes with no alert, so the next Appear tries again.
				mLastRetrievedServerTime = APIClock.Instance.LastServerTime;
				mMessageList = messages;
				mMessageTotal = messages.Count;
				if(mMessageTotal > 0)
				{
					ShowMessageAlert(mMessageList[0]);
				}
				else
				{
					Complete();
				}
			}, (sender, apiError) => {
				MainScene.Instance.Unlock();
				Complete ();
			});
			MainScene.Instance.Lock(true);
			api.Send();
		}


		/// <summary>
		/// 受け取った通知を表示する
		/// </summary>
		private void ShowMessageAlert(ImmutableMessageModel message)
		{
			// The four general types share a plain message alert; invites and friend requests get
			// their own alerts.
			switch (message.MessageType)
			{
				case AppMessageType.OPERATOR_ALL:
				case AppMessageType.OPERATOR_INDIVIDUAL:
				case AppMessageType.OTHERS:
				case AppMessageType.INFO_HELPER:
				{
					AlertsFactory.CreateMessage(CameraHelper.AlertLayer, message, (sender, index) => { NextMessage(); });
				}
					break;
				case AppMessageType.INFO_INVITE:
				{
					ShowInviteInfoAlertView(message);
				}
					break;
				case AppMessageType.FRIEND_REQUEST:
				{
					ShowFriendRequestAlertView(message);
				}
					break;
				default:
				{
					// An unknown type is skipped and the pass moves on to the next message.
					Debug.LogError("Invalid message type.Check json.");
					NextMessage();
				}
					break;
			}
		}

		/// <summary>
		/// 次の通知を表示する
		/// </summary>
		private void NextMessage()
		{
			mMessageIndex++;
			// For example, with three messages, indices 0, 1 and 2 are shown; closing the third
			// raises the index to 3, which completes.
			if(mMessageIndex >= mMessageTotal)
			{
				Complete();
			}
			else
			{
				ShowMessageAlert(mMessageList[mMessageIndex]);
			}
		}

		/// <summary>
		/// 対戦申請がきているアラート出すやつ
		/// </summary>
		private void ShowInviteInfoAlertView(ImmutableMessageModel message)
		{
			var alert = new InviteInfoAlert(message, (alert_s, index) => {
				// Accepting sends a friend application, which moves on after its result alert;
				// declining moves on at once.
				if (alert_s.IsSelectPositive)
				{
					ApplyFriend(message.InviteUser);
				}
				else
				{
					NextMessage();
				}
			});
			alert.ShowAt(CameraHelper.AlertLayer, "sfx_sys005");
		}

		/// <summary>
		/// 友達申請来てますな表示
		/// </summary>
		private void ShowFriendRequestAlertView(ImmutableMessageModel message)
		{
			Alert alert = new Alert(null, message.Text, "確認する", "閉じる", (sender, index) => {
				// Either button ends the pass without showing any later messages; accepting asks
				// the caller to go to the friend request list.
				if (sender.IsSelectPositive)
				{
					Complete(Content.FRIEND_REQUEST_LIST);
				}
				else
				{
					Complete();
				}
			});
			alert.ShowAt(CameraHelper.AlertLayer, "sfx_sys005");
		}

		/// <summary>
		/// 友達申請する
		/// </summary>
		private void ApplyFriend(ImmutableFriendModel user)
		{
			// When the user cannot apply for more friends, the limit alert is shown and no request
			// is sent.
			if(UserManager.Instance.User.CanApplyFriend == false)
			{
				AlertsFactory.CreateFriendApplyMax(CameraHelper.AlertLayer, (alert, index) => {
					NextMessage();
				});
				return;
			}

			FriendApplyAPI api = new FriendApplyAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, friend) => {
				MainScene.Instance.Unlock();
				AlertsFactory.CreateFriendApplySuccess(CameraHelper.AlertLayer, (alert, index) => { NextMessage(); });
			}, (sender, apiError) => {
				MainScene.Instance.Unlock();
				AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index ) => {
					NextMessage();
				}, "閉じる");
			});

			MainScene.Instance.Lock(true);
			api.SendUserId(user.UserId);
		}

		/// <summary>
		/// MainSceneに返す
		/// </summary>
		private void Complete(Content toContent = Content.UNKNOWN)
		{
			// The callback is cleared after use, so the caller hears of completion once even if
			// Complete runs again.
			this.Completed = true;

			// 完了を通知する
			if (mCompleteCallback != null)
			{
				mCompleteCallback(toContent);
				mCompleteCallback = null;
			}
		}
	}
}
