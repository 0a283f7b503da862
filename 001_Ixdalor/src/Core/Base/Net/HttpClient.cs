using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using Ixdalor.Core.Base.Common;
using Ixdalor.Core.Base.Util;
using UnityEngine;

namespace Ixdalor.Core.Base.Net
{
    /// <summary>
    /// One HTTP request a client, sent with System.Net.Http. The reply comes back on Unity's main
    /// thread: OnSuccess for a 2xx status, OnError for any other status, or for NETWORK_ERROR_CODE
    /// with the reason when no reply came.
    /// </summary>
    public class HttpClient
    {
        public delegate void ResponseOnSuccessDelegate(int status, string content);
        public event ResponseOnSuccessDelegate OnSuccess;

        public delegate void ResponseOnErrorDelegate(int status, string content);
        public event ResponseOnErrorDelegate OnError;

        /// <summary>
        /// Status given to OnError when no reply came (no connection, timeout).
        /// </summary>
        private const int NETWORK_ERROR_CODE = -9000;

        private static readonly System.Net.Http.HttpClient transport = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// Sent as User-Agent with every request once set.
        /// </summary>
        public static string DefaultUserAgent { get; set; }

        /// <summary>
        /// Request headers, sent as they are.
        /// </summary>
        public Dictionary<string, string> Headers { get; private set; }

        private HttpClient()
        {
            this.Headers = new Dictionary<string, string>();
        }

        public static HttpClient Create()
        {
            return new HttpClient();
        }

        /// <summary>
        /// Posts the object as JSON.
        /// </summary>
        public void PostJSON(string url, object json)
        {
            string body = JSONUtil.Serialize(json);
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
            request.Content = new StringContent(body, Encoding.UTF8, "application/json");
            foreach (KeyValuePair<string, string> header in this.Headers)
            {
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            if (!string.IsNullOrEmpty(DefaultUserAgent))
            {
                request.Headers.TryAddWithoutValidation("User-Agent", DefaultUserAgent);
            }
            MLog.df("HttpClient POST {0} {1}", url, body);
            HttpClientObj.Deliver(Send(request), this);
        }

        private static async Task<KeyValuePair<int, string>> Send(HttpRequestMessage request)
        {
            try
            {
                using (request)
                using (HttpResponseMessage response = await transport.SendAsync(request).ConfigureAwait(false))
                {
                    string content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return new KeyValuePair<int, string>((int)response.StatusCode, content);
                }
            }
            catch (Exception e)
            {
                return new KeyValuePair<int, string>(NETWORK_ERROR_CODE, e.Message);
            }
        }

        private void Complete(int status, string content)
        {
            MLog.df("HttpClient status:{0} content:{1}", status, content);
            if (status >= 200 && status < 300)
            {
                if (this.OnSuccess != null)
                {
                    this.OnSuccess(status, content);
                }
            }
            else if (this.OnError != null)
            {
                this.OnError(status, content);
            }
        }

        /// <summary>
        /// Waits for a reply in a coroutine, so the listeners run on the main thread.
        /// </summary>
        private class HttpClientObj : MonoBehaviour
        {
            internal static void Deliver(Task<KeyValuePair<int, string>> reply, HttpClient client)
            {
                HttpClientObj obj = new GameObject("HttpClient").AddComponent<HttpClientObj>();
                DontDestroyOnLoad(obj.gameObject);
                obj.StartCoroutine(obj.Wait(reply, client));
            }

            private IEnumerator Wait(Task<KeyValuePair<int, string>> reply, HttpClient client)
            {
                while (!reply.IsCompleted)
                {
                    yield return null;
                }
                Destroy(this.gameObject);
                client.Complete(reply.Result.Key, reply.Result.Value);
            }
        }
    }
}
