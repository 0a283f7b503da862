using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace BraleZo.ReversiD.Services
{
	/// <summary>
	/// プッシュ通知サービス。
	/// </summary>
	public abstract class AbstractPushNotificationService : IPushNotificationService
	{
		protected Action<string> mRegisterSuccessCallback;
		protected Action<string> mRegisterFailureCallback;
		protected Action<IDictionary, bool> mReceiveNotificationCallback;

		/// <summary>
		/// 登録の受付開始フラグ。
		/// </summary>
		/// <remarks>
		/// Unity の初期化が完全に終了する前に
		/// iOS の UnityCallBack が呼ばれることはないため、
		/// Register() が呼ばれたことを示すフラグをセットして、
		/// UnityCallBack 側での NullReferenceException を防ぐ。
		/// </remarks>
		protected bool mIsStartingRegistration;


		public int BadgeCount { get { return 0; } set { } }

		public string PushToken { get; protected set; }

		public virtual bool AllowedBySettingApp { get { return true; } }


		public void SetReceivedCallback(Action<IDictionary, bool> receivedCallback)
		{
			mReceiveNotificationCallback = receivedCallback;
		}


		public virtual void Register(Action<string> successCallback, Action<string> failureCallback)
		{
			mRegisterSuccessCallback = successCallback;
			mRegisterFailureCallback = failureCallback;
			mIsStartingRegistration = true;
		}

		public virtual void UnRegister()
		{
			mRegisterSuccessCallback = null;
			mRegisterFailureCallback = null;
			mReceiveNotificationCallback = null;
		}

		public virtual void RemoveAll()
		{
		}

		public virtual void Destroy()
		{
			UnRegister();
		}

		public virtual void CheckDenyPermissionInAlertByUser()
		{
		}

		protected void OnRegisterSuccess(string pushToken)
		{
			PushToken = pushToken;

			if (mRegisterSuccessCallback != null)
			{
				mRegisterSuccessCallback(pushToken);
			}

			BadgeCount = -1;

			mRegisterSuccessCallback = null;
			mRegisterFailureCallback = null;

			mIsStartingRegistration = false;
		}


		protected void OnRegisterFailure(string errorMessage)
		{
			if (mRegisterFailureCallback != null)
			{
				mRegisterFailureCallback(errorMessage);
			}

			mRegisterSuccessCallback = null;
			mRegisterFailureCallback = null;

			mIsStartingRegistration = false;
		}


		protected void OnReceiveNotification(IDictionary notification, bool atLaunch)
		{
			if (mReceiveNotificationCallback != null)
			{
				mReceiveNotificationCallback(notification, atLaunch);
			}
		}
	}


	/// <summary>
	/// プッシュ通知サービスの生成のみを扱うクラス。
	/// </summary>
	public static class PushNotificationService
	{
		/// <summary>
		/// プッシュ通知サービスの生成。
		/// </summary>
		public static IPushNotificationService Create()
		{
			IPushNotificationService service = null;

#if UNITY_ANDROID
			service = new PushNotificationServiceAndroid();
#endif

			return service;
		}
	}

	/// <summary>
	/// Android 用プッシュ通知サービス。
	/// </summary>
	public class PushNotificationServiceAndroid : AbstractPushNotificationService
	{
		// Google Developers Console Project Number
		readonly string PRODUCT_ID = "YOUR_GCM_SENDER_ID";
		static bool mInited;

		public PushNotificationServiceAndroid()
		{
			if (!mInited)
			{
				GoogleCloudMessaging.checkForNotifications();
				mInited = true;
			}

			GoogleCloudMessagingManager.registrationSucceededEvent += OnRegisterSuccess;
			GoogleCloudMessagingManager.registrationFailedEvent += OnRegisterFailure;
			GoogleCloudMessagingManager.notificationReceivedEvent += OnRemoteNotificationReceived;
		}

		public override void Register(Action<string> successCallback, Action<string> failureCallback)
		{
			base.Register(successCallback, failureCallback);

			GoogleCloudMessaging.register(PRODUCT_ID);
		}

		public override void UnRegister()
		{
			base.UnRegister();
			GoogleCloudMessaging.unRegister();
		}

		public override void RemoveAll()
		{
			GoogleCloudMessaging.cancelAll();
		}

		public override void Destroy()
		{
			base.Destroy();

			GoogleCloudMessagingManager.registrationSucceededEvent -= OnRegisterSuccess;
			GoogleCloudMessagingManager.registrationFailedEvent -= OnRegisterFailure;
			GoogleCloudMessagingManager.notificationReceivedEvent -= OnRemoteNotificationReceived;
		}


		void OnRemoteNotificationReceived(Dictionary<string, object> notification)
		{
			OnReceiveNotification(notification, false);
		}

		public override bool AllowedBySettingApp { get { return true; } }
	}


	/// <summary>
	/// Editor 用プッシュ通知サービス。
	/// </summary>
	public class PushNotificationServiceEditor : AbstractPushNotificationService
	{}

	/// <summary>
	/// iOS 用プッシュ通知サービス。
	/// </summary>
	public class PushNotificationServiceIOS : AbstractPushNotificationService
	{}
}
