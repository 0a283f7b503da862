using System;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Helpers
{
    /// <summary>
    /// Tutorial progress is one string with a character per step: "0" means required and "1" means
    /// complete.
    /// </summary>
    public static class TutorialHelper
    {
        public const string REQUIRED = "0";
        public const string COMPLETE = "1";

        public static bool RequiredAutoDeck {
            get { return "0" == ValueAt(TutorialStatusBit.DECK_AUTO); }
        }

        public static bool RequiredDeckLeader {
            get { return "0" == ValueAt(TutorialStatusBit.DECK_LEADER); }
        }

        public static bool RequiredPowerUp {
            get { 
                // A LiliaNavHelper valid user never gets the power-up tutorial.
                if (LiliaNavHelper.IsValidUser) {
                    return false;
                }
                return "0" == ValueAt(TutorialStatusBit.POWER_UP); 
            }
        }

        public static bool RequiredTapPvPFriendBattleInNetCafeCampaign (string flag)
        {
            // The flag holds a campaign value, not just 0 or 1, so any stored value that differs
            // from the given flag counts as required again.
            return ValueAt(TutorialStatusBit.NETCAFE_CAMPAIGN) != flag;
        }

        public static bool RequiredTapPvPWithOthellonianCampaign (string flag)
        {
            return ValueAt(TutorialStatusBit.OTHELLONIAN_PVP_CAMPAIGN) != flag;
        }

        public static bool AvailableChangeDeviceIncentive {
            get {
                string flag = ValueAt(TutorialStatusBit.CHANGE_DEVICE_INCENTIVE);
                return flag != "1";
            }
        }

        public static bool RequiredFavoriteNavigation {
            get {
                
                string flag = ValueAt(TutorialStatusBit.FAVORITE_NAVIGATION);
                return flag != "1";
            }
        }

        /// <summary>
        /// A review reward ("3" on either review bit, set by TutorialReviewRewardController) has been
        /// received.
        /// </summary>
        public static bool IsReceivedReviewReward {
            get { return "3" == ValueAt(TutorialStatusBit.REVIEW_1) || "3" == ValueAt(TutorialStatusBit.REVIEW_2); }
        }

        /// <summary>
        /// The first review prompt is due once a quest area has been cleared and the prompt has not
        /// been shown.
        /// </summary>
        public static bool RequiredReview_1 (ImmutableBattleAreaListModel quests)
        {
            return REQUIRED == ValueAt(TutorialStatusBit.REVIEW_1) && quests != null && quests.ClearedAreaCount > 0;
        }

        /// <summary>The store was opened from the first prompt ("2") and its reward is not yet given.</summary>
        public static bool RequiredReviewReward_1 {
            get { return "2" == ValueAt(TutorialStatusBit.REVIEW_1); }
        }

        /// <summary>The second prompt is due when neither prompt sent the player to the store.</summary>
        public static bool RequiredReview_2 {
            get { return REQUIRED == ValueAt(TutorialStatusBit.REVIEW_2) && "2" != ValueAt(TutorialStatusBit.REVIEW_1); }
        }

        /// <summary>The store was opened from the second prompt ("2") and its reward is not yet given.</summary>
        public static bool RequiredReviewReward_2 {
            get { return "2" == ValueAt(TutorialStatusBit.REVIEW_2); }
        }

        public static string Status {
            get { 
                return UserManager.Instance.User.TutorialStatus; 
            }
        }

        public static string ValueAt(TutorialStatusBit bit)
        {
            // Bits are numbered from 1. A missing or short status string makes Substring throw,
            // and that step then reads as "0", that is, required.
            int index = (int)bit - 1;
            string value = "0";
            try {
                value = Status.Substring(index, 1);
            } catch (Exception e) {
                Debug.LogWarning(e);
            }
            return value;
        }
    }
}
