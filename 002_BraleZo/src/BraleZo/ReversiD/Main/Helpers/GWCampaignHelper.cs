/*
 * Answers the campaign questions for the friend button from StaticData and the tutorial state.
 * IsActive and both URLs read StaticData directly. A banner is required only while the campaign is
 * active and the banner URL is non-empty, and a badge only while it is active and TutorialHelper
 * still asks for the friend-battle tap. ProgressTutorialStatusBit_TapFriendButton records that tap
 * as a tutorial status bit.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Helpers
{
    /// <summary>
    /// キャンペーン判定ヘルパークラス
    /// </summary>
    public static class GWCampaignHelper
    {
        /// <summary>
        /// キャンペーン中かどうか
        /// </summary>
        public static bool IsActive
        {
            get
            {
                return StaticData.Instance.InGWCampaign;
            }
        }

        /// <summary>
        /// フレンドボタン付近に表示するバナーのURLを返す
        /// </summary>
        public static string FriendNearBannerURL
        {
            get
            {
                return StaticData.Instance.GWCampaign_BannerURL;
            }
        }
        
        /// <summary>
        /// バナーの詳細ページを開くときに使うURLを返す
        /// </summary>
        public static string FriendNearBannerDetailURL
        {
            get
            {
                return StaticData.Instance.GWCampaign_DetailURL;
            }
        }

        /// <summary>
        /// フレンドボタンにバナーが必要かどうか
        /// </summary>
        public static bool RequiredFriendNearButtonBanner
        {
            get
            {
                // An active campaign with a null or empty URL shows no banner.
                var result = IsActive && !string.IsNullOrEmpty(FriendNearBannerURL);
                return result;
            }
        }
        
        /// <summary>
        /// フレンドボタンにバッジが必要かどうか
        /// </summary>
        public static bool RequiredFriendButtonBadge
        {
            get
            {
                // Both conditions are re-read on every access, so the badge follows campaign and
                // tutorial changes without caching.
                var result = IsActive && TutorialHelper.RequiredTapPvPFriendBattleInGW;
                return result;
            }
        }

        // ------------------------------------------------
        // ステータス進捗

        /// <summary>
        /// フレンドボタンをタップした履歴を保存
        /// </summary>
        public static void ProgressTutorialStatusBit_TapFriendButton()
        {
            // Records the TAP_PVP_FRIEND_BATTLE_IN_GW bit with the value "1" through UserManager.
            UserManager.Instance.ProgressTutorialStatus(TutorialStatusBit.TAP_PVP_FRIEND_BATTLE_IN_GW, "1");
        }
    }
}
