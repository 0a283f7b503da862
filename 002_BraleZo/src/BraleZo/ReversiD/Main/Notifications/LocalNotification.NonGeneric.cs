/*
 * Base class for one kind of scheduled local notification; a subclass supplies the PlayerPrefs
 * key, the setting JSON and a delay in seconds. RegisterIfRequired schedules the notification and
 * stores its fire date and returned id under that key. Unregister cancels it, deletes the key and,
 * if the fire date has passed, adds one to a fired count kept under the key plus "Count". That
 * count stops later registrations once the setting's count limit is reached.
 */
using SimpleJSON;
using System;
using UnityEngine;
using BraleZo.ReversiD.Main.Utils;

namespace BraleZo.ReversiD.Main.Notifications
{
	/// <summary>
	/// 通知種別共通の枠
	/// </summary>
	public abstract class LocalNotification
	{
		/// <summary>
		/// 通知にお知らせする情報
		/// </summary>
		public class RegisteredInfo 
		{
			/// <summary>
			/// 通知発火時刻
			/// </summary>
			public DateTime fireDate;

			/// <summary>
			/// 通知ID(sdkで削除管理するためのもの)
			/// </summary>
			public string data;
		}

		/// <summary>
		/// 通知回数を保持するキャッシュキーの接尾辞
		/// </summary>
		const string COUNT_KEY = "Count";

		/// <summary>
		/// 共通 キャッシュキーを生成するために継承先で定義すること
		/// </summary>
		protected abstract string mCachedKey { get; }

		protected LocalNotification() {}

		#region 通知種別毎に設定される情報

		/// <summary>
		/// イベント設定
		/// 通知設定クラスで必ず上書きすること
		/// </summary>
		/// <value>The m setting.</value>
		protected virtual JSONNode mSetting
		{
			get { return null; } 
		}

		protected virtual double mAddingSeconds
		{
			get { return 0; }
		}

		protected virtual string mMessage
		{
			// These getters index mSetting directly, so they need it to be non-null. In
			// RegisterIfRequired they run only after mRequired has confirmed that.
			get { return mSetting["message"] != null ? mSetting["message"].Value : string.Empty; } 
		}
		protected virtual int mLimitCount
		{
			// count is read as a float and truncated, so 3.7 gives 3. A missing key gives 0, which
			// IsOverLimitCount treats as no limit.
			get { return mSetting["count"] != null ? (int) mSetting["count"].AsFloat : 0; } 
		}

		protected virtual string mPushId
		{
			get { return mSetting["push_id"] != null ? mSetting["push_id"].Value : string.Empty; } 
		}
		/// <summary>
		/// PushNotificationのプッシュIDです。
		/// 送信を行ったタイミングで取得してください。
		/// </summary>
		public string pushId { get { return mPushId; } }
			
		protected virtual bool mRequired
		{
			// The && order matters: mSetting is checked before mMessage reads it.
			get { return mSetting != null && mAddingSeconds > 0 && !String.IsNullOrEmpty(mMessage) ; }
		}

		#endregion

		/// <summary>
		/// 通知を登録
		/// </summary>
		public void RegisterIfRequired()
		{
			if (!mRequired) return;
			if (IsOverLimitCount()) return;

			var fireDate = DateTime.Now.AddSeconds(mAddingSeconds);
			var info = new RegisteredInfo();
			info.fireDate = fireDate;

			// The scheduler gets the delay truncated to whole seconds (90.5 becomes 90), while
			// fireDate keeps the fraction. The returned id is stored as text and parsed back with
			// int.Parse in Unregister.
			var data = SA_Singleton<AndroidNotificationManager>.instance.ScheduleLocalNotification("逆転オセロニア", mMessage, (int)mAddingSeconds);
			info.data = data.ToString ();

			SaveRegisteredInfo(info);
			PlayerPrefs.Save ();
			Debug.LogWarning (string.Format ("[ローカル通知 登録] key:{0} fireDate:{1} data:{2}", mCachedKey, info.fireDate, info.data));
		}

		/// <summary>
		/// 予約を解除
		/// </summary>
		/// <returns>false:未通知　true:通知済み</returns>
		public bool Unregister()
		{
			var registeredInfo = LoadRegisteredInfo();
			if (registeredInfo==null) return false;

			var local_notification_id = int.Parse(registeredInfo.data);
			SA_Singleton<AndroidNotificationManager>.instance.CancelLocalNotification(local_notification_id, true);

			// A fire date earlier than now counts as fired. With a limit of 3 and two earlier
			// firings, this makes the third, so the next RegisterIfRequired stops.
			var push_notification = registeredInfo.fireDate.CompareTo(DateTime.Now) < 0;
			if (push_notification) SaveFiredCount(LoadFiredCount() + 1);

			PlayerPrefs.DeleteKey(mCachedKey);
			PlayerPrefs.Save ();
			Debug.LogWarning (string.Format ("[ローカル通知 キャンセル] key:{0} fireDate:{1} data:{2} PNログ:{3}", mCachedKey, registeredInfo.fireDate, registeredInfo.data, push_notification == false ? "未通知のため送信しない" : mPushId + " 送信"));

			return push_notification;
		}
		
		void SaveRegisteredInfo(RegisteredInfo info)
		{
			// The date is written with DateTime.ToString() and read back with DateTime.Parse, both
			// in the current culture; sub-second precision is dropped.
			string json ="{\"fireDate\":\"" + info.fireDate.ToString () + "\",\"data\":\"" + info.data + "\"}";			
			PlayerPrefs.SetString(mCachedKey, json);
		}
		RegisteredInfo LoadRegisteredInfo()
		{
			// A missing key gives an empty string, which does not parse. That and any other parse
			// error return null, which Unregister treats as nothing registered.
			var json = !PlayerPrefs.HasKey(mCachedKey) ? string.Empty : PlayerPrefs.GetString(mCachedKey);
			JSONNode node;
            try {
                node = JSON.Parse(json);
                var info = new RegisteredInfo();
                info.fireDate = DateTime.Parse(node["fireDate"].Value);
                info.data = node["data"].Value;
                return info;
            } catch {
                return null;
            }
		}
		void SaveFiredCount(int count)
		{
			var key = mCachedKey + COUNT_KEY;
			PlayerPrefs.SetInt(key, count);
		}
		int LoadFiredCount()
		{
			var key = mCachedKey + COUNT_KEY;
			return !PlayerPrefs.HasKey(key) ? 0 : PlayerPrefs.GetInt(key);
		}
		bool IsOverLimitCount()
		{
			var fired = LoadFiredCount();
			Debug.LogWarning (string.Format ("[ローカル通知 回数確認] key:{0} 回数上限:{1} これまでの通知回数:{2}", mCachedKey, mLimitCount > 0 ? mLimitCount.ToString() : "なし", fired));
			return mLimitCount > 0 && fired >= mLimitCount;
		}
	}
}
