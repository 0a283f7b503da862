using Ixdalor.Core.Base.Net;
using Ixdalor.Core.Base.Ui;
using Ixdalor.Core.Base.Util;
using System;
using Ixdalor.Core.SDK;
using System.Collections;
using System.Collections.Generic;

namespace Ixdalor.Ad
{
	/// <summary>
	/// The class that represents the offerwall ad.
	/// </summary>
	/// <remarks>
	/// <para>The offerwall ad will be the dialog form, is displayed over the current screen. This is contained WebView object that handles the display of ad.</para>
	/// <para>You can set frameId and trackingId in this class.</para>
	/// </remarks>
	public class AdOfferwall : AdWebViewDialog
	{

		private const string ENDPOINT_PATH = "_xpromo_show_offerwall";

		/// <summary>
		/// Prepare a new instance of the AdOfferwall class.
		/// </summary>
		/// <remarks>
		/// <para>This method prepares the new object to display the ad on the frame specified by the argument. </para>
		/// </remarks>
		/// <param name="frameID">Frame ideframe to be displayed.</param>
		public AdOfferwall (FrameId frameID) : base(frameID)
		{
		}

		/// <summary>
		/// Gets or sets the trackingId.
		/// </summary>
		public string TrackingId {
			get;
			set;
		}

		/// <summary>
		/// Display the ad. This method returns nothing.
		/// </summary>
		public void Show ()
		{
			// Show loads and displays in one step; this class has no separate LoadAd and raises no
			// load events. A null TrackingId goes into the map as it is.
			Dictionary<string, string> paramDict = new Dictionary<string, string> {
				{ frameId, ((int)base.FrameId).ToString () },
				{ trackingId, TrackingId }
			};
			string urlStr = getAdUrl (ENDPOINT_PATH, paramDict);
			this.webView.LoadUrl (urlStr, true, true);
		}

		/// <summary>
		/// Please use this method if you want to check the number of ad that you set frame id.
		/// This method returns nothing.
		/// </summary>
		/// <remarks>
		/// <para>The number of ad can be acquired on success callback.</para>
		/// </remarks>
		/// <param name="onSuccess">Callback on success.</param>
		/// <param name="onError">Callback on failure.</param>
		public void GetNumberOfAds (Action<int> onSuccess, Action<AdError> onError)
		{
			// Unlike AdDataLoader, frameId is sent as a single string, and no startIndex or count
			// is sent.
			SortedDictionary<string, object> epParam = new SortedDictionary<string, object>{
				{ AdStrConst.appId, Platform.Instance.AppId },
				{ AdStrConst.duid, Platform.Instance.DUID },
				{ AdStrConst.deviceType, Platform.Instance.DeviceType },
				{ AdStrConst.frameId, ((int)base.FrameId).ToString() },
				{ AdStrConst.adType, AdStrConst.offerWall},
				{ AdStrConst.analytics, AnalyticsEvent.GetDefaultAnalyticsFields() }
			};
            // idfa and bundleVersion are added only on iOS.
            if (Runtime.IsIOS ())
            {
                epParam.Add (AdStrConst.idfa, Platform.Instance.IDFA);
                epParam.Add (AdStrConst.bundleVersion, Platform.Instance.BundleVersion);
            }
			IxdalorJsonRpcClient client = new IxdalorJsonRpcClient();
			client.OnSuccess += delegate(Dictionary<string, object> response) {
				IDictionary result = DicUtil.GetDic(response, AdStrConst.result);
				// A response without count is reported to onSuccess as 0.
				int count = DicUtil.GetInt(result, AdStrConst.count, 0);
				if(onSuccess != null){
					onSuccess(count);
				}
			};
			client.OnError += delegate(HttpError error) {
				if(onError != null){
					onError(AdError.CreateAdError(error));
				}
			};
			client.CallMethod(URLConfig.PF_API_DOMAIN_SSL_URL_v203, AdStrConst.promotionCount_get, epParam);
		}

		protected override WebView getWebView ()
		{
			// The dialog is named after the runtime type, so a subclass gets its own name.
			DashboardDialog dialogScreen = new DashboardDialog (base.GetType ().Name);
			return dialogScreen;
		}
	}
}
