/*
 * Reads tutorial and campaign flags from the user's TutorialStatus string, where each
 * TutorialStatusBit selects one character, with REQUIRED "0" and COMPLETE "1". Each property or
 * method compares that character against a fixed or caller-given value.
 */
using System;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Helpers
{
    public static class TutorialHelper
    {
        public const string REQUIRED = "0";
        public const string COMPLETE = "1";

        public static bool RequiredAutoDeck {
            // Counts as required only when the character is exactly "0". Any other character means
            // done.
            get { return "0" == ValueAt(TutorialStatusBit.DECK_AUTO); }
        }

        public static bool RequiredDeckLeader {
            get { return "0" == ValueAt(TutorialStatusBit.DECK_LEADER); }
        }

        public static bool RequiredPowerUp {
            get { 
                // Power-up guidance is never required when LiliaNavHelper.IsValidUser is true.
                if (LiliaNavHelper.IsValidUser) {
                    return false;
                }
                return "0" == ValueAt(TutorialStatusBit.POWER_UP); 
            }
        }

        public static bool RequiredTapPvPFriendBattleInNetCafeCampaign (string flag)
        {
            // Stays required until the stored character equals the flag the caller passes.
            return ValueAt(TutorialStatusBit.NETCAFE_CAMPAIGN) != flag;
        }

        public static bool RequiredTapPvPWithOthellonianCampaign (string flag)
        {
            return ValueAt(TutorialStatusBit.OTHELLONIAN_PVP_CAMPAIGN) != flag;
        }

        public static bool AvailableChangeDeviceIncentive {
            get {
                string flag = ValueAt(TutorialStatusBit.CHANGE_DEVICE_INCENTIVE);
                // These two return true for anything but "1", unlike the properties above, which
                // test for "0".
                return flag != "1";
            }
        }

        public static bool RequiredFavoriteNavigation {
            get {
                
                string flag = ValueAt(TutorialStatusBit.FAVORITE_NAVIGATION);
                return flag != "1";
            }
        }

        public static string Status {
            get { 
                return UserManager.Instance.User.TutorialStatus; 
            }
        }

        public static string ValueAt(TutorialStatusBit bit)
        {
            // Bits are 1-based, so bit 1 reads the character at index 0. A status that is too
            // short or null makes Substring throw. The exception is logged and "0" is returned, so
            // that item counts as required.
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
