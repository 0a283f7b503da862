using System;

namespace BraleZo.ReversiD.Utils
{
    /// <summary>
    /// URLs for the web views and links: query parameters added and placeholders filled with
    /// escaped values.
    /// </summary>
    public static class UrlUtils
    {
        /// <summary>
        /// The URL with the query parameter name=value added (value escaped).
        /// </summary>
        public static string BuildUrl(string url, string name, string value)
        {
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }
            string separator = url.Contains("?") ? "&" : "?";
            return url + separator + name + "=" + Uri.EscapeDataString(value ?? string.Empty);
        }

        /// <summary>
        /// The URL a web view requests: the session as a query parameter when there is one, then
        /// the hash (e.g. "#daily").
        /// </summary>
        public static string BuildRequestUrl(string url, string session, string hash)
        {
            string requestUrl = session == null ? url : BuildUrl(url, "session", session);
            return string.IsNullOrEmpty(hash) ? requestUrl : requestUrl + hash;
        }

        /// <summary>
        /// The URL with each placeholder key (e.g. "{$session}") replaced by the escaped value.
        /// </summary>
        public static string Replace(string url, string key, string value)
        {
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }
            return url.Replace(key, Uri.EscapeDataString(value ?? string.Empty));
        }
    }
}
