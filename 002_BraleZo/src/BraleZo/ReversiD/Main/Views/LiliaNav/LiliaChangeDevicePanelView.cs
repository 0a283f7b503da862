/*
 * Shows the device-change navigation panel: it loads the panel asset, shows the star piece clip
 * only when the constructor flag is true, and wires the default OK button. Closing calls the given
 * callback through the base class.
 */
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Views.LiliaNav
{
	public class LiliaChangeDevicePanelView : AbstractLiliaNavPanelView
	{

        private bool mAvailableStarPiece;

		public LiliaChangeDevicePanelView(bool availableStarPiece, Action okCallback)
			: base(okCallback)
		{
			this.mAvailableStarPiece = availableStarPiece;

			// AddChildren must come first, because Layout sizes mAsset_mc, which AddAsset sets.
			this.AddChildren();
			this.Layout();
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		protected override void PlayShowSE()
		{
			// Replaces the base panel's show sound with this panel's own.
			AudioManager.PlayAudioEvent("sfx_sys066_2");
		}

		private void AddChildren()
		{
			this.AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_LILIA_NAV, "ChangeDevicePanelView"));

			var star_mc = this.mAsset_mc.AsMovieClip("starPiece_mc");
			star_mc.visible = this.mAvailableStarPiece;

			this.AddOKButton();
		}
	}
}
