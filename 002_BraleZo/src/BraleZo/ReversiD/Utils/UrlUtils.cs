using System;

namespace BraleZo.ReversiD.Utils
{
    /// <summary>
    /// URLs for the web views and links: query parameters added with "?" or "&amp;" as the URL
    /// already has a query (as AbstractBattleDetailViewController adds them), values escaped.
    /// </summary>
    public static class UrlUtils
    {
        /// <summary>
        /// The URL with key=value added to its query, before any "#fragment".
        /// </summary>
        public static string BuildUrl(string url, string key, string value)
        {
            var fragment = string.Empty;
            var hashIndex = url.IndexOf('#');
            if (hashIndex >= 0)
            {
                fragment = url.Substring(hashIndex);
                url = url.Substring(0, hashIndex);
            }
            var delimiter = (url.IndexOf("?") != -1) ? "&" : "?";
            return url + delimiter + key + "=" + Uri.EscapeDataString(value ?? string.Empty) + fragment;
        }

        /// <summary>
        /// The URL with a placeholder (such as "{$session}") replaced by the escaped value.
        /// </summary>
        public static string Replace(string url, string placeholder, string value)
        {
            return url.Replace(placeholder, Uri.EscapeDataString(value ?? string.Empty));
        }

        /// <summary>
        /// The page a web view requests: the session as a query parameter when there is one, and
        /// the hash as the URL's fragment when there is one.
        /// </summary>
        public static string BuildRequestUrl(string url, string session, string hash)
        {
            if (!string.IsNullOrEmpty(session))
            {
                url = BuildUrl(url, "session", session);
            }
            if (!string.IsNullOrEmpty(hash))
            {
                url += "#" + hash.TrimStart('#');
            }
            return url;
        }
    }
}
