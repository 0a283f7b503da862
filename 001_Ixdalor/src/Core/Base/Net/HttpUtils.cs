using System;
using System.Collections.Generic;
using System.Text;

namespace Ixdalor.Core.Base.Net
{
    /// <summary>
    /// URL building and query parsing for the ad pages and the command links they send back.
    /// </summary>
    public class HttpUtils
    {
        /// <summary>
        /// Joins the base URL and the path with one slash and appends the parameters as an
        /// escaped query, in the dictionary's order; a null value is sent empty.
        /// </summary>
        public static string GetUrl(string baseUrl, string path, Dictionary<string, string> param)
        {
            StringBuilder url = new StringBuilder((baseUrl ?? string.Empty).TrimEnd('/'));
            url.Append('/').Append((path ?? string.Empty).TrimStart('/'));
            if (param != null && param.Count > 0)
            {
                string separator = "?";
                foreach (KeyValuePair<string, string> pair in param)
                {
                    url.Append(separator).Append(Uri.EscapeDataString(pair.Key)).Append('=').Append(Uri.EscapeDataString(pair.Value ?? string.Empty));
                    separator = "&";
                }
            }
            return url.ToString();
        }

        /// <summary>
        /// Parses "a=1&amp;b=x%20y" into its unescaped pairs; a later repeat of a key wins.
        /// </summary>
        public static Dictionary<string, string> ParseQuery(string query)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(query))
            {
                return values;
            }
            foreach (string pair in query.TrimStart('?').Split('&'))
            {
                if (pair.Length == 0)
                {
                    continue;
                }
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
                values[Unescape(key)] = Unescape(value);
            }
            return values;
        }

        private static string Unescape(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }
    }
}
