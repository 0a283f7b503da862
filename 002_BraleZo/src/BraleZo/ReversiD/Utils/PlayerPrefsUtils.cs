/*
 * Stores doubles in PlayerPrefs as strings, using the round-trip "R" format so the read-back value
 * matches. A missing, empty or unparsable entry reads as 0. Each write calls Save, and any
 * exception from it is logged instead of thrown.
 */
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Utils
{
    public class PlayerPrefsUtils
    {
        public static double GetDouble(string key)
        {
            string value = PlayerPrefs.GetString(key);
            if (string.IsNullOrEmpty(value))
            {
                return 0;
            }

            double result = 0;
            double.TryParse(value, out result);

            return result;
        }

        public static void SetDouble(string key, double val)
        {
            try
            {
                PlayerPrefs.SetString(key, val.ToString("R"));
                PlayerPrefs.Save();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }
}
