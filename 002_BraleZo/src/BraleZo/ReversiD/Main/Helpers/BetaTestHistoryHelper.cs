/*
 * Tracks beta-test participation in PlayerPrefs under two keys, each compared against one fixed
 * code string. When the participation key matches, ClearBetaUserHistoryIfExists resets device
 * settings and user prefs, then writes the code under the other key so that HaveBetaSerialCode
 * reports true. Both checks return false unless ApplicationUpdateChecker.IsOfficialVersion holds.
 * ClearBetaSerialCode removes the serial-code key, and Test_SaveBetaSerialCode writes the
 * participation key.
 */
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Prefs;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Helpers
{
    /// <summary>
    /// ベータテスト履歴ヘルパー
    /// </summary>
    public static class BetaTestHistoryHelper
    {
        // シリアルコードを入手しているかのキー
        private const string HAVE_BETA_SERIAL_CODE_CACHED_KEY = "_HAVE_BETA_SERIAL_CODE_CACHED_KEY_";

        // ベータテストに参加したかのキー
        private const string BETA_SERIAL_CODE_CACHED_KEY = "_BETA_SERIAL_CODE_CACHED_KEY_";

        // ベータテスト用シリアルコード
        private const string BETA_SERIAL_CODE = "BETA_SERIAL_CODE_PLACEHOLDER";

        /// <summary>
        /// ベータテスターではない場合は何もしないメソッド
        /// </summary>
        public static void ClearBetaUserHistoryIfExists()
        {
            // ベータテスターでない場合は正式バージョンと同じ挙動
            if (!IsJoinedBetaTestUser)
            {
                // Non-beta users and builds that are not the official version leave all stored
                // data untouched.
                return;
            }

            // ベータユーザーなので履歴を削除する
            Debug.Log("<color=lime>βに参加ユーザーです。履歴を削除します。</color>");

            // デバイス設定をリセット
            DeviceSetting.Reset();

            // ユーザープリファレンスも削除
            UserPrefs.DeleteAll();

            // βテスター用のシリアルコード入力画面を起動させないように新規登録されないようにする
            PlayerPrefs.SetString(HAVE_BETA_SERIAL_CODE_CACHED_KEY, BETA_SERIAL_CODE);

            // ここで保存しておく
            PlayerPrefs.Save();
        }

        /// <summary>
        /// シリアルコードを入手しているかを返す
        /// </summary>
        public static bool HaveBetaSerialCode
        {
            get
            {
                // 正式バージョン以外は弾く
                if (!ApplicationUpdateChecker.IsOfficialVersion)
                {
                    // Outside the official version this is false whatever PlayerPrefs holds.
                    return false;
                }

                var seirialCode = PlayerPrefs.GetString(HAVE_BETA_SERIAL_CODE_CACHED_KEY);
                // Only an exact match with the fixed code counts as having the serial code.
                return seirialCode == BETA_SERIAL_CODE;
            }
        }

        public static void ClearBetaSerialCode()
        {
            // Removes only the serial-code key; the participation key stays as it was.
            PlayerPrefs.DeleteKey(HAVE_BETA_SERIAL_CODE_CACHED_KEY);

            // ここで保存しておく
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Writes the participation key, which makes the next ClearBetaUserHistoryIfExists call
        /// wipe device settings and user prefs.
        /// </summary>
        public static void Test_SaveBetaSerialCode()
        {
            PlayerPrefs.SetString(BETA_SERIAL_CODE_CACHED_KEY, BETA_SERIAL_CODE);
            // ここで保存しておく
            PlayerPrefs.Save();
        }

        /// <summary>
        /// βテスターかを返す
        /// </summary>
        private static bool IsJoinedBetaTestUser
        {
            get
            {
                // 正式バージョン以外は弾く
                if (!ApplicationUpdateChecker.IsOfficialVersion)
                {
                    return false;
                }

                var seirialCode = PlayerPrefs.GetString(BETA_SERIAL_CODE_CACHED_KEY);
                // Only an exact match with the fixed code counts as having joined the beta.
                return seirialCode == BETA_SERIAL_CODE;
            }
        }
    }
}
