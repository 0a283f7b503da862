/*
 * Chooses which mission tab opens first and whether the mission screen must be forced open,
 * keeping the last shown tab and the last forced-display time in UserPrefs.
 */
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Prefs;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Helpers
{
    public static class MissionHelper
    {
        public static MissionType GetMissionTypeByIndex(int index)
        {
            // Clamps the index into 0..3 before the cast, so -1 becomes 0 and 7 becomes 3.
            if (index < 0)
            {
                index = 0;
            }

            const int maxIndex = 3;

            if (index > maxIndex)
            {
                index = maxIndex;
            }

            return (MissionType)index;
        }

        public static MissionType GetStartDisplayMissionType(
            bool forceDisplay, ImmutableMissionTypeListModel list)
        {
            // A forced display always opens on the daily tab, even before beginner missions are
            // done.
            if (forceDisplay)
            {
                return MissionType.DAILY;
            }

            if (! list.IsAllBeginnerMissionsCompleted())
            {
                // 初心者ミッションクリアしていないなら初心者を先に表示
                return MissionType.BEGINNER;
            }

            var lastIndex = UserPrefs.GetLastDisplayMissionType();
            var missionType = GetMissionTypeByIndex(lastIndex);

            // Once beginner missions are complete, a saved beginner tab is redirected to daily.
            if (missionType == MissionType.BEGINNER)
            {
                return MissionType.DAILY;
            }

            return missionType;
        }

        public static void SaveLastDisplayMissionType(MissionType type)
        {
            UserPrefs.SaveLastDisplayMissionType(type);
        }

        // 初期表示を強制した最終時刻 と 現在時刻との日付が変わったかを調べる
        // 「ミッションが公開中」 かつ 「初期表示を強制した最終時刻が過去」
        public static bool ForceDisplayRequired(ImmutableTopInfoModel topInfo)
        {
            if (topInfo == null || topInfo.MissionInfo == null || (! topInfo.MissionInfo.IsOpen))
            {
                return false;
            }

            var lastDisplayedTime = UserPrefs.GetLastForceDisplayMissionTime();

            // True when the current server time and the last forced time fall on different local
            // dates. After SaveLastForceDisplayTime it stays false until the date changes.
            return (! DateTimeUtils.IsSameLocalDate(APIClock.Instance.Now, lastDisplayedTime));
        }

        public static void SaveLastForceDisplayTime()
        {
            UserPrefs.SaveLastForceDisplayMissionTime(APIClock.Instance.Now);
        }
    }
}
