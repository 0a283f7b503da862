using Ixdalor.Core.Base.Net;
using Ixdalor.Core.Base.Ui;
using Ixdalor.Core.Base.Ui.Mock;
using Ixdalor.Core.Base.Util;
using Ixdalor.Core.SDK;

namespace Ixdalor.Ad
{
	/// <summary>
	/// The class that represents privacy policy.
	/// </summary>
	public class AdPrivacyPolicyDialog
	{
		
		/// <summary>
		/// /// The delegate of dialog dismiss event.
		/// </summary>
		/// <param name="dialog">The object that fired this event.</param>
		public delegate void DismissScreen (AdPrivacyPolicyDialog dialog);

		/// <summary>
		/// /// The delegate of the event that can not be obtained the URL to display.
		/// </summary>
		/// <param name="dialog">The object that fired this event.</param>
		public delegate void LeaveApplication (AdPrivacyPolicyDialog dialog);

		/// <summary>
		/// This event is fired when the dialog dismissed.
		/// </summary>
		public event DismissScreen OnDismissScreen;

		/// <summary>
		/// This event is fired when the event that can not be obtained the URL to be displayed.
		/// </summary>
		public event LeaveApplication OnLeaveApplication;

		private const string POLICY_PATH = "/_ad_policy";

		/// <summary>
		/// Display privacy policy. This method returns nothing.
		/// </summary>
		public void Show ()
		{
			// The editor and PC player only get a placeholder alert. No dialog opens and neither
			// event fires.
			if (Ixdalor.Core.Base.Util.Runtime.IsUnityEditorOrPCPlayer()) {
				AlertDialog.GetInstance().SetMessage(this.GetType() + " appeared.")
					.SetOkLabel("OK")
						.SetCancelLabel("Cancel")
						.ShowAlert();
				return;
			}
			DashboardDialog dialogScreen = new DashboardDialog (this.GetType().Name);
			// Default handlers are set before the dismiss and leave-application events are
			// forwarded to this object's listeners.
			dialogScreen.SetDefaultEventHandler ();
			dialogScreen.OnDismiss += delegate (Ixdalor.Core.Base.Ui.WebViewDialog dialog) {
				if (OnDismissScreen != null) {
					OnDismissScreen (this);
				}
			};
			dialogScreen.OnLeaveApplication += delegate (DashboardDialog dialog) {
				if (OnLeaveApplication != null) {
					OnLeaveApplication (this);
				}
			};
			// Built from SP_WEB_BASE_URL, so URLConfig.initialize must have run. Otherwise the
			// base is null.
			string url = HttpUtils.GetUrl (URLConfig.SP_WEB_BASE_URL, POLICY_PATH, null);
			dialogScreen.LoadUrl (url, true, true);
		}	
	}
}
