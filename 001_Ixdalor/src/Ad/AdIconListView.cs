using System;
using System.Collections.Generic;

using Ixdalor.Core.Base;
using Ixdalor.Core.Base.Ui;
using Ixdalor.Core.Base.Ui.Mock;
using Ixdalor.Core.Base.Net;
using Ixdalor.Core.Base.Util;

namespace Ixdalor.Ad
{


    /// <summary>
    /// The class that represents the icon list view ad.
    /// </summary>
    /// <remarks>
    /// <para>The advertising icon list gets a new AdData from AdDataLoader class, and display the ad image. </para>
    /// <para>It also controls the display and hidden of the advertisement icon list.</para>
    /// </remarks>
    /// <seealso cref="AdDataLoader"/>
    /// <seealso cref="AdIconListView"/>
    /// <seealso cref="AdPopupDialog"/>
    public class AdIconListView : AdWebView
    {

        /// <summary>
        /// The delegate of ad display success event.
        /// </summary>
        /// <param name="ad">The object that fired this event.</param>
        public delegate void ReceiveAd(AdUi ad);

        /// <summary>
        /// The delegate of the ad display failure event.
        /// </summary>
        /// <param name="ad">The object that fired this event.</param>
        /// <param name="error">The error causing the failure.</param>
        public delegate void FailedToReceiveAd(AdUi ad, AdError error);

        /// <summary>
        /// This event is fired when the success of the ad display.
        /// </summary>
        public event ReceiveAd OnReceiveAd;

        /// <summary>
        /// This event is fired when the failure of the ad display.
        /// </summary>
        public event FailedToReceiveAd OnFailedToReceiveAd;

        /// <summary>
        /// Matches the height passed to SetSize in Show and the mock window offset for a top
        /// banner.
        /// </summary>
        private const int BANNER_HEIGHT = 48;

        private const string ENDPOINT_PATH = "_xpromo_show_iconlist";

        /// <summary>
        /// ICON_LIST of the banner position
        /// </summary>
        public enum BannerPosition
        {
            Top,
            Bottom
        }

        /// <summary>
        /// Gets or sets the banner position.
        /// </summary>
        public BannerPosition Position { get; set; }

        /// <summary>
        /// Prepare a new instance of the AdIconListView class.
        /// </summary>
        /// <remarks>
        /// <para>This method prepares the new object to display the ad on the frame specified by the argument. </para>
        /// </remarks>
        /// <param name="frameID">The frameId of the frame to display ad.</param>
        public AdIconListView(FrameId frameID) : base(frameID)
        {
            if (Runtime.IsUnityEditorOrPCPlayer())
            {
                // In the editor and PC player, a finished page load by itself raises OnReceiveAd.
                this.webView.OnPageFinished += delegate(Ixdalor.Core.Base.Ui.WebView view, Uri uri)
                {
                    if (this.OnReceiveAd != null)
                    {
                        this.OnReceiveAd(this);
                    }
                };
            }
            // If the page sends no awaited command within this interval, HandleNGCommandTimeOut
            // reports a 408 NETWORK_ERROR.
            TimeOutInterval = 3f;
            ShouldWaitForNGCommand = true;
        }

        /// <summary>
        /// Start to load the advertisement icon.
        /// This method returns nothing.
        /// </summary>
        /// <remarks>
        /// <para>You should be calling the this method after a new instance of AdIconListView class is created and the object obtains the AdData. </para>
        /// </remarks>
        public void LoadAd()
        {
            Dictionary<string, string> paramDict = new Dictionary<string, string>
            {
                {
                    frameId,
                    ((int)FrameId).ToString()
                }
            };
            string urlStr = getAdUrl(ENDPOINT_PATH, paramDict);
            // The view is made visible by Show, not by this call.
            this.webView.LoadUrl(urlStr, false, false);
        }

        /// <summary>
        /// Display the advertisement icon.
        /// This method returns nothing.
        /// </summary>
        /// <param name="bannerPosition">The banner position.</param>
        public void Show(BannerPosition bannerPosition)
        {
            // Show depends on LoadAd having loaded a URL. Otherwise a could-not-obtain-ad dialog
            // appears with an empty callback, and no event fires.
            if (this.webView.loadUrl == null)
            {
                this.ShowCouldNotObtainAdDialog(delegate { });
                return;
            }
            this.Position = bannerPosition;

            // Both positions use the same size and differ only in gravity: 48 for Top and 80 for
            // Bottom.
            if (bannerPosition == BannerPosition.Top)
            {
                this.webView.SetSize(UiSize.MATCH_SCREEN, BANNER_HEIGHT);
                this.webView.SetGravity(48);
            }
            else
            {
                this.webView.SetSize(UiSize.MATCH_SCREEN, BANNER_HEIGHT);
                this.webView.SetGravity(80);
            }
            this.webView.SetVisible(true);

            if (Runtime.IsUnityEditorOrPCPlayer())
            {
                // The mock window gets BANNER_HEIGHT for Top and 80 for Bottom.
                MockNotificationWindow.Show(this.GetType() + " appeared.", Position==BannerPosition.Top?BANNER_HEIGHT:80);
            }
        }

        /// <summary>Hide the ad icon list.</summary>
        public void Hide()
        {
            this.webView.SetVisible(false);
            if (Runtime.IsUnityEditorOrPCPlayer())
            {
                MockNotificationWindow.Hide();
            }
        }

        /// <summary>
        /// This method is required for iOS Unity Remote.
        /// </summary>
        public void DontDestroyOnLoad()
        {
            webView.viewObj.DontDestroyOnLoad();
        }
		
		protected override void addHandleNGCommand(Dictionary<string, Action<Dictionary<string, string>>> handleActions)
		{
			// Base handlers are added first. Dictionary.Add throws on a path that is already
			// registered, so the base must not register this one.
			base.addHandleNGCommand (handleActions);
			handleActions.Add ("/promotion_did_finish_loading", delegate(Dictionary<string, string> param){
				string shouldOpenDialog = DicUtil.GetStr(param, "should_open_dialog", string.Empty);
				// "1" raises OnReceiveAd. Any other non-empty value reports NO_FILL and hides the
				// view. A missing or empty value does nothing.
				if(!string.IsNullOrEmpty (shouldOpenDialog)){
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
            // Base timeout handling runs before the 408 NETWORK_ERROR is reported.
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

        /// <summary>
        /// Release the ad icon list.
        /// </summary>
        public void Destroy()
        {
            this.webView.Destroy();
            if (Runtime.IsUnityEditorOrPCPlayer())
            {
                MockNotificationWindow.Hide();
            }
        }
    }
}
