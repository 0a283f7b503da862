/*
 * Static facade over a push notification service. It gets the device push token, sends the enabled
 * or disabled state to the server, stores the outcome in DeviceSetting, and reports it through
 * EnabledNotificationEvent. The static constructor creates the service and installs a receive
 * callback that reports each push_id through ReadPushNotificationAPI. Enabling flows through
 * UpdateEnabledNotification, then RetrievePushToken if no token is held yet, then
 * RegisterPushToken, then PushTokenAPI, then DispatchEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Services;

namespace BraleZo.ReversiD.Main.Notifications
{
    public static class PushNotificationHelper
    {
        /// <summary>
        /// Initialized with an empty delegate so it can be raised without a null check.
        /// </summary>
        public static event EventHandler<EnabledNotificationEventArgs> EnabledNotificationEvent = delegate {};
        public static event EventHandler<PushNotificationEventArgs> PushNotificationEvent = delegate {};

        static IPushNotificationService mPNService;

        /// <summary>
        /// Runs once before the first member access, so the service exists for every other member.
        /// </summary>
        static PushNotificationHelper()
        {
            mPNService = PushNotificationService.Create();

            SetReceivedCallback();
        }

        public static bool AllowedBySettingApp
        {
            get { return mPNService.AllowedBySettingApp; }
        }

        /// <summary>
        /// Returns null when the in-app setting is off, even if a token is held.
        /// </summary>
        public static string PushTokenIfEnabled
        {
            get
            {
                if (DeviceSetting.EnabledPushNotification)
                {
                    return RetrievedPushToken;
                }
                return null;
            }
        }

        private static string RetrievedPushToken
        {
            get { return mPNService.PushToken; }
        }

        public static void CheckRegistrationStatus()
        {
            mPNService.CheckDenyPermissionInAlertByUser();
        }

        public static void RetrievePushToken(Action<string> successCallback, Action<string> errorCallback)
        {
            // When the OS disallows notifications, the error callback gets null and no
            // registration is attempted.
            if (! mPNService.AllowedBySettingApp)
            {
                UnityEngine.Debug.LogWarning("OS側で通知の設定が無効のため取得しない.\n");
                errorCallback(null);
                return;
            }

            // Each callback clears its captured variable after the first call, so repeated service
            // callbacks reach the caller at most once.
            mPNService.Register((receivedPushToken) =>
            {
                if (successCallback != null)
                {
                    successCallback(receivedPushToken);
                }

                successCallback = null;
            },
            (errorMessage) =>
            {
                if (errorCallback != null)
                {
                    UnityEngine.Debug.LogError("プッシュトークン取得失敗: " + errorMessage + "\n");
                    errorCallback(errorMessage);
                }

                errorCallback = null;
            });
        }

        public static void CheckEnabledNotification()
        {
            // This handles the case where the OS has notifications off while the saved app setting
            // is still on, by sending a disabled state to the server.
            if (! AllowedBySettingApp && DeviceSetting.EnabledPushNotification)
            {
                // OS側で通知が無効だがトークンには通知可能として保存されているようなのでサーバーへ無効で上書き送信する.
                // 直アンインストール等でサーバーに通知失敗を書き込めなかったと考えられる.
                UpdateEnabledNotification(false);
            }
        }

        public static void UpdateEnabledNotification(bool enabled)
        {
            // Enabling is refused while the OS disallows it; an event with guidance is raised and
            // the stored state does not change.
            if (enabled && !AllowedBySettingApp)
            {
                DispatchEvent("[設定]アプリの通知からオセロニアの通知をONにした上で、こちらの設定もONにしてください。");
                return;
            }

            // With no token yet, the token is fetched first; RegisterPushToken runs only on
            // success.
            if (enabled && RetrievedPushToken == null)
            {
                RetrievePushToken(
                (String token) =>
                {
                    RegisterPushToken(enabled);
                },
                (String errorMessage) =>
                {
                    DispatchEvent(errorMessage + "\nプッシュ通知に必要なトークンを取得できませんでした。");
                });
            }
            else
            {
                RegisterPushToken(enabled);
            }
        }

        public static void CheckForNotifications()
        {
            GoogleCloudMessaging.checkForNotifications();
        }

        private static void SetReceivedCallback()
        {
            // Each received notification with a "push_id" entry is reported as read; others are
            // only traced.
            mPNService.SetReceivedCallback((IDictionary notification, bool atLaunch) =>
            {
                var message = string.Format("プッシュ通知を受信.\n{0}, Notification : {1}", atLaunch.ToString(), notification.ToString());

                if (notification.Contains("push_id"))
                {
                    var readAPI = new ReadPushNotificationAPI(UserManager.Instance.Session);
                    readAPI.Send(notification["push_id"].ToString());
                }
                else
                {
                    NativeBridge.Trace("dictionary does not contain the push_id key");
                }

                UnityEngine.Debug.LogWarning(message);
            });
        }

        [Obsolete]
        public static void SendPushId(String pushId)
        {
            NativeBridge.Trace("PushNotificationHelper.SendPushId.pushId: " + pushId);
            ReadPushNotificationAPI readAPI = new ReadPushNotificationAPI(UserManager.Instance.Session);
            readAPI.Send(pushId);
        }

        private static void RegisterPushToken(bool enabled)
        {
            // Without a session it returns without raising an event, so listeners get no result.
            if (UserManager.Instance.Session.Session == null)
            {
                return;
            }

            // Re-checked because the token can still be null after a retrieval attempt.
            if (enabled && RetrievedPushToken == null)
            {
                DispatchEvent("プッシュ通知に必要なトークンを取得できませんでした。");
                return;
            }

            var pushTokenApi = new PushTokenAPI(UserManager.Instance.Session);
            pushTokenApi.RegisterCallback(
                (AppAPI sender) =>
                {
                    // On success the stored setting becomes the requested state.
                    DeviceSetting.EnabledPushNotification = enabled;
                    DispatchEvent(null);
                },
                (AppAPI sender, APIError apiError) =>
                {
                    // On failure the opposite state is stored; for example, a failed enable leaves
                    // it false.
                    DeviceSetting.EnabledPushNotification = !enabled;
                    DispatchEvent(apiError.Message);
                });

            // Disabling sends a null token.
            pushTokenApi.Send(enabled ? RetrievedPushToken : null);
        }

        private static void DispatchEvent(string errorMessage)
        {
            // The event carries the current stored state; a null message signals success.
            var eventArg = new EnabledNotificationEventArgs(DeviceSetting.EnabledPushNotification, errorMessage != null ? errorMessage : null);
            EnabledNotificationEvent(null, eventArg);
        }
    }
}
