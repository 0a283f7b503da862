/*
 * Display-object wrapper that owns a GameObject carrying a WebViewBehaviour. Each Show rebuilds
 * that GameObject, builds the request URL from the url, session and hash, and forwards it with the
 * margins. The JS and error callbacks are handed to the behaviour when it is created. Destroy
 * drops the callbacks before destroying the GameObject.
 */
using System;
using BraleZo.ReversiD.Utils;
using UnityEngine;

namespace BraleZo.ReversiD.Views
{
	public class WebView : AppDisplayObjectContainer
	{
		protected Action<string> mFromJSCallback;
		protected Action<string> mErrorCallback;

		protected GameObject mWebView_go;
		protected WebViewBehaviour mWebView;
		protected string mURL;
		protected string mSession;

		public WebView(Action<string> jsCallback, Action<string> errorCallback)
		{
			mFromJSCallback = jsCallback;
			mErrorCallback = errorCallback;
		}

		public bool Hidden
		{
			set {
				// Forwards to the behaviour, so Show must have run first.
				mWebView.Hidden = value;
			}
		}

		public void Show(string url, string hash, float marginTop, float marginBottom, string session = null)
		{
			mURL = url;
			mSession = session;
			
			AddWebView();
			
			var requestURL = UrlUtils.BuildRequestUrl(mURL, mSession, hash);
			mWebView.Show(requestURL, marginTop, marginBottom);
		}

		public void EvaluateJS(string funcName)
		{
			// Ignored before Show and after Destroy, while mWebView is null.
			if (mWebView == null) { return; }
			mWebView.EvaluateJS(funcName);
		}

		public override void Destroy()
		{
			mErrorCallback = null;
			mFromJSCallback = null;

			RemoveWebView();
			base.Destroy();
		}
		
		private void AddWebView()
		{
			// Clearing first means a repeated Show leaves only one web-view GameObject.
			RemoveWebView();
			
			mWebView_go = new GameObject();
			mWebView_go.name = "WEB_VIEW";
			
			mWebView = mWebView_go.AddComponent<WebViewBehaviour>();
			// The callbacks are copied onto the new behaviour, so clearing the fields later in
			// Destroy does not reach a behaviour that already exists.
			mWebView.ErrorCallback = mErrorCallback;
			mWebView.FromJSCallback = mFromJSCallback;
		}
		
		private void RemoveWebView()
		{
			UnityEngine.Object.Destroy(mWebView_go);
			mWebView_go = null;
			mWebView = null;
		}		
	}
}
