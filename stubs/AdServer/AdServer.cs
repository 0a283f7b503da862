// Stand-in for the Ixdalor ad service, which can't be had here (it is not rebuilt). A plain HTTP
// server on 127.0.0.1 that answers the ad SDK (001_Ixdalor) from data files made for the run and
// records every request it received. The SDK reaches it through the IXDALOR_AD_SERVER setting
// (Ixdalor.Core.SDK.URLConfig).
//
//   POST /social/api/jsonrpc/v2.03  JSON-RPC 2.0: answered from <data>/<method>.json
//   POST /                          analytics events: answered from <data>/analytics.json
//
// A data file is a JSON object: "status" (the HTTP status, 200 when left out) and "result" or
// "error" (for analytics, "body"). A promotion.get result's "entry" list is cut to the entries
// whose frameId is one the request asked for. Data files are read at each request, so a run may
// change them between requests. What was received goes to Received and, one JSON line a request,
// to <data>/received.jsonl.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace Stubs.AdServer
{
    public class AdServer : IDisposable
    {
        public const string JsonRpcPath = "/social/api/jsonrpc/v2.03";

        public class Request
        {
            public string Method;
            public string Path;
            public Dictionary<string, string> Headers;
            public string Body;

            /// <summary>The body parsed as JSON, or null when it is not JSON.</summary>
            public JsonNode Json
            {
                get
                {
                    try { return JsonNode.Parse(Body); } catch (JsonException) { return null; }
                }
            }
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly List<Request> received = new List<Request>();
        private Task loop;

        public string DataDir { get; private set; }
        public int Port { get; private set; }

        /// <summary>Base URL to give the SDK, e.g. http://127.0.0.1:8780/</summary>
        public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

        public AdServer(string dataDir, int port)
        {
            DataDir = dataDir;
            Port = port;
            listener.Prefixes.Add(BaseUrl);
        }

        /// <summary>The requests received so far, oldest first.</summary>
        public List<Request> Received
        {
            get { lock (received) { return new List<Request>(received); } }
        }

        public void Start()
        {
            listener.Start();
            loop = Task.Run(Serve);
        }

        public void Stop()
        {
            if (listener.IsListening)
            {
                listener.Stop();
            }
        }

        public void Dispose()
        {
            Stop();
            listener.Close();
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("AdServer: " + e);
                    Reply(context.Response, 500, "text/plain", e.Message);
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest http = context.Request;
            Request request = new Request
            {
                Method = http.HttpMethod,
                Path = http.Url.PathAndQuery,
                Headers = http.Headers.AllKeys.ToDictionary(key => key, key => http.Headers[key]),
                Body = new StreamReader(http.InputStream, Encoding.UTF8).ReadToEnd()
            };
            Record(request);

            string path = http.Url.AbsolutePath;
            if (http.HttpMethod == "POST" && path == JsonRpcPath)
            {
                AnswerJsonRpc(request, context.Response);
            }
            else if (http.HttpMethod == "POST" && path == "/")
            {
                JsonObject data = ReadData("analytics.json") ?? new JsonObject();
                Reply(context.Response, Status(data), "application/json", data["body"] == null ? "{}" : data["body"].ToJsonString());
            }
            else
            {
                Reply(context.Response, 404, "text/plain", "Not Found");
            }
        }

        private void AnswerJsonRpc(Request request, HttpListenerResponse response)
        {
            JsonObject call = request.Json as JsonObject;
            string method = call == null ? null : (string)call["method"];
            JsonObject reply = new JsonObject { ["jsonrpc"] = "2.0", ["id"] = call == null || call["id"] == null ? null : call["id"].DeepClone() };
            JsonObject data = method == null ? null : ReadData(method + ".json");
            if (data == null)
            {
                reply["error"] = new JsonObject { ["code"] = -32601, ["message"] = "Method not found: " + method };
                Reply(response, 200, "application/json", reply.ToJsonString());
                return;
            }
            if (data["error"] != null)
            {
                reply["error"] = data["error"].DeepClone();
            }
            else
            {
                JsonNode result = data["result"] == null ? null : data["result"].DeepClone();
                if (method == "promotion.get")
                {
                    KeepAskedFrames(result as JsonObject, call["params"] == null ? null : call["params"]["frameId"]);
                }
                reply["result"] = result;
            }
            Reply(response, Status(data), "application/json", reply.ToJsonString());
        }

        /// <summary>
        /// Leaves in "entry" only the ads of the frames asked for: frameId is one id, or a list.
        /// </summary>
        private static void KeepAskedFrames(JsonObject result, JsonNode asked)
        {
            JsonArray entries = result == null ? null : result["entry"] as JsonArray;
            if (entries == null || asked == null)
            {
                return;
            }
            HashSet<string> frames = new HashSet<string>();
            if (asked is JsonArray)
            {
                foreach (JsonNode frame in (JsonArray)asked)
                {
                    frames.Add(frame.ToString());
                }
            }
            else
            {
                frames.Add(asked.ToString());
            }
            foreach (JsonNode entry in entries.ToList())
            {
                if (entry["frameId"] == null || !frames.Contains(entry["frameId"].ToString()))
                {
                    entries.Remove(entry);
                }
            }
        }

        private JsonObject ReadData(string name)
        {
            string file = Path.Combine(DataDir, name);
            return File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)) as JsonObject : null;
        }

        private static int Status(JsonObject data)
        {
            return data["status"] == null ? 200 : (int)data["status"];
        }

        private void Record(Request request)
        {
            lock (received)
            {
                received.Add(request);
                JsonObject line = new JsonObject
                {
                    ["method"] = request.Method,
                    ["path"] = request.Path,
                    ["headers"] = new JsonObject(request.Headers.Select(pair => new KeyValuePair<string, JsonNode>(pair.Key, pair.Value))),
                    ["body"] = request.Body
                };
                File.AppendAllText(Path.Combine(DataDir, "received.jsonl"), line.ToJsonString() + "\n");
            }
            Console.WriteLine(request.Method + " " + request.Path + " " + request.Body);
        }

        private static void Reply(HttpListenerResponse response, int status, string contentType, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentType = contentType + "; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
