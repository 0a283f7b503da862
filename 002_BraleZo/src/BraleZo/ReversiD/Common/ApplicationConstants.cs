/*
 * Compile-time constants for the app title, domain, support address, main tab, AES key string and
 * Facebook app ID. A const value is inlined into every assembly that reads it, so changing one
 * needs those assemblies rebuilt.
 */
using UnityEngine;

namespace BraleZo.ReversiD.Common {
	public static class ApplicationConstants {
		/// <summary>開発用アプリのときは"開発用逆転オセロニア"</summary>
		public const string TITLE = "逆転オセロニア";
		/// <summary>開発用アプリのときはステージ環境のドメイン</summary>
		public const string DOMAIN = "game.example";
		public const string SUPPORT_MAIL_TO = "support@game.example";
		public const TabContent MAIN_TAB_CONTENT = TabContent.PVP_BATTLE;
		public const string AES_KEY = "YOUR_AES_KEY";
		public const string FACEBOOK_APP_ID = "YOUR_FACEBOOK_APP_ID";
	}
}
