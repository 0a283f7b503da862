/*
 * Screen pushed for a premium draw. It sends the gacha and draw count through GachaVCAPI with the
 * scene locked and passes the outcome to the handlers in AbstractGachaViewController. During the
 * first-play gacha it also keeps the navigation bar hidden.
 */
using System;

using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Views;

using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers.Gacha
{
	public class PremiumViewController : AbstractGachaViewController
	{
		public PremiumViewController (DisplayObjectContainer container, ImmutableGachaModel gacha, int times, Action<APIError> errorCallback) : base (container, gacha, times, errorCallback)
		{
			Content = Content.GACHA_PREMIUM;
		}

		// AppViewController
		public override void Appear (bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear (animated, destinationContent, navigationOptions);
			// The top screen hides this bar before pushing the first-play draw, and it stays
			// hidden on this screen too.
			if (FirstPlayHelper.RequiredFirstGacha) {
				NavigationController.NavigationBar.Hidden = true;
			}
		}

		public override void Disappear (bool animated)
		{
			base.Disappear (animated);
		}

		public override void Destroy ()
		{
			base.Destroy ();
		}
		
		protected override void RetrieveGacha()
		{
			MainScene.Instance.Lock (true);
			var api = new GachaVCAPI (UserManager.Instance.Session);
			api.RegisterCallback ((sender, result) => {
				OnGachaSuccess (result);
			}, (sender, apiError) => {
				// Only the failure path unlocks here; on success the result goes straight to
				// OnGachaSuccess.
				MainScene.Instance.Unlock ();
				OnGachaFailure (apiError);
			});
			api.Send (mGacha, mTimes);
		}
	} // PremiumViewController
} // BraleZo.ReversiD.Main.Controllers.Gacha
