using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

using Ixdalor.Core.Base.Util;
using Ixdalor.Core.SDK;

namespace Ixdalor.Core.Base.Net
{
    /// <summary>
    /// OAuth 1.0 request signing (HMAC-SHA1) with the consumer and token of Session. A request
    /// with a body signs its SHA-1 as oauth_body_hash, so the signature covers the posted text.
    /// </summary>
    public class OAuth
    {
        private const string SIGNATURE_METHOD = "HMAC-SHA1";
        private const string VERSION = "1.0";

        /// <summary>
        /// Returns the value of the Authorization header for the request. A null nonce gets a
        /// fresh one.
        /// </summary>
        public string GetAuthorizationHeader(string method, string url, string nonce, string body)
        {
            Credentials credentials = Session.Instance.Credentials;
            SortedDictionary<string, string> oauthParams = new SortedDictionary<string, string>(StringComparer.Ordinal)
            {
                { "oauth_consumer_key", credentials.ConsumerKey ?? string.Empty },
                { "oauth_nonce", nonce ?? Guid.NewGuid().ToString("N") },
                { "oauth_signature_method", SIGNATURE_METHOD },
                { "oauth_timestamp", DateUtil.GetUnixEpoc().ToString() },
                { "oauth_version", VERSION }
            };
            if (!string.IsNullOrEmpty(credentials.Token))
            {
                oauthParams.Add("oauth_token", credentials.Token);
            }
            if (body != null)
            {
                using (SHA1 sha1 = SHA1.Create())
                {
                    oauthParams.Add("oauth_body_hash", Convert.ToBase64String(sha1.ComputeHash(Encoding.UTF8.GetBytes(body))));
                }
            }

            Uri uri = new Uri(url);
            // The query of the URL is signed along with the oauth parameters.
            List<KeyValuePair<string, string>> signed = new List<KeyValuePair<string, string>>();
            foreach (KeyValuePair<string, string> pair in HttpUtils.ParseQuery(uri.Query))
            {
                signed.Add(new KeyValuePair<string, string>(Encode(pair.Key), Encode(pair.Value)));
            }
            foreach (KeyValuePair<string, string> pair in oauthParams)
            {
                signed.Add(new KeyValuePair<string, string>(Encode(pair.Key), Encode(pair.Value)));
            }
            signed.Sort((a, b) => a.Key != b.Key ? string.CompareOrdinal(a.Key, b.Key) : string.CompareOrdinal(a.Value, b.Value));
            List<string> normalized = signed.ConvertAll(pair => pair.Key + "=" + pair.Value);

            string baseUri = uri.Scheme.ToLowerInvariant() + "://" + uri.Host.ToLowerInvariant() + (uri.IsDefaultPort ? string.Empty : ":" + uri.Port) + uri.AbsolutePath;
            string signatureBase = method.ToUpperInvariant() + "&" + Encode(baseUri) + "&" + Encode(string.Join("&", normalized.ToArray()));
            string key = Encode(credentials.ConsumerSecret ?? string.Empty) + "&" + Encode(credentials.TokenSecret ?? string.Empty);
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(key)))
            {
                oauthParams.Add("oauth_signature", Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(signatureBase))));
            }

            List<string> header = new List<string>();
            foreach (KeyValuePair<string, string> pair in oauthParams)
            {
                header.Add(Encode(pair.Key) + "=\"" + Encode(pair.Value) + "\"");
            }
            return "OAuth " + string.Join(", ", header.ToArray());
        }

        /// <summary>
        /// RFC 3986 percent-encoding, as OAuth asks: only letters, digits and -._~ stay as they are.
        /// </summary>
        private static string Encode(string value)
        {
            return Uri.EscapeDataString(value);
        }
    }
}
