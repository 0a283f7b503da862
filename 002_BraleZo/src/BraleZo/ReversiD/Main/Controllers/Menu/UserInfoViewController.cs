/*
 * Shows the player's profile and settings screen and routes each toggle to its setting. Appear
 * locks the scene, then runs a serial coroutine that builds the view, fills in the user's id,
 * name, comment and win count, and unlocks. Most toggles write DeviceSetting and then redraw every
 * toggle from it. The push notification toggle instead goes through PushNotificationHelper and
 * waits for its EnabledNotificationEvent, which this controller subscribes to while the view
 * exists.
 */
using System;
using System.Collections;
using UnityEngine;
using pumpkin.events;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Notifications;
using BraleZo.ReversiD.Main.Views.Menu;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Controllers.Menu
{
	public class UserInfoViewController : AppViewController
	{
		public UserInfoViewController(pumpkin.display.DisplayObjectContainer container) : base(container)
		{
			Content = Content.USER_INFO;
			Title = "プレイヤー情報・設定";
		}

		public override void Appear (bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear (animated, destinationContent, navigationOptions);

			MainScene.Instance.Lock (false);

			// SetUserInfo relies on AddUserInfoView having created mUserInfoView_mc, so the order
			// of these steps matters, and the unlock only runs after both.
			mAppearTask = Routine.Serial (
				AddUserInfoView (),
				SetUserInfo (),
				Routine.Func (() => {
					MainScene.Instance.Unlock ();
				})
			);
			
			UnityUtils.StartCoroutine (mAppearTask);
		}

		public override void Disappear (bool animated)
		{
			base.Disappear (animated);

			RemoveUserInfoView ();
		}

		public override void Destroy ()
		{
			RemoveUserInfoView ();

			base.Destroy ();
		}



		private IEnumerator AddUserInfoView()
		{
			RemoveUserInfoView ();

			// RemoveUserInfoView has just unsubscribed, so the handler is attached only once
			// however often the view is rebuilt.
			PushNotificationHelper.EnabledNotificationEvent += OnEnabledNotificationChanged;

			mUserInfoView_mc = new UserInfoView (() => {
				PresentUsernameAlert();
			}, () => {
				PresentUserCommentAlert ();
			}, () => {
				ShowStarPieceInfoAlert();
			}, (setting, isOn) => {
				// Each toggle reports which setting changed and its new state; an unknown setting
				// is only logged.
				switch (setting) {
				case UserSetting.PUSH_NOTIFICATION:
					SwitchNotification (isOn);
					break;
				case UserSetting.BATTLE:
					SwitchBattleNotification (isOn);
					break;
				case UserSetting.BATTLE_EFFECT:
					SwitchBattleEffect (isOn);
					break;
				case UserSetting.BGM:
					SwitchBGM (isOn);
					break;
				case UserSetting.SE:
					SwitchSE (isOn);
					break;
				case UserSetting.VIBRATION:
					SwitchViberation (isOn);
					break;
				case UserSetting.STAMP:
					SwitchStamp (isOn);
					break;
				default:
					Debug.LogError ("Invalid setting: " + setting);
					break;
				}
			});

			mView_mc.addChild (mUserInfoView_mc);
			// Sets every toggle from DeviceSetting so the view starts in the stored state.
			UpdateSettings ();

			yield return null;
		}

		private IEnumerator SetUserInfo()
		{
			mUserInfoView_mc.SetUserId (UserManager.Instance.User.DisplayUserUqId);
			mUserInfoView_mc.SetUsername (UserManager.Instance.User.Username);
			mUserInfoView_mc.SetComment (UserManager.Instance.User.UserComment);
			mUserInfoView_mc.SetBattleWonCount (UserManager.Instance.User.BattleWonCount);

			yield return null;
		}

		private void RemoveUserInfoView()
		{
			// Unsubscribing runs even when no view exists; removing a handler that is not attached
			// leaves a C# event unchanged.
			PushNotificationHelper.EnabledNotificationEvent -= OnEnabledNotificationChanged;

			if (mUserInfoView_mc != null) {
				mUserInfoView_mc.Destroy ();
				mView_mc.removeChild (mUserInfoView_mc);
				mUserInfoView_mc = null;
			}
		}


		// ユーザー名変更ダイアログ
		private void PresentUsernameAlert()
		{
			InputUsernameController.Create (CameraHelper.AlertLayer, (changed, newUsername) => {
				mUserInfoView_mc.SetUsername (newUsername);
			});
		}

		// プレイヤーコメント変更ダイアログ
		private void PresentUserCommentAlert()
		{
			// The view's texts are hidden while the comment dialog opens and shown again 0.1
			// seconds after Appear is called, whenever the dialog closes.
			mUserInfoView_mc.HiddenTexts = true;

			InputUserCommentController controller = null;

			// controller is declared before it is assigned so the callback can destroy the dialog
			// it belongs to.
			controller = new InputUserCommentController (CameraHelper.AlertLayer, (newComment) => {
				mUserInfoView_mc.SetComment (newComment);
				controller.Destroy ();
				controller = null;
			});

			// ダイアログ表示の少しあとでテキストを再表示する
			controller.Appear (true);
            UnityUtils.StartCoroutine (
                Routine.Serial(
                    Routine.Wait(0.1f),
                    Routine.Func(() => {
                        mUserInfoView_mc.HiddenTexts = false;
                    })
                )
            );
		}

		// スターピース所持数ダイアログ
		private void ShowStarPieceInfoAlert()
		{
			// Both callbacks release the lock taken here; the balance is shown split into paid and
			// free amounts.
			MainScene.Instance.Lock (true);

			var api = new VCBalanceAPI (UserManager.Instance.Session);

			api.RegisterCallback ((sender, paid, free) => {
				MainScene.Instance.Unlock ();
				AlertsFactory.CreateStarPieceInfo (CameraHelper.AlertLayer, paid, free, null);
			}, (sender, APIError) => {
				MainScene.Instance.Unlock ();
                AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, APIError, null, "閉じる");
			});

			api.Send();
		}

		// 通知設定
		private void SwitchNotification(bool enabled)
		{
			// Marks that this screen asked for the change, so OnEnabledNotificationChanged
			// releases the lock taken below only for requests started here.
			mChangedEnabledNotification = true;

			// データ通信があるのでロックする
			MainScene.Instance.Lock(true);

			// サーバのユーザ設定は PushNotificationHelper が更新するので UpdateSettings しない。
			// （変更完了通知を受け取ってから更新しないと、トグルボタンの表示を戻すアニメーションが途切れるため）
			PushNotificationHelper.UpdateEnabledNotification(enabled);
		}

		private void SwitchBattleNotification(bool enabled)
		{
			DeviceSetting.EnabledPvPBattleNotification = enabled;
			UpdateSettings ();

			// After the toggles are redrawn, ConnectPvP is called when the setting is turned on
			// and DisconnectPvP when it is turned off.
			if (enabled) {
				ConnectPvP ();
			} else {
				DisconnectPvP ();
			}
		}

		private void SwitchBattleEffect(bool enabled)
		{
			DeviceSetting.EnabledBattleEffect = enabled;
			UpdateSettings ();
		}

		private void SwitchBGM(bool enabled)
		{
			DeviceSetting.EnabledBGM = enabled;
			// The stored flag is an on switch, so muting takes its negation: enabled true mutes
			// nothing.
			AudioUtils.MuteBGM (enabled == false);
			UpdateSettings ();
		}

		private void SwitchSE(bool enabled)
		{
			DeviceSetting.EnabledSE = enabled;
			AudioUtils.MuteSE (enabled == false);
			UpdateSettings ();
		}

		private void SwitchViberation(bool enabled)
		{
			DeviceSetting.EnabledVibration = enabled;
			UpdateSettings ();
		}

		private void SwitchStamp(bool enabled)
		{
			DeviceSetting.EnabledStamp = enabled;
			UpdateSettings ();
		}

		private void UpdateSettings()
		{
			mUserInfoView_mc.SetSettings (
				DeviceSetting.EnabledPushNotification,
				DeviceSetting.EnabledPvPBattleNotification,
				DeviceSetting.EnabledBattleEffect,
				DeviceSetting.EnabledBGM,
				DeviceSetting.EnabledSE,
				DeviceSetting.EnabledVibration,
				DeviceSetting.EnabledStamp
			);
		}

		/// <summary>
		/// Runs on every change PushNotificationHelper reports, including ones not started here. It
		/// always redraws the toggles, so they show the resulting state after both success and
		/// failure.
		/// </summary>
		private void OnEnabledNotificationChanged(object sender, EnabledNotificationEventArgs args)
		{
			// 設定成功/失敗を問わず、ロックを解除する
			if (mChangedEnabledNotification) {
				MainScene.Instance.Unlock ();
				mChangedEnabledNotification = false;
			}

			// メンテとかがあったとき用
			if (args.ErrorMessage != null) {
				Alert.Create (CameraHelper.AlertLayer, "通知設定", args.ErrorMessage, (alert, index) => {}, "閉じる", "sfx_sys005");
			}
			
			UpdateSettings ();
		}

		private bool mChangedEnabledNotification;

		private UserInfoView mUserInfoView_mc;
	}
}
