/*
 * Abstract base for ads shown in a web view, tied to a timeout timer that waits for NG commands.
 * Finished non-command pages and load errors restart the timer. An intercepted NG core command URL
 * stops the timer and is dispatched through a path-keyed handler table that subclasses extend via
 * addHandleNGCommand. If the timer fires after an error hid the visible view, a network error
 * alert appears once.
 */
using System;
using System.Collections.Generic;
using Ixdalor.Core.Base.Ui;

using Ixdalor.Core.Base.Util;
using Ixdalor.Core.Base.Common;
using Ixdalor.Core.SDK;
using Ixdalor.Core.Base.Net;
using UnityEngine;

namespace Ixdalor.Ad
{
    public abstract class AdWebView : AdUi
    {
        /// <summary>
        /// The delegate of leave application.
        /// </summary>
        public LeaveApplication OnLeaveApplication; // directly set by the observer
        protected WebView webView;
        protected UnityTimer mNGTimer;
        protected float TimeOutInterval { get; set; }
        protected bool ShouldWaitForNGCommand { get; set; }
        protected bool needToShowAlert = false;

        public AdWebView(FrameId frameID) : base(frameID) {
			// getWebView is virtual and runs inside the base constructor, so overrides run before
			// any subclass constructor body.
			webView = getWebView();

			webView.OnPageFinished 	+= delegate(WebView aWebView, Uri uri){
				// NG command pages leave the timer alone; only regular page loads restart it.
				if (NgCommand.isNgCoreCmd(uri))
				{
					return;
				}
				RestartNGTimer();
			};

			webView.OnReceivedError += delegate(WebView aWebView, int errorCode, string description, Uri failingUrl) {
				// The view is hidden and the alert deferred to the timeout only while waiting for
				// commands.
				if (ShouldWaitForNGCommand && webView.IsVisible()) {
					webView.SetVisible(false);
					needToShowAlert = true;
				}
				RestartNGTimer();
			};

			webView.OnShouldOverrideUrl += delegate(WebView view, Uri uri) {
				if (!NgCommand.isNgCoreCmd(uri))
				{
					return;
				}
				StopNGTimer();

				// A fresh handler table is built for every intercepted command URL.
				Dictionary<string, Action<Dictionary<string, string>>> handleActions = new Dictionary<string, Action<Dictionary<string, string>>>();
				addHandleNGCommand(handleActions);
				NgCommand.Dispose(uri, handleActions);
			};
		}

		protected UnityTimer GetNGTimer() {
			if (mNGTimer == null) {
				// The timer is created lazily, and TimeOutInterval is passed only at that first
				// creation.
				mNGTimer = UnityTimer.GetInstance(webView.viewObj.gameObject, delegate() {
					HandleNGCommandTimeOut();
				}, TimeOutInterval);
			}
			return mNGTimer;
		}

		protected void RestartNGTimer() {
			// In the editor or PC player the timer is never restarted.
			if (Runtime.IsUnityEditorOrPCPlayer()) {
				return;
			}
			if (ShouldWaitForNGCommand) {
				MLog.d("Restart NGCommand Timer");
				GetNGTimer().ResetTimer();
			}
		}

		protected void StopNGTimer() {
			if (ShouldWaitForNGCommand) {
				MLog.d("Stop NGCommand Timer");
				GetNGTimer().StopTimer();
			}
		}

		protected virtual void HandleNGCommandTimeOut() {
			if (needToShowAlert) {
					ShowNetworkErrorDialog();
					// Clearing the flag stops later timeouts from repeating the alert until
					// another error sets it again.
					needToShowAlert = false;
			}
		}

		public bool IsShowing() {
			return webView.IsVisible();
		}

		public void RefreshAd() {
			webView.Reload();
		}

		public void OnPause() {
			webView.OnPause();
			// OnResume does not restart the timer; the next page load or error does.
			StopNGTimer();
		}

		public void OnResume() {
			webView.OnResume();
		}

		protected virtual void addHandleNGCommand(Dictionary<string, Action<Dictionary<string, string>>> handleActions) {
			handleActions.Add("/out", delegate(Dictionary<string, string> param) {
                string url = DicUtil.GetStr(param, "url", string.Empty);
				// A missing or empty url makes the command do nothing; otherwise observers are
				// told before the URL is opened by the system.
				if (!string.IsNullOrEmpty(url)) {
					if (OnLeaveApplication != null)
					{
						OnLeaveApplication(this);
					}
					Application.OpenURL(url);
				}
			});
			handleActions.Add("/open_dashboard", delegate(Dictionary<string, string> param) {
				string url = DicUtil.GetStr(param, "url", string.Empty);
				if (!string.IsNullOrEmpty(url)) {
					DashboardDialog dialog = new DashboardDialog("__DashboardDialog__");
					dialog.SetDefaultEventHandler();
					dialog.OnLeaveApplication += delegate(DashboardDialog aDialog) {
						if (OnLeaveApplication != null)
						{
							OnLeaveApplication(this);
						}
					};
					dialog.LoadUrl(url);
				}
			});
		}

		protected virtual WebView getWebView() {
			return new WebView(GetType().Name);
		}

		protected string getAdUrl(string endpointPath, Dictionary<string, string> param) {
			return HttpUtils.GetUrl(URLConfig.SP_WEB_BASE_URL, endpointPath, param);
		}

		/// <summary>
		/// The delegate of leave application.
		/// </summary>
		public delegate void LeaveApplication(AdUi ad);
    }
}
