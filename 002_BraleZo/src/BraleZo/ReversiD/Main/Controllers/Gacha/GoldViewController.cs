/*
 * Screen pushed for a gold draw. It adds only the draw request to AbstractGachaViewController: it
 * locks the scene, sends the gacha and draw count through GachaGoldAPI, and hands the result or
 * error to the base class handlers.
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
	public class GoldViewController : AbstractGachaViewController
	{
		public GoldViewController (DisplayObjectContainer container, ImmutableGachaModel gacha, int times, Action<APIError> errorCallback) : base (container, gacha, times, errorCallback)
		{
			Content = Content.GACHA_GOLD;
		}

		// AppViewController
		public override void Appear (bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear (animated, destinationContent, navigationOptions);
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
			var api = new GachaGoldAPI (UserManager.Instance.Session);
			api.RegisterCallback ((sender, result) => {
				OnGachaSuccess (result);
			}, (sender, apiError) => {
				// Only the failure path unlocks here; the success path passes the result on
				// without unlocking.
				MainScene.Instance.Unlock ();
				OnGachaFailure (apiError);
			});
			api.Send (mGacha, mTimes);
		}
	} // GoldViewController
} // BraleZo.ReversiD.Main.Controllers.Gacha
