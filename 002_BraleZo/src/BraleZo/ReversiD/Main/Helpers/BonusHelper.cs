/*
 * Gives the stamina cost, halving it when the bonus list reports a half-stamina bonus active now;
 * a null list keeps the default.
 */
using BraleZo.ReversiD.Models;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Helpers
{
    public static class BonusHelper
    {
        public static int GetRequiredStamina(int defaultStamina, ImmutableBonusListModel list)
        {
            if (list == null)
            {
                return defaultStamina;
            }

            return !list.ExistHalfStaminaBonusNow() ? defaultStamina : ConvertHalfStamina(defaultStamina);
        }

        public static int ConvertHalfStamina(int stamina)
        {
            // Rounds down, so 5 becomes 2.
            return Mathf.FloorToInt(stamina * 0.5f);
        }
    }
}
