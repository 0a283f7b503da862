/*
 * Base for the local reminder kinds. Each kind is a per-type singleton ScriptableObject that
 * supplies a PlayerPrefs key, a JSON setting node and a fire date, and derives its message, limit
 * count and push id from that setting. RegisterIfRequired schedules an Android local notification
 * and saves its id and fire date as JSON under the key. Unregister cancels it, counts it as fired
 * if its date has passed, and deletes the record. The fired count, kept under the key plus
 * "Count", stops further registrations once a positive "count" limit is reached.
 */
using System;
using BraleZo.ReversiD.Models;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Notifications
{
    /// <summary>
    /// ローカル通知テンプレートクラス
    /// </summary>
    public class LocalNotification<T> : ScriptableObject, ILocalNotification where T : ScriptableObject
    {
        /// <summary>
        /// ローカル通知履歴
        /// </summary>
        [Serializable]
        public class RegisteredInfo : ISerializationCallbackReceiver
        {
            /// <summary>
            /// The id returned by the scheduler, stored as text and parsed back with int.Parse in
            /// Unregister.
            /// </summary>
            public string data;

            [SerializeField]
            private string mFireDate;
            /// <summary>
            /// MaxValue means "not yet fired", so a record whose date cannot be restored is never
            /// counted as fired.
            /// </summary>
            public DateTime fireDate = DateTime.MaxValue;

            #region ISerializationCallbackReceiver
            public void OnBeforeSerialize()
            {
                // DateTime is not serializable by JsonUtility, so it is stored as a string.
                // Parsing it back depends on the current culture's date format; a string that no
                // longer parses counts as not yet fired.
                mFireDate = fireDate.ToString();
            }

            public void OnAfterDeserialize()
            {
                // A stored string that fails to parse falls back to MaxValue.
                if (!DateTime.TryParse(mFireDate, out fireDate))
                {
                    fireDate = DateTime.MaxValue;
                }
            }
            #endregion
        }
        /// <summary>
        /// Suffix appended to mCachedKey to form the fired-count key.
        /// </summary>
        private const string COUNT_KEY = "Count";
        private static T mInstance;

        /// <summary>
        /// Created lazily on first access; each closed type LocalNotification&lt;T&gt; has its own
        /// static field, so every notification kind gets one instance.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = LocalNotification<T>.CreateInstance<T>();
                }
                return mInstance;
            }
        }

        #region mPrefs
        /// <summary>
        /// スタティックデータ取得用キー
        /// </summary>
        /// <value>The m cached key.</value>
        protected virtual string mCachedKey { get { return null; } }

        /// <summary>
        /// 設定情報
        /// </summary>
        /// <value>The m setting.</value>
        protected virtual SimpleJSON.JSONNode mSetting { get{ return null; } }

        /// <summary>
        /// 実行日程
        /// </summary>
        /// <value>The m fire date.</value>
        protected virtual DateTime mFireDate { get { return DateTime.MinValue; } }

        /// <summary>
        /// 通知文言
        /// </summary>
        /// <value>The m message.</value>
        protected virtual string mMessage { get { return mSetting["message"] != null ? mSetting["message"].Value : string.Empty; } }

        /// <summary>
        /// 通知できる回数
        /// </summary>
        /// <value>The m limit count.</value>
        protected virtual int mLimitCount { get { return mSetting["count"] != null ? (int)mSetting["count"].AsFloat : 0; } }

        /// <summary>
        /// プッシュ通知ID
        /// </summary>
        /// <value>The m setting.</value>
        protected virtual string mPushId { get{ return mSetting["push_id"] != null ? mSetting["push_id"].Value : string.Empty; } }

        /// <summary>
        /// Public access to the configured push id, used by LocalNotificationHelper to report fired
        /// notifications.
        /// </summary>
        public string pushId { get { return mPushId; } }

        #endregion
        #region mPrivateMethods
        /// <summary>
        /// The &amp;&amp; order means mSetting is null-checked before mFireDate and mMessage index
        /// it. A MinValue fire date or a past date fails the "after now", as does an empty message.
        /// </summary>
        protected virtual bool mRequired { get { return  mSetting != null && mCachedKey != null && mFireDate > DateTime.Now && !string.IsNullOrEmpty(mMessage); } }
        #endregion

        #region Methods
        /// <summary>
        /// 登録
        /// </summary>
        public void RegisterIfRequired()
        {
            // The limit check runs only when the notification is otherwise required.
            if (!mRequired || IsOverLimitCount())
            {
                return;
            }
            var info = new RegisteredInfo();
            info.fireDate = mFireDate;

            // mFireDate is evaluated again here; for dates based on DateTime.Now it may be
            // slightly later than info.fireDate. The seconds are truncated, so a fire time 30.7
            // seconds ahead becomes 30.
            var offset = (int)(mFireDate - DateTime.Now).TotalSeconds;
            // The returned number identifies the scheduled notification and is kept for
            // cancellation.
            var notificationCount = SA_Singleton<AndroidNotificationManager>.instance.ScheduleLocalNotification("逆転オセロニア", mMessage, offset);

            info.data = notificationCount.ToString();

            // Replaces any earlier record saved under the same key.
            SaveRegisteredInfo(info);
        }

        /// <summary>
        /// 削除
        /// </summary>
        public bool Unregister()
        {
            var info = LoadRegisteredInfo();
            // No loaded record means nothing to cancel and nothing counted as fired.
            if (info == null)
            {
                return false;
            }

            // A failed parse or cancel is only logged, so the fired count and key deletion below
            // still run.
            try
            {
                int notificationCount = int.Parse(info.data);
                SA_Singleton<AndroidNotificationManager>.instance.CancelLocalNotification(notificationCount, true);
            }
            catch (Exception e)
            {
                Debug.LogWarning(e.Message);
            }

            // A past saved date counts as fired; the MaxValue fallback never does.
            var fired = info.fireDate.CompareTo(DateTime.Now) < 0;
            if (fired)
            {
                SaveFiredCount(LoadFiredCount() + 1);
            }

            // Only the record is removed; the fired count under the "Count" key persists across
            // registrations.
            PlayerPrefs.DeleteKey(mCachedKey);
            return fired;
        }

        private void SaveRegisteredInfo(RegisteredInfo info)
        {
            var json = JsonUtility.ToJson(info);
            PlayerPrefs.SetString(mCachedKey, json);
        }

        private RegisteredInfo LoadRegisteredInfo()
        {
            var json = PlayerPrefs.GetString(mCachedKey, string.Empty);
            var info = JsonUtility.FromJson<RegisteredInfo>(json);
            return info;
        }

        private void SaveFiredCount(int count)
        {
            var key = mCachedKey + COUNT_KEY;
            PlayerPrefs.SetInt(key, count);
        }

        private int LoadFiredCount()
        {
            var key = mCachedKey + COUNT_KEY;
            return PlayerPrefs.GetInt(key, 0);
        }

        /// <summary>
        /// 制限回数の判定
        /// </summary>
        /// <returns><c>true</c> if this instance is over limit count; otherwise, <c>false</c>.</returns>
        private bool IsOverLimitCount()
        {
            var fired = LoadFiredCount();
            // A limit of 0, which is also the default when "count" is missing, means unlimited.
            // Example: with a limit of 3 and 3 fired, registration stops.
            return mLimitCount > 0 && mLimitCount <= fired;
        }
        #endregion
    }
}
