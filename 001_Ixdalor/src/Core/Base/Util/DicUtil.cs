using System;
using System.Collections;
using System.Text;

using Ixdalor.Core.Base.Common;

namespace Ixdalor.Core.Base.Util
{
    /// <summary>
    /// Typed reads and writes on the dictionaries that parsed JSON, preferences and parameters
    /// come in. A null dictionary, a missing key or a value of another type reads as the default.
    /// </summary>
    public class DicUtil
    {
        public static string GetStr(IDictionary dic, object key)
        {
            return GetStr(dic, key, string.Empty);
        }

        /// <summary>
        /// A bool reads as its JSON text, "true" or "false".
        /// </summary>
        public static string GetStr(IDictionary dic, object key, string defaultValue)
        {
            object value = Get(dic, key);
            if (value is bool)
            {
                return (bool)value ? "true" : "false";
            }
            return value == null ? defaultValue : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads numbers of any type and numeric text.
        /// </summary>
        public static int GetInt(IDictionary dic, object key, int defaultValue)
        {
            object value = Get(dic, key);
            if (value == null)
            {
                return defaultValue;
            }
            try
            {
                return Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Reads a bool, or text that StringUtil.True takes for true ("1", "true").
        /// </summary>
        public static bool GetBool(IDictionary dic, object key, bool defaultValue)
        {
            object value = Get(dic, key);
            if (value is bool)
            {
                return (bool)value;
            }
            return value == null ? defaultValue : StringUtil.True(value.ToString());
        }

        public static IDictionary GetDic(IDictionary dic, object key)
        {
            return Get(dic, key) as IDictionary;
        }

        public static IList GetList(IDictionary dic, object key)
        {
            return Get(dic, key) as IList;
        }

        /// <summary>
        /// Sets the value, replacing one already there.
        /// </summary>
        public static void AddObj(IDictionary dic, object key, object value)
        {
            if (dic != null)
            {
                dic[key] = value;
            }
        }

        public static void AddStr(IDictionary dic, object key, string value)
        {
            AddObj(dic, key, value);
        }

        public static void AddInt(IDictionary dic, object key, int value)
        {
            AddObj(dic, key, value);
        }

        /// <summary>
        /// True for a dictionary that holds at least one entry.
        /// </summary>
        public static bool Exist(IDictionary dic)
        {
            return dic != null && dic.Count > 0;
        }

        public static string ToString(IDictionary dic)
        {
            if (dic == null)
            {
                return "null";
            }
            StringBuilder text = new StringBuilder("{");
            foreach (DictionaryEntry entry in dic)
            {
                if (text.Length > 1)
                {
                    text.Append(", ");
                }
                text.Append(entry.Key).Append('=').Append(entry.Value is IDictionary ? ToString((IDictionary)entry.Value) : entry.Value);
            }
            return text.Append('}').ToString();
        }

        /// <summary>
        /// Writes every entry to the debug log.
        /// </summary>
        public static void Dump(IDictionary dic)
        {
            if (MLog.isDebugLogEnabled())
            {
                MLog.d("Dump " + ToString(dic));
            }
        }

        private static object Get(IDictionary dic, object key)
        {
            if (dic == null || key == null || !dic.Contains(key))
            {
                return null;
            }
            return dic[key];
        }
    }
}
