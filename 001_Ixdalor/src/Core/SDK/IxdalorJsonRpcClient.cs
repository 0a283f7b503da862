/*
 * Sends one JSON-RPC 2.0 call as an OAuth-signed POST and reports the outcome through its own
 * OnSuccess and OnError events. CallMethod refuses to run before Platform has initialized and
 * turns any thrown exception into OnError with status 0. _CallMethod builds the envelope, signs
 * its serialized body and creates a fresh HttpClient carrying the Authorization header. It then
 * subscribes to that client's events before posting. A transport success can still end in OnError
 * when the body is not JSON, carries an "error" object or has success set to "false".
 */
using System;
using System.Security.Cryptography;
using System.Web;
using System.Collections;
using System.Collections.Generic;

using Ixdalor.Core.Base.Common;
using Ixdalor.Core.Base.Util;
using Ixdalor.Core.Base.Net;
using Ixdalor.Core.Base.Ui;
using Ixdalor.Core.SDK;

namespace Ixdalor.Core.SDK
{
    class IxdalorJsonRpcClient
    {
        // on success response event.
        public delegate void ResponseOnSuccessDelegate(Dictionary<string,object> response);
        public event ResponseOnSuccessDelegate OnSuccess;
        // on error response event.
        public delegate void ResponseOnErrorDelegate(HttpError error);
        public event ResponseOnErrorDelegate OnError;

        /// <summary>
        /// Constructing a client is what first triggers Platform initialization. If that fails, the
        /// initialized flag stays false and CallMethod reports the error on every call.
        /// </summary>
        public IxdalorJsonRpcClient()
        {
            Platform.Initialize();
        }

        public void CallMethod(string url, string method, IDictionary<string, object> parameters)
        {
            try
            {
                if (!Platform.initialized)
                {
                    throw new Exception("SDK is not initialized.");
                }

                _CallMethod(url, method, parameters);
            }
            catch (Exception error)
            {
                MLog.ex(error);
                if (this.OnError != null)
                {
                    this.OnError(new HttpError(0, error.Message));
                }
                return;
            }
        }

        private void _CallMethod(string url,string method, IDictionary<string, object> parameters)
        {
            MLog.df("CallMethod url:{0}, method:{1}", url, method);
            
            // Json Myrialize.
          SortedDictionary<string, object> Json = new SortedDictionary<string,object>()
            { 
                { "jsonrpc", "2.0"},
                {"method",method },
                {"id",DateUtil.GetUnixEpoc()},
                {"params",parameters}
            };
          

            // OAuthのヘッダ作成.
            String strBody = JSONUtil.Serialize(Json);
            // The signature covers this exact serialized body, while PostJSON below receives the
            // dictionary rather than this string.
            string oAuthHeader = this.getOAuthHeader(strBody, url);

            // httpClient.
            HttpClient httpClient = this.getHTTPClient(oAuthHeader);

            // 結果リスナーを登録.
            httpClient.OnSuccess += new HttpClient.ResponseOnSuccessDelegate((status, content) => {
                MLog.d("IxdalorJsonRPC OnSuccess");

                // With no OnSuccess subscriber the response is neither parsed nor checked, so an
                // error body arriving on a transport success goes unreported.
                if (this.OnSuccess != null)
                {
                    bool malformed;
                    Dictionary<string, object> result = this.covertDic(content, out malformed);
                    // Malformed JSON has already been reported through OnError.
                    if (malformed) return;

                    // エラーレスポンスの確認.
                    IDictionary errDic = DicUtil.GetDic(result, "error");
                    if (errDic != null)
                    {
                        MLog.d("IxdalorJsonRPC HasError.");
                        // A JSON-RPC error object is mapped to status 400 with that object's
                        // message, or an empty message when it has none.
                        if (this.OnError != null) this.OnError(new HttpError(400, DicUtil.GetStr(errDic, "message", string.Empty)));
                        return;
                    }

                    // failedレスポンスの確認.
                    string isSuccess = DicUtil.GetStr(result, "success", String.Empty);
                    if (isSuccess == "false")
                    {
                        MLog.d("IxdalorJsonRPC HasError.");
                        // Here the whole raw body, not a message field, becomes the error text.
                        if (this.OnError != null) this.OnError(new HttpError(400, content));
                        return;
                    }

                    // 結果を渡して、リスナーを呼び出す.
                    OnSuccess(result);
                }


            });
            // nullの場合も登録.
            httpClient.OnError += new HttpClient.ResponseOnErrorDelegate((status,content) => {
                MLog.d("IxdalorJsonRPC OnError");

                if (this.OnError != null)
                {
                    OnError(new HttpError(status,content));
                }
                return;
            });

            // httpClient 発行.
            httpClient.PostJSON(url, Json);
        }

        /// <summary>
        /// Returns null with malformed set only when deserialization throws. In that case it has
        /// already raised OnError with a null HttpError, so OnError subscribers must accept null.
        /// </summary>
        private Dictionary<string,object> covertDic(string content, out bool malformed)
        {
            malformed = false;
            // JSONを変換する.
            Dictionary<string, object> dic;
            try
            {
                dic = JSONUtil.Deserialize(content);
            }
            catch (Exception deserializeException)
            {
                MLog.ex(deserializeException);
                malformed = true;
                if (this.OnError != null)
                {
                    this.OnError(null);
                }
                return null;
            }

            return dic;
        }

        private string getOAuthHeader(string strBody,string url)
        {
            OAuth oAuth = new OAuth();

            //  nounceは使われていないので、ヘッダの作成のみ.
            string oAuthHeader = oAuth.GetAuthorizationHeader("POST", url, null, strBody);

            return oAuthHeader;
        }

        private HttpClient getHTTPClient(string header)
        {
            // A new client is made for each call, so the success and error handlers subscribed in
            // _CallMethod never pile up across calls.
            HttpClient httpClient = HttpClient.Create();
            httpClient.Headers.Add("Authorization", header);
            return httpClient;
        }
    }
}
