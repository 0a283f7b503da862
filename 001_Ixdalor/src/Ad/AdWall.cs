using System.Collections.Generic;
using Ixdalor.Core.Base.Ui;

namespace Ixdalor.Ad
{
    /// <summary>
    /// Ad wall.
    /// </summary>
    public class AdWall : AdWebViewDialog
    {
        private const string ENDPOINT_PATH = "_xpromo_show_wall";

        /// <summary>
        /// Initializes a new instance of the <see cref="Ixdalor.Ad.AdWall"/> class.
        /// </summary>
        /// <param name="frameID">Frame I.</param>
        public AdWall(FrameId frameID) : base(frameID) {
		}

		/// <summary>
        /// Loads an ad.
        /// </summary>
        public void Show() {
			// The wall page is keyed only by the frame id, sent as its integer value.
			Dictionary<string, string> param = new Dictionary<string, string>()
			{
				{frameId, ((int)FrameId).ToString()}
			};
			string url = getAdUrl(ENDPOINT_PATH, param);
			webView.LoadUrl(url);
		}

		protected override WebView getWebView() {
			// The wall overrides the web view with a DashboardDialog; the cast in
			// AdWebViewDialog's constructor assumes that type is a WebViewDialog.
			DashboardDialog wall = new DashboardDialog(GetType().Name);
			return wall;
		}
	}
}
