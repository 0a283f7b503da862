/*
 * Schedules a reminder for today at a configured clock time, once the count of stocked class match
 * rewards has reached a configured maximum. Callers set StockReward before registering. If today's
 * time has already passed, the base check drops the reminder rather than moving it to tomorrow.
 */
using System;
using UnityEngine;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Notifications
{
    /// <summary>
    /// ローカル通知(クラスマッチ報酬ストックマックス通知)
    /// </summary>
    public class ClassMatchStockMaxNotification : LocalNotification<ClassMatchStockMaxNotification>
    {
        /// <summary>
        /// 報酬ストックカウント
        /// </summary>
        public int StockReward { get; set; }

        protected override string mCachedKey { get { return "_ClassMatchStockMaxNotification_"; } }

        protected override JSONNode mSetting { get { return StaticData.Instance.ClassMatchStockMaxRemindSetting; } }

        protected override DateTime mFireDate
        {
            get
            {
                if (mSetting["time"] == null)
                {
                    return DateTime.MinValue;
                }

                var time = TimeSpan.Parse(mSetting["time"].Value);

                // Always today's date, with no roll-over to the next day.
                var datetime = DateTime.Today.Add(time);

                return datetime;
            }
        }

        protected override bool mRequired
        {
            get
            {
                // This guard is needed because the lines below index mSetting before
                // base.mRequired gets to its own null check.
                if (mSetting == null)
                {
                    return false;
                }

                var message = "クラスマッチ勝利報酬ストックMAXを通知すべきか確認...";
                var required = true;

                // The value is read as a float and truncated; a missing key yields int.MaxValue,
                // which in practice means the reward count never reaches the limit.
                var stockMaxValue = mSetting["stock_max_count"] != null ? (int)mSetting["stock_max_count"].AsFloat : int.MaxValue;

                if (!base.mRequired)
                {
                    message += "スタティックデータが不正 or 通知日が過去のため通知できない";
                    required = false;
                }
                else if (StockReward < stockMaxValue)
                {
                    message += "ストック報酬がMAXに達していないため通知しない " + StockReward + "/" + stockMaxValue;
                    required = false;
                }

                return required;
            }
        }

    }
}
