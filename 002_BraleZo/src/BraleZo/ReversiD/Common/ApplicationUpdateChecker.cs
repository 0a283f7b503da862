/*
 * Compares dotted version strings numerically and uses them to decide whether the app must update,
 * may update, or is newer than the latest release. Every public check goes through Compare, which
 * first pads or trims both versions to three numeric parts. Check logs a warning whenever an
 * update is due.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Common
{
    public static class ApplicationUpdateChecker
    {
        /// <summary>
        /// Compares the literal "2.3.1" with "1.0.0", which yields 1, so this property is true.
        /// </summary>
        public static bool IsOfficialVersion { get { return !(Compare("2.3.1", MINIMUM_OFFICIAL_VERSION) == -1); } }
        public const string FIRST_OFFICIAL_VERSION = "1.0.2";
        public const string MINIMUM_OFFICIAL_VERSION = "1.0.0";

        /// <summary>
        /// As IsOfficialVersion is true, this returns false before reaching the comparison.
        /// </summary>
        public static bool IsFirstOfficialUpdate(string required, string latest)
        {
            if (IsOfficialVersion)
            {
                return false;
            }
            return !(Compare(required, MINIMUM_OFFICIAL_VERSION) == -1);
        }

        /// <summary>
        /// True only when current is strictly newer, e.g. "1.3.0" against "1.2.9".
        /// </summary>
        public static bool InReview(string current, string latest)
        {
            return Compare(current, latest) == 1;
        }

        /// <summary>
        /// The required check wins: current 1.0.0, required 1.1.0 gives FORCE_UPDATE whatever
        /// latest is; current 1.1.0, required 1.0.0, latest 1.2.0 gives MANUAL_UPDATE.
        /// </summary>
        public static ApplicationUpdateStatus Check(string current, string required, string latest)
        {
            ApplicationUpdateStatus status = ApplicationUpdateStatus.NONE;

            // 互換性維持バージョン（必須）の方がアプリのバージョンより新しい場合
            // "互換性がなくなる可能性"があるため、"必ず"アプリ更新
            if (Compare(current, required) == -1)
            {
                status = ApplicationUpdateStatus.FORCE_UPDATE;
            }
            // 最新バージョン（アプリストアバージョン）の方がアプリのバージョンより新しい場合
            // かつ
            // アプリのバージョンが"互換性維持バージョン（必須）より新しい or 同じである"場合
            // "互換性がない可能性なし"なので、"推奨"アップデート
            else if (Compare(current, latest) == -1)
            {
                status = ApplicationUpdateStatus.MANUAL_UPDATE;
            }

            if (status != ApplicationUpdateStatus.NONE)
            {
                string dash = "************************************************************";
                var msg = "[Check application version]\n{0}";
                Debug.LogWarning(string.Format(msg, dash));
                msg = "AppUpdateStatus: {0}\nCurrent ver: {1} | Required ver: {2} | Latest ver: {3}";
                Debug.LogWarning(string.Format(msg, status, current, required, latest));
                Debug.LogWarning(dash + "\n");
            }
            return status;
        }

        /// <summary>
        /// Returns -1, 0 or 1 from the first of three parts that differs. Parts compare as
        /// integers, so "1.10.0" is newer than "1.9.5". A null argument or a non-numeric part makes
        /// it throw.
        /// </summary>
        private static int Compare(string current, string target)
        {
            List<string> lcurrentVerList = NormalizeVersionArray(current.Split('.'));
            List<string> targetVerList = NormalizeVersionArray(target.Split('.'));

            for (int i = 0; i < 3; i++)
            {
                if (System.Convert.ToInt32(lcurrentVerList[i]) < System.Convert.ToInt32(targetVerList[i]))
                {
                    return -1;
                }
                else if (System.Convert.ToInt32(lcurrentVerList[i]) > System.Convert.ToInt32(targetVerList[i]))
                {
                    return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Example: ["1","2"] becomes ["1","2","0"], and ["1","2","3","4"] becomes ["1","2","3"],
        /// so "1.2" equals "1.2.0".
        /// </summary>
        private static List<string> NormalizeVersionArray(string[] ary)
        {
            List<string> retList = new List<string>(ary);
            if (retList.Count < 3)
            {
                int length = 3 - retList.Count;
                for (int i = 0; i < length; i++)
                {
                    retList.Add("0");
                }
            }
            if (retList.Count > 3)
            {
                retList.RemoveRange(3, retList.Count - 3);
            }
            return retList;
        }
    }
}
