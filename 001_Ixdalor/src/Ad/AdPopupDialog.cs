using System;
using System.Collections.Generic;

using Ixdalor.Core.Base;
using Ixdalor.Core.Base.Util;

namespace Ixdalor.Ad
{
    /// <summary>
    /// The class that represents the popup ad dialogs.
    /// </summary>
    /// <remarks>
    /// <para>The popup type ad will be the dialog form, is displayed over the current screen. This is contained WebView object that handles the display of ad. Advertising data received by the AdDataLoader class set the ID of the trackingId and frameId in this class.</para>
    /// </remarks>
    /// <seealso cref="AdDataLoader"/>
    /// <seealso cref="AdIconListView"/>
    /// <seealso cref="AdPopupDialog"/>
    public class AdPopupDialog : AdWebViewDialog
    {
        /// <summary>
        /// The delegate of the ad display success event.
        /// </summary>
        public delegate void ReceiveAd(AdUi ad);

        /// <summary>
        /// The delegate of the ad display failure event.
        /// </summary>
        public delegate void FailedToReceiveAd(AdUi ad, AdError error);

        /// <summary>
        /// This event is fired when the success of the ad display.
        /// </summary>
        public event ReceiveAd OnReceiveAd;

        /// <summary>
        /// This event is fired when the failure of the ad display.
        /// </summary>
        public event FailedToReceiveAd OnFailedToReceiveAd;

        private const string ENDPOINT_PATH = "_xpromo_show_popup";

        /// <summary>
        /// Prepare a new instance of the AdPopupDialog class. This method returns nothing.
        /// </summary>
        /// <remarks>
        /// <para>This method prepares the new object to display the ad on the frame specified by the argument. </para>
        /// </remarks>
        /// <param name="frameID">The frameId of the frame to display ad.</param>
        public AdPopupDialog(FrameId frameID) : base(frameID)
        {
            // If the page sends no awaited command within this interval, HandleNGCommandTimeOut
            // reports a 408 to OnFailedToReceiveAd.
            TimeOutInterval = 3f;
            ShouldWaitForNGCommand = true;
        }

        /// <summary>
        /// Gets or sets the trackingId.
        /// </summary>
        public string TrackingId { get; set; }

        /// <summary>
        /// Start to load the advertisement of the popup type.
        /// This method returns nothing.
        /// </summary>
        /// <remarks>
        /// <para>You should be calling the this method after a new instance of AdPopupDialog class is created.</para>
        /// </remarks>
        public void LoadAd()
        {
            Dictionary<string, string> paramDict = new Dictionary<string, string> {
                {frameId, ((int)base.FrameId).ToString()},
                {trackingId, TrackingId}
            };
            string urlStr = getAdUrl(ENDPOINT_PATH, paramDict);
	     // The size is fixed at 250 by 250 before loading. Show only toggles visibility.
	     this.webView.SetSize (250, 250);
            this.webView.LoadUrl(urlStr, false, false);
        }

        /// <summary>
        /// Display the ad. This method returns nothing.
        /// </summary>
        public void Show()
        {
            // Without a loaded URL, the could-not-obtain dialog is shown. Its callback raises
            // OnDismissScreen, so callers still see the dialog end.
            if (this.webView.loadUrl == null)
            {
                this.ShowCouldNotObtainAdDialog(delegate
                                                    {
                                                        if (this.OnDismissScreen != null)
                                                        {
                                                            this.OnDismissScreen(this);
                                                        }
                                                    });
                return;
            }
            this.webView.SetVisible(true);
        }
		
		protected override void addHandleNGCommand(Dictionary<string, Action<Dictionary<string, string>>> handleActions)
		{
			// Base handlers are added first. Dictionary.Add throws if the base already registered
			// this path.
			base.addHandleNGCommand (handleActions);
			handleActions.Add ("/promotion_did_finish_loading", delegate(Dictionary<string, string> param){
				string shouldOpenDialog = DicUtil.GetStr(param, "should_open_dialog", string.Empty);
				if(!string.IsNullOrEmpty (shouldOpenDialog)){
					// Same rule as the icon list. "1" raises OnReceiveAd. Other non-empty values
					// report NO_FILL and hide the dialog. A missing or empty value does nothing.
					if ("1" == shouldOpenDialog) {
						if (this.OnReceiveAd != null) {
							this.OnReceiveAd (this);
						}
					} else {
						if (this.OnFailedToReceiveAd != null) {
							AdError error = new AdError ();
							error.ErrorType = ErrorType.NO_FILL;
							this.OnFailedToReceiveAd (this, error);
						}
						webView.SetVisible(false);
					}
				}
			});
		}

        protected override void HandleNGCommandTimeOut()
        {
            // Base timeout handling runs before the 408 NETWORK_ERROR goes to OnFailedToReceiveAd.
            base.HandleNGCommandTimeOut();
            if (this.OnFailedToReceiveAd != null)
            {
                AdError adError = new AdError();
                adError.Code = 408;
                adError.ErrorType = ErrorType.NETWORK_ERROR;
                adError.Description = "Request Timeout";
                this.OnFailedToReceiveAd(this, adError);
            }
        }
    }
}
