/*
 * Base class for SimpleJSON-backed models, with static helpers that read one key and fall back to
 * a caller-supplied default. The fallback is used when the node or key is null or the entry is
 * absent. Enum values are parsed by name and fall back to the default on any parse error.
 */
using System;
using SimpleJSON;

namespace BraleZo.ReversiD.Models
{
	public class AppModel
	{
		public AppModel()
		{
		}

        public static bool ValidateJSONValue(JSONNode node, string key)
        {
            if (key == null || node == null || node[key] == null)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Converts the node's string Value with Convert.ChangeType. A key that is present but
        /// holds text that cannot be converted to T throws rather than returning the default.
        /// </summary>
        public static T ParseJSONValue<T>(JSONNode node, string key, T defaultValue = default(T))
        {
            if (ValidateJSONValue(node, key) == false)
            {
                return defaultValue;
            }

            return (T)Convert.ChangeType(node[key].Value, typeof(T));
        }

        public static T ParseEnum<T>(JSONNode node, string key, T defaultValue = default(T))
        {
            // A missing key yields defaultValue.ToString(), which is then parsed by the string
            // overload like any other value.
            var value = ParseJSONValue<string>(node, key, defaultValue.ToString());

            return ParseEnum<T>(value, defaultValue);
        }

        public static T ParseEnum<T>(string value, T defaultValue)
        {
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }

            try
            {
                // Upper-cases the input before the case-sensitive Enum.Parse, so only upper-case
                // member names can match. Any failure is logged as a warning and the default is
                // returned.
                T returnValue = (T)Enum.Parse(typeof(T), value.ToUpper());

                return returnValue;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning(e);
            }

            return defaultValue;
        }
	}
}
