/*
 * Wraps a JSON array of schedule periods and keeps them in array order, which every lookup depends
 * on. GetNow finds the first period in session. GetNext returns the element after a given one. Two
 * methods find the first and the last BATTLE term. Day counts are measured from the start of the
 * first BATTLE term, and GetNextDayFirstBattleTerm combines these to find the next day's first
 * battle.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using SimpleJSON;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutableBattleScheduleListModel : AppModel
	{
		public ImmutableBattleScheduleListModel(JSONNode node)
		{
			Parse(node);
		}

		public int Count
		{
			get
			{
				return null != mList ? mList.Count : 0;
			}
		}

		public ImmutableBattleScheduleModel GetNow()
		{
			if (null == mList)
			{
				return null;
			}
			return mList.FirstOrDefault((schedule) => schedule.InSession);
		}

		public ImmutableBattleScheduleModel GetNext(ImmutableBattleScheduleModel current)
		{
			if (current == null)
			{
				return null;
			}

			bool passedCurrent = false;
			// The match is by reference, so current must be an element of this list. If current is
			// last or not found, the result is null.
			foreach (var e in mList)
			{
				if (passedCurrent)
				{
					return e;
				}
				if (e == current)
				{
					passedCurrent = true;
				}
			}
			return null;
		}

		public ImmutableBattleScheduleModel GetSchedule(BattleScheduleTerm targetTerm)
		{
			// Returns the earliest period with the given term, or null when none has it.
			foreach (var schedule in mList)
			{
				if (schedule.Term == targetTerm)
				{
					return schedule;
				}
			}

			return null;
		}

		public ImmutableBattleScheduleModel GetFirstBattleTerm()
		{
			if (null == mList)
			{
				return null;
			}

			return mList.FirstOrDefault((schedule) => schedule.Term == BattleScheduleTerm.BATTLE);
		}

		/// <summary>
		/// 今期から見た最後のバトルの期間を返す
		/// </summary>
		/// <returns></returns>
		public ImmutableBattleScheduleModel GetLastBattleTerm()
		{
			if (null == mList)
			{
				return null;
			}

			return mList.LastOrDefault((schedule) => schedule.Term == BattleScheduleTerm.BATTLE);
		}

		/// <summary>
		/// 最初のバトル期間から指定日までの経過した日数
		/// </summary>
		/// <param name="target"></param>
		/// <returns></returns>
		public int GetViaDaysFromFirstBattleTerm(double target)
		{
			ImmutableBattleScheduleModel firstBattleTerm = GetFirstBattleTerm();
			if (firstBattleTerm == null)
			{
				return 0;
			}
			// 時差ずれにより0日がマイナスになるケースがあるため、0固定
			return Mathf.Max(0, DateTimeUtils.GetViaDaysByJapan(firstBattleTerm.FromTime, target));
		}

		/// <summary>
		/// 翌日の初めのバトル期間を取得する
		/// NOTE: 準備期間はスキップする
		/// EX: 翌日に2交代制でバトル所[朝、夜]がある場合、
		/// 翌日の朝のバトル期間が返される
		/// </summary>
		/// <returns>翌日の初めのバトル期間。無い場合はnull</returns>
		public ImmutableBattleScheduleModel GetNextDayFirstBattleTerm()
		{
			ImmutableBattleScheduleModel now = GetNow();
			if (now == null)
			{
				return null;
			}
			// 現在中の判定
			bool passedNow = false;
			// 毎日２回ある場合は必要
			ImmutableBattleScheduleModel battleFirst = GetFirstBattleTerm();
			// The day index of the current period, counted from the first BATTLE term.
			int day = GetViaDaysFromFirstBattleTerm(now.FromTime);
			// 日付が切り替わっている場合は日数計算を狂わせるため、初期化
			if (battleFirst != null && battleFirst.FromTime > now.FromTime)
			{
				// If the first battle starts after now, for example during a preparation period
				// before it, day would clamp to 0. The first battle at day 0 would then fail "> 0"
				// and be skipped. Using -1 lets it qualify, since 0 > -1.
				day = -1;
			}
			foreach (var e in mList)
			{
				// Only periods after now count, and they must be BATTLE terms on a strictly later
				// day. For example, if now is a morning battle on day 2, that day's evening battle
				// is skipped and day 3's morning battle is returned.
				if (passedNow && e.Term == BattleScheduleTerm.BATTLE && GetViaDaysFromFirstBattleTerm(e.FromTime) > day)
				{
					return e;
				}

				if (e == now)
				{
					passedNow = true;
				}
			}
			return null;
		}

		private void Parse(JSONNode node)
		{
			mList = new List<ImmutableBattleScheduleModel>();
			// A null node leaves an empty list, so Count is then 0.
			if (null == node)
			{
				return;
			}
			// Select is lazy, and the models are only built when AddRange enumerates them.
			var models =
				node.AsArray.Childs.Select((JSONNode item) => { return new ImmutableBattleScheduleModel(item); });
			mList.AddRange(models);
		}

		protected List<ImmutableBattleScheduleModel> mList;
	}
}
