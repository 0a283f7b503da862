/*
 * Sends a page-view record from callFrom to callTo through PageViewAPI, and quietly skips it when
 * there is no valid session or callTo is null.
 */
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Logger {
	public static class WebPageViewLogger {

		public const string FROM_MENU_BTN = "menuBtn";

		public static void SendIfPossible(string callFrom, string callTo) {

			if (!UserManager.Instance.HaveValidSession) return;
			if (callTo == null) return;

			PageViewAPI api = new PageViewAPI(UserManager.Instance.Session);
			api.Send(callFrom, callTo);
		}


	}

}
