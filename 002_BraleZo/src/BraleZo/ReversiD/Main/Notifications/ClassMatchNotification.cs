/*
 * Schedules a local reminder before the class match stay deadline. The settings come from static
 * data and the deadline comes from the user's class match data.
 */
using System;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using SimpleJSON;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Notifications
{
	public class ClassMatchNotification : LocalNotification<ClassMatchNotification>
	{
		public ClassMatchNotification() : base()
		{
		}

		protected override string mCachedKey {
			get {
				return "_ClassMatchNotification_";
			}
		}

		protected override SimpleJSON.JSONNode mSetting {
			get {
				return StaticData.Instance.ClassMatchRemindSetting;
			}
		}

		protected override DateTime mFireDate {
			get {
				// Without an hours setting, the fire date is DateTime.MinValue.
				if (mSetting ["hours"] == null) {
					return DateTime.MinValue;
				}
				double valueInHours = mSetting ["hours"].AsDouble;
				var user = UserManager.Instance.User;
				var classMatch = user.ClassMatch;
				// The fire date is the stay limit minus the configured hours; with 24 it fires one
				// day before the deadline.
				var value = DateTimeUtils.FromUnixTime (classMatch.StayLimitTime).AddHours (-valueInHours);
				return value;
			}
		}

		protected override bool mRequired {
			get {
				string baseMessage = "クラス降格の通知設定確認...";
				bool requires = true;
				var classMatch = UserManager.Instance.User.ClassMatch;
				if (classMatch == null) {
					baseMessage += "ClassMatchがnullなため通知できない";
					requires = false;
				} else if (classMatch.MonthlyPlayCount >= classMatch.StayNeedPlayCount) {
					baseMessage += "月間クラスマッチバトル数を満たしているため降格しない";
					requires = false;
				} else if (base.mRequired == false) {
					baseMessage += "スタティックデータが不正なため通知できない";
					requires = false;
				}
				return requires;
			}
		}
	}
}
