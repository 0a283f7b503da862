/*
 * Reads how far the user has got through the Lilia navigation from a status string on the current
 * user, with one character per LiliaStatusBit holding REQUIRE, NAVIAGATED or COMPLETED.
 * GetCurrentActiveBit walks the enum to find the first feature that is not COMPLETED, and the icon
 * and tab queries build on it, so only one feature is active at a time. When the user has no
 * status string, every query behaves as if all features were completed.
 */
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Helpers
{
    /// <summary>
    /// リリアナビゲーションに関するヘルパー。
    /// 各画面のスクリプトで初回プレイに関わる業務ロジックや解釈を呼び出して表示コントロールしないための実装です。
    /// </summary>
    public static class LiliaNavHelper
    {
        /// <summary>
        /// NAVIAGATED still counts as not completed. A feature in that state keeps its icon but no
        /// longer asks for the navigation panel.
        /// </summary>
        public const string REQUIRE = "0";      // 実施必要
        public const string NAVIAGATED = "1";   // ナビ表示済
        public const string COMPLETED = "2";    // 実施済
        public static bool IsValidUser => !string.IsNullOrEmpty(Status);
        /// <summary>
        /// リリアナビゲーションの現在のアクティブなタブを取得します。
        /// タブが不明な場合、UNKNOWNを返します。
        /// </summary>
        public static TabContent GetCurrentLiliaNavTabContent()
        {
            if (IsAllCompleted)
            {
                return TabContent.UNKNOWN;
            }         
            // Checked in a fixed priority: gacha, then power-up, then the four battle-related
            // bits, which all map to the PVP_BATTLE tab. RequiredLiliaIconAt is true only for the
            // single active bit, so at most one branch can match.
            if (RequiredLiliaIconAt(LiliaStatusBit.LILIA_GACHA))
            {
                return TabContent.GACHA;
            }
            if (RequiredLiliaIconAt(LiliaStatusBit.POWER_UP))
            {
                return TabContent.CARD_BOX;
            }
            if (RequiredLiliaIconAt(LiliaStatusBit.CLASSMATCH) 
                || RequiredLiliaIconAt(LiliaStatusBit.QUICK_BATTLE) 
                || RequiredLiliaIconAt(LiliaStatusBit.QUEST)
                || RequiredLiliaIconAt(LiliaStatusBit.DAIRY_COLOSSEUM))
            {
                return TabContent.PVP_BATTLE;
            }
            return TabContent.UNKNOWN;
        }
        /// <summary>
        /// リリアイコンの表示が必要かどうかを取得する
        /// </summary>
        /// <param name="bit">見るビットフラグ</param>
        /// <returns>リリアイコンを表示する場合True</returns>
        public static bool RequiredLiliaIconAt(LiliaStatusBit bit)
        {
            if (!IsValidUser)
            {
                return false;
            }
            var activeBit = GetCurrentActiveBit();
            if (activeBit != bit)
            {
                return false;
            }
            // True only when the requested bit is the first unfinished one. UNKNOWN never gets an
            // icon, because ValueAt treats it as COMPLETED.
            return !IsCompletedAt(activeBit);
        }
        /// <summary>
        /// ナビゲーションパネルの表示が必要かどうかを取得する
        /// </summary>
        /// <param name="bit">見るビットフラグ</param>
        /// <returns>ナビゲーションパネルを表示する場合True</returns>
        public static bool RequiredNavigationPanelAt(LiliaStatusBit bit)
        {
            if (!IsValidUser)
            {
                return false;
            }
            string value = ValueAt(bit);
            // Unlike the icon check, this ignores order: any bit whose character is REQUIRE asks
            // for the panel, even while an earlier feature is still unfinished.
            return value == REQUIRE;
        }
        public static bool IsCompletedAt(LiliaStatusBit bit)
        {
            if (!IsValidUser)
            {
                return true;
            }
            return (ValueAt(bit) == COMPLETED);
        }
        public static bool IsAllCompleted
        {
            get
            {
                if (!IsValidUser)
                {
                    return true;
                }
                return GetCurrentActiveBit() == LiliaStatusBit.UNKNOWN;
            }
        }
        public static LiliaStatusBit GetCurrentActiveBit()
        {
            if (!IsValidUser)
            {
                return LiliaStatusBit.UNKNOWN;
            }
            // Enum.GetValues returns the members in ascending numeric order, so the enum's values
            // decide which feature comes first.
            foreach (LiliaStatusBit bit in Enum.GetValues(typeof(LiliaStatusBit)))
            {
                if (bit == LiliaStatusBit.UNKNOWN)
                {
                    continue;
                }
                if (IsCompletedAt(bit) != true)
                {
                    return bit;
                }
            }
            return LiliaStatusBit.UNKNOWN;
        }
        private static string Status
        {
            get
            {
                var status = UserManager.Instance.User.LiliaStatus;
                return status;   
            }
        }
        private static string ValueAt(LiliaStatusBit bit)
        {
            if (!IsValidUser)
            {
                return COMPLETED;
            }
            if (bit == LiliaStatusBit.UNKNOWN)
            {
                return COMPLETED;
            }
            // Enum values are 1-based positions in the string, so a bit whose value is 3 reads the
            // third character.
            var original = ((int) bit -1);
            var value = REQUIRE;
            try
            {
                // If the string is too short for this position, Substring throws, a warning is
                // logged and REQUIRE is returned. Features missing from the string therefore count
                // as required.
                value = Status.Substring(original, 1);
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
            return value;
        }
    }
}
