/*
 * MonoBehaviour that hosts a WebViewObject on a child GameObject. Show stores the margins and
 * starts a coroutine. The coroutine tears down any earlier child, waits for the end of the frame,
 * then creates the child, initialises it with the two callbacks, loads the URL, applies the
 * margins and makes it visible. Disabling or destroying the component resets the child and stops
 * its coroutines. JS messages and errors are passed on to the public Action fields when they are
 * set.
 */
using System.Collections;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Views
{
	public class WebViewBehaviour : MonoBehaviour
	{
		public const String WEB_VIEW_NAME = "__WebViewBehaviour_WebView__";
		public Action<String> ErrorCallback;
		public Action<String> FromJSCallback;
		
		protected float mMarginTop;
		protected float mMarginBottom;
		protected GameObject mGoWebView;
		protected WebViewObject mWebView;

		private void OnDisable()
		{
			Reset();
			StopAllCoroutines();
		}
		
		private void OnDestroy()
		{
			Reset();
			StopAllCoroutines();
		}
		
		public void Show(String url, float marginTop, float marginBottom)
		{
			mMarginTop = marginTop;
			// Stored here because the coroutine reads the margins only after its end-of-frame
			// wait.
			mMarginBottom = marginBottom;
			StartCoroutine("ShowWebView", url);
		}
		
		public bool Hidden
		{
			set {
				// Only valid once ShowWebView has passed its wait and created mWebView.
				mWebView.SetVisibility(!value);
			}
		}

		public void EvaluateJS(String funcName)
		{
			mWebView.EvaluateJS(funcName);
		}

		protected void Reset()
		{
			if (mGoWebView != null) {
				Destroy(mGoWebView);
				mGoWebView = null;
				// Unity's Destroy takes effect at the end of the current frame, so the component
				// can still be hidden here.
				mWebView.SetVisibility(false);
				mWebView = null;
			}
		}
		
		protected IEnumerator ShowWebView(String url)
		{
			Reset();
			// mWebView stays null until this wait ends, because Reset has just cleared it.
			yield return new WaitForEndOfFrame();
			mGoWebView = new GameObject(WEB_VIEW_NAME);
			mGoWebView.transform.parent = this.gameObject.transform;
			mGoWebView.transform.localPosition = new Vector3(0, 0, 0);
			// A z scale of 0 flattens the child's transform.
			mGoWebView.transform.localScale = new Vector3(1, 1, 0);
			mWebView = mGoWebView.AddComponent<WebViewObject>();
			mWebView.Init(CallFromJS, ErrorWebView);
			mWebView.LoadURL(url);
			// The margins are truncated to int, so 44.7 becomes 44.
			mWebView.SetMargins(0, (int)mMarginTop, 0, (int)mMarginBottom);
			mWebView.SetVisibility(true);
		}
		
		private void ErrorWebView(String message)
		{
			if (ErrorCallback != null) {
				ErrorCallback(message);
			}
		}
		
		private void CallFromJS(String message)
		{
			// Every message from the page is logged before it is forwarded.
			Debug.Log("WebViewBehaviour.CallFromJS " + message);
			
			if (FromJSCallback != null) {
				FromJSCallback(message);
			}
		}
	}
}
