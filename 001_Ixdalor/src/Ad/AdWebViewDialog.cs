/*
 * Abstract web-view ad shown as a dialog. The constructor gives the dialog a backdrop, makes back
 * presses navigate back in the page or dismiss the dialog, and reports dismissal to the observer.
 * It replaces the /dismiss_window command: the handler may open an external URL, then it notifies
 * the observer and hides the view.
 */
using System;
using System.Collections.Generic;
using Ixdalor.Core.Base.Ui;
using Ixdalor.Core.Base.Common;
using Ixdalor.Core.Base.Util;
using Ixdalor.Core.SDK;
using UnityEngine;

namespace Ixdalor.Ad
{
    public abstract class AdWebViewDialog : AdWebView
    {
		protected const string trackingId = "tracking_id";

		/// <summary>
		/// The delegate of the ad dismiss screen.
		/// </summary>
		public DismissScreen OnDismissScreen; // directly set by the observer

        /// <summary>
        /// Initializes a new instance of the <see cref="Ixdalor.Ad.AdWebViewDialog" /> class.
        /// </summary>
        public AdWebViewDialog(FrameId frameID) : base(frameID) {
			// Any getWebView override must return a WebViewDialog, or this cast throws.
			WebViewDialog webDialog = (WebViewDialog)webView;
			webDialog.SetLayoutBackgroundColor("#99000000");
			webDialog.OnBackPressed += delegate(WebViewDialog dialog) {
				if (MLog.isDebugLogEnabled()) {
					MLog.d("AdWebViewDialog onBackPressed");
				}
				if (dialog.CanBack()) {
				dialog.GoBack();
				} else {
					dialog.Dismiss();
				}
			};
			webDialog.OnDismiss += delegate(WebViewDialog sender) {
				if (OnDismissScreen != null)
				{
					OnDismissScreen(this);
				}
			};
			// In the editor or PC player, every finished page load shows a debug alert through
			// ShowDialog.
			if (Runtime.IsUnityEditorOrPCPlayer()) {
				webDialog.OnPageFinished += delegate(WebView view, Uri uri) {
					ShowDialog(GetType().ToString() + " appeared.");
				};
			}
		}

		protected override void addHandleNGCommand(Dictionary<string, Action<Dictionary<string, string>>> handleActions) {
			base.addHandleNGCommand(handleActions);
			// Removing first lets this handler replace a base entry, since Dictionary.Add throws
			// on a duplicate key.
			handleActions.Remove("/dismiss_window");
            handleActions.Add("/dismiss_window", delegate(Dictionary<string, string> param) {
                string url = string.Empty;
                // sdk_out is optional; when present, observers hear of leaving before it opens.
                if (param.TryGetValue("sdk_out", out url))
			{
					if (OnLeaveApplication != null)
					{
						OnLeaveApplication(this);
					}
					Application.OpenURL(url);
				}

				if (OnDismissScreen != null)
				{
					OnDismissScreen(this);
				}
				webView.SetVisible(false);
			});
		}

		protected override WebView getWebView() {
			WebViewDialog webDialog = new WebViewDialog(GetType().Name);
			return webDialog;
		}

		protected void ShowDialog(string message) {
			if (Runtime.IsUnityEditorOrPCPlayer()) {
				AlertDialog.GetInstance()
								.SetMessage(message)
								.SetOkLabel("OK")
								.SetCancelLabel("Cancel")
								.ShowAlert();
			}
		}

		/// <summary>
		/// The delegate of the ad dismiss screen
		/// </summary>
		public delegate void DismissScreen(AdUi ad);
    }
}
