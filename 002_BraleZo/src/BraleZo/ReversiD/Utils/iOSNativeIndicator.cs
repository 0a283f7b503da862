/*
 * Tracks whether the native iOS loading indicator is shown and forwards show and hide requests to
 * iOSBridge.
 */
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Utils
{
	/// <summary>
	/// iOS native indicator.
	/// </summary>
	internal class iOSNativeIndicator : IIndicator
	{
		public iOSNativeIndicator()
		{
		}

		#region IIndicator implementation

		public bool IsAnimating { get; set; }

		public void Appear()
		{
			// Repeated Appear or AppearBlack calls while shown do nothing. Disappear always calls
			// the bridge and clears the flag.
			if (IsAnimating) return;
			IsAnimating = true;
			iOSBridge.Appear_();
		}

		public void AppearBlack()
		{
			if (IsAnimating) return;
			IsAnimating = true;
			iOSBridge.AppearBlack_();
		}

		public void Disappear()
		{
			IsAnimating = false;
			iOSBridge.Disappear_();
		}

		#endregion
	}
}
