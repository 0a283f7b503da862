using System.Collections.Generic;
using Ixdalor.Core.Base.Ui;
using Ixdalor.Core.Base.Util;
using Ixdalor.Core.Base.Common;
using Ixdalor.Core.SDK;
using System.Collections;

namespace Ixdalor.Ad
{
    /// <summary>
    /// Ad text dialog.
    /// </summary>
    public class AdTextDialog : AdUi
    {
        /// <summary>
        /// The delegate of leave application.
        /// </summary>
        public LeaveApplication OnLeaveApplication; // directly set by the observer

        private  AlertDialog textDialog;
		private IDictionary entryData;

        /// <summary>
        /// Occurs when an ad is received.
        /// </summary>
        public event ReceiveAd OnReceiveAd;

        /// <summary>
        /// Occurs when receiving an ad failed.
        /// </summary>
        public event FailedToReceiveAd OnFailedToReceiveAd;

        /// <summary>
        /// Occurs when the ad screen is dismissed.
        /// </summary>
        public event DismissScreen OnDismissScreen;

        /// <summary>
        /// Initializes a new instance of the <see cref="Ixdalor.Ad.AdTextDialog"/> class.
        /// </summary>
        /// <param name="frameID">Frame I.</param>
        public AdTextDialog(FrameId frameID) : base(frameID) {
        }

        /// <summary>
        /// Loads an ad.
        /// </summary>
        public void LoadAd() {
			// Cleared first so that Show reports "could not obtain ad" until this request succeeds
			// with a usable entry.
			entryData = null;
			
			// Sorted so the request parameters always go out in key order, whatever order they are
			// added in.
			SortedDictionary<string, object> param =  new SortedDictionary<string, object>();
			param.Add("appId", Platform.Instance.AppId);
			param.Add("duid", Platform.Instance.DUID);
			param.Add("deviceType", Platform.Instance.DeviceType);
			param.Add("adType", "textDialog");
			param.Add("frameId", ((int)FrameId).ToString());
			param.Add("analytics", AnalyticsEvent.GetDefaultAnalyticsFields());
            // The advertising identifier and bundle version are sent only on iOS builds.
            if (Runtime.IsIOS())
            {
				param.Add("idfa", Platform.Instance.IDFA);
				param.Add("bundleVersion", Platform.Instance.BundleVersion);
			}
			
			IxdalorJsonRpcClient client = new IxdalorJsonRpcClient();
			// success handler on ad API call
			client.OnSuccess += delegate(Dictionary<string, object> response) {
				entryData = GetEntryData(response);
				// A reply with no usable entry counts as NO_FILL; when no failure observer is set,
				// OnReceiveAd fires instead, even though Show will then find no entry.
				if (entryData == null && OnFailedToReceiveAd != null)
				{
					// observer provides FailedToReceiveAd delegate, call it
					AdError error = new AdError();
					error.ErrorType = ErrorType.NO_FILL;
					OnFailedToReceiveAd(this, error);
				}
				else if (OnReceiveAd != null)
				{
					// observer provides ReceiveAd delegate, call it
					OnReceiveAd(this);
				}
			};
			// error handler on ad API call
			client.OnError += delegate(Ixdalor.Core.Base.Net.HttpError error) {
				if (OnFailedToReceiveAd != null)
					{
						// observer provides FailedToReceiveAd delegate, call it
						OnFailedToReceiveAd(this, AdError.CreateAdError(error));
					}
			};
			client.CallMethod(URLConfig.PF_API_DOMAIN_SSL_URL_v203, "promotion.get", param);
		}

		public void Show()
		{
			// With no entry loaded, the dismiss callback runs at once, before the "could not
			// obtain ad" message is even shown.
			if (entryData == null) {
				ShowCouldNotObtainAdDialog(delegate() {
					if (OnDismissScreen != null)
						{
							OnDismissScreen(this);
						}
				});
				return;
			}
			textDialog = AlertDialog.GetInstance();
			textDialog.SetTitle(DicUtil.GetStr(entryData, "title", string.Empty)); 
			textDialog.SetMessage(DicUtil.GetStr(entryData, "description", string.Empty));
			// The OK label is kept in a local because the dismiss handler tells a proceed tap from
			// a cancel tap by comparing the returned label with it.
			string ok = DicUtil.GetStr(entryData, "proceedButtonLabel", "OK"); 
			textDialog.SetOkLabel(ok); 
			textDialog.SetCancelLabel(DicUtil.GetStr(entryData, "cancelButtonLabel", "Cancel"));
			textDialog.SetOnDismiss(delegate(AlertDialog dialog, string aMessage) {
				// Dismiss is reported on every close, on either button, before any click handling
				// starts.
				if (OnDismissScreen != null)
				{
					OnDismissScreen(this);
				}
				if (string.Equals(aMessage, ok)) {
					ClickEvent clickEvent = new ClickEvent(new AdData(entryData));
					AdEventReporter reporter = new AdEventReporter();
					reporter.SendClickEvent(clickEvent,
											delegate(string url) {
												// The observer hears about leaving the app before
												// the external browser opens.
												if (OnLeaveApplication != null) {
													OnLeaveApplication(this);
												}
												reporter.LaunchExternalBrowser(url);
											},
											delegate(AdError error) {
												MLog.e(error.ToString());
												ShowNetworkErrorDialog();
											});
				}
			});
            textDialog.ShowAlert();
		}

		/// <summary>
		/// Determines whether this instance is showing.
		/// </summary>
		/// <returns><c>true</c> if this instance is showing; otherwise, <c>false</c>.</returns>
		public bool IsShowing() {
			if (textDialog != null && textDialog.dialogObj.Visible) {
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Returns only the first entry, and only when it is a dictionary with a non-empty "id";
		/// null otherwise, including when "result" or "entry" is missing.
		/// </summary>
		private IDictionary GetEntryData(Dictionary<string, object> response) {
			IDictionary result = DicUtil.GetDic(response, "result");
			IList list = DicUtil.GetList(result, "entry");
			if (list != null && list.Count > 0 && list[0] is IDictionary) {
				IDictionary dic = list[0] as IDictionary;
				if (!string.IsNullOrEmpty(DicUtil.GetStr(dic, "id", string.Empty))) {
					return dic;
				}
			}
			return null;
		}

		/// <summary>
		/// The delegate of the ad dismiss screen
		/// </summary>
		public delegate void DismissScreen(AdUi adui);
		
		/// <summary>
		/// The delegate of the ad receive.
		/// </summary>
		public delegate void ReceiveAd(AdUi ad);
		
		/// <summary>
		/// The delegate of the ad fail receive.
		/// </summary>
		public delegate void FailedToReceiveAd(AdUi ad, AdError error);
		
		/// <summary>
		/// The delegate of the ad leave application.
		/// </summary>
		public delegate void LeaveApplication(AdUi adui);
    }
}
