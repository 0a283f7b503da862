// Stands in for Unity (UnityEngine.Networking.UnityWebRequest and its download handlers): the engine
// can't be had here. Sends real HTTP by handing on to System.Net.Http; the body reaches the download
// handler on the frame loop, a piece at a time, as in Unity.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private readonly Dictionary<string, string> mHeaders = new Dictionary<string, string>();
        private readonly ConcurrentQueue<byte[]> mChunks = new ConcurrentQueue<byte[]>();
        private Dictionary<string, string> mResponseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private volatile bool mReceived;
        private volatile int mContentLength = -1;
        private bool mContentLengthSent;
        private string mError;
        private bool mAborted;
        private UnityWebRequestAsyncOperation mOperation;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public int timeout { get; set; }
        public long responseCode { get; private set; }
        public ulong downloadedBytes { get; private set; }
        public bool isDone { get; private set; }

        public bool isError
        {
            get { return mError != null; }
        }

        public string error
        {
            get { return mError; }
        }

        public float downloadProgress
        {
            get
            {
                if (isDone)
                {
                    return 1f;
                }
                return mContentLength > 0 ? Math.Min(1f, (float)downloadedBytes / mContentLength) : 0f;
            }
        }

        public void SetRequestHeader(string name, string value)
        {
            mHeaders[name] = value;
        }

        public UnityWebRequestAsyncOperation Send()
        {
            return SendWebRequest();
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (mOperation != null)
            {
                return mOperation;
            }
            mOperation = new UnityWebRequestAsyncOperation { webRequest = this };
            Task.Run(Fetch);
            FrameLoop.AddPoll(Poll);
            return mOperation;
        }

        private async Task Fetch()
        {
            try
            {
                if (WWW.IsFile(url, out string path))
                {
                    var data = File.ReadAllBytes(path);
                    mContentLength = data.Length;
                    mChunks.Enqueue(data);
                    responseCode = 200;
                    return;
                }
                var request = new HttpRequestMessage(new HttpMethod(method), url);
                foreach (var h in mHeaders)
                {
                    request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using (var cancel = new System.Threading.CancellationTokenSource())
                {
                    if (timeout > 0)
                    {
                        cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
                    }
                    using (var response = await WWW.sHttp.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                    {
                        responseCode = (int)response.StatusCode;
                        var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        foreach (var pair in response.Headers)
                        {
                            headers[pair.Key] = string.Join(", ", pair.Value);
                        }
                        foreach (var pair in response.Content.Headers)
                        {
                            headers[pair.Key] = string.Join(", ", pair.Value);
                        }
                        mResponseHeaders = headers;
                        mContentLength = (int)(response.Content.Headers.ContentLength ?? -1);
                        using (var stream = await response.Content.ReadAsStreamAsync())
                        {
                            var buffer = new byte[64 * 1024];
                            int n;
                            while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0 && !mAborted)
                            {
                                var chunk = new byte[n];
                                Array.Copy(buffer, chunk, n);
                                mChunks.Enqueue(chunk);
                            }
                        }
                        if (responseCode >= 400)
                        {
                            mError = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                mError = mAborted ? "Request aborted" : "Request timeout";
            }
            catch (Exception e)
            {
                mError = e.InnerException?.Message ?? e.Message;
            }
            finally
            {
                mReceived = true;
            }
        }

        // On the frame loop: hands the received pieces to the download handler; true when the request is over.
        private bool Poll()
        {
            bool received = mReceived;
            if (!mContentLengthSent && mContentLength >= 0 && downloadHandler != null)
            {
                mContentLengthSent = true;
                downloadHandler.ReceiveContentLength(mContentLength);
            }
            while (mChunks.TryDequeue(out var chunk))
            {
                if (mAborted)
                {
                    continue;
                }
                downloadedBytes += (ulong)chunk.Length;
                if (downloadHandler != null && !downloadHandler.ReceiveData(chunk, chunk.Length))
                {
                    Abort();
                }
            }
            if (!received)
            {
                return false;
            }
            if (mAborted && mError == null)
            {
                mError = "Request aborted";
            }
            downloadHandler?.Finish();
            isDone = true;
            mOperation.Complete();
            return true;
        }

        public void Abort()
        {
            mAborted = true;
        }

        public void Dispose()
        {
            mAborted = true;
            if (disposeDownloadHandlerOnDispose)
            {
                downloadHandler?.Dispose();
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class DownloadHandler : IDisposable
    {
        internal bool mDone;

        public bool isDone
        {
            get { return mDone; }
        }

        public byte[] data
        {
            get { return GetData(); }
        }

        public string text
        {
            get { return GetText(); }
        }

        protected virtual byte[] GetData()
        {
            return null;
        }

        protected virtual string GetText()
        {
            var d = GetData();
            return d == null ? null : Encoding.UTF8.GetString(d);
        }

        protected virtual float GetProgress()
        {
            return mDone ? 1f : 0f;
        }

        protected internal virtual bool ReceiveData(byte[] data, int dataLength)
        {
            return true;
        }

        protected internal virtual void ReceiveContentLength(int contentLength)
        {
        }

        protected virtual void CompleteContent()
        {
        }

        internal void Finish()
        {
            mDone = true;
            CompleteContent();
        }

        public virtual void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        private readonly MemoryStream mStream = new MemoryStream();

        protected internal override bool ReceiveData(byte[] data, int dataLength)
        {
            mStream.Write(data, 0, dataLength);
            return true;
        }

        protected override byte[] GetData()
        {
            return mStream.ToArray();
        }
    }

    // A handler written as code: it is given each piece of the body as it comes.
    public class DownloadHandlerScript : DownloadHandler
    {
        public DownloadHandlerScript()
        {
        }

        /// <summary>
        /// The preallocated buffer is ignored here: each piece still reaches ReceiveData in a new
        /// array exactly as long as that piece. Unity instead refills the given buffer for every
        /// piece, so there dataLength can be smaller than the array.
        /// </summary>
        public DownloadHandlerScript(byte[] preallocatedBuffer)
        {
        }
    }
}
