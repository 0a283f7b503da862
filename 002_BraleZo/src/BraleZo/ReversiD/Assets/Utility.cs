using UnityEngine;

namespace BraleZo.ReversiD.Assets
{
	/// <summary>
	/// Helpers of the asset bundle manager.
	/// </summary>
	public static class Utility
	{
		/// <summary>
		/// The folder of the platform's asset bundles on the distribution server and in
		/// StreamingAssets: "iOS" on iOS, "Android" otherwise, as the game is built for Android.
		/// </summary>
		public static string GetPlatformName()
		{
			return Application.platform == RuntimePlatform.IPhonePlayer ? "iOS" : "Android";
		}
	}
}
