/*
 * Abstract base for ad UIs: it stores the ad's frame and initializes the platform when
 * constructed. It also gives subclasses two alert helpers: a network error alert built from
 * localized strings, and a could-not-obtain-ad alert.
 */
using Ixdalor.Core.Base.Ui;
using Ixdalor.Core.Base.Common;
using Ixdalor.Core.SDK;

namespace Ixdalor.Ad
{
    /// <summary>
    /// Ad UI base class.
    /// </summary>
    public abstract class AdUi
    {
        /// <summary>
        /// Query key for the frame ID when subclasses build ad URLs.
        /// </summary>
        protected const string frameId = "frame_id";
        public FrameId FrameId { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Ixdalor.Ad.AdUi"/> class.
        /// </summary>
        public AdUi(FrameId frameID)
        {
            this.FrameId = frameID;
            Platform.Initialize();
        }

        protected void ShowNetworkErrorDialog()
        {
            string title = SDKStringResources.GetInstance().ngcommandTimeoutAlertTitle;
			string message = SDKStringResources.GetInstance().ngcommandTimeoutAlertMessage;
			string okLabel = SDKStringResources.GetInstance().ngcommandTimeoutAlertOkLabel;
            // If any localized string is null or empty, no alert is shown at all; there is no
            // fallback text.
            if (string.IsNullOrEmpty(title) || string.IsNullOrEmpty(message) || string.IsNullOrEmpty(okLabel)) return;
            AlertDialog.GetInstance()
                    .SetTitle(title)
                    .SetMessage(message)
                    .SetOkLabel(okLabel)
                    .SetOnAppear(delegate(AlertDialog dialog)
                    {
                        MLog.d("NetworkErrorAlert has appeared");
                    })
                    .SetOnDismiss(delegate(AlertDialog dialog, string aMessage)
                    {
                        // The dismiss callback receives the pressed button's label, so comparing
                        // it to okLabel tells whether OK was chosen.
                        if (string.Equals(aMessage, okLabel))
                        {
                            MLog.d("NetworkErrorAlert is dismissed with ok button");
                        }
                    })
		.ShowAlert();
        }

		protected void ShowCouldNotObtainAdDialog(System.Action dismissAction){
			string message = SDKStringResources.GetInstance().adGetErrorTitle;
			AlertDialog dialog = AlertDialog.GetInstance();
			// The dismiss action runs immediately, before the message is set and the alert is
			// shown.
			if (dismissAction != null) {
				dismissAction();
			}
			dialog.SetMessage(message);
			dialog.ShowAlert();	
		}
	}

}
