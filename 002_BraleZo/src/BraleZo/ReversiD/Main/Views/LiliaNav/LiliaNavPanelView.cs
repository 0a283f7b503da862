/*
 * Shows a single-step navigation panel whose artwork is picked by the status bit it is built for.
 * The bit's numeric value is appended to the clip name, so a bit with value n loads
 * "LiliaNavPanelView_n", and only an OK button is added; showing it plays its own sound instead of
 * the base one.
 */
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;

namespace BraleZo.ReversiD.Main.Views.LiliaNav
{
    public class LiliaNavPanelView : AbstractLiliaNavPanelView
    {
        private LiliaStatusBit mBit;

        public LiliaNavPanelView(LiliaStatusBit bit, Action okCallback) : base(okCallback)
        {
            mBit = bit;
            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        protected override void PlayShowSE()
        {
            AudioManager.PlayAudioEvent("sfx_sys066_2");
        }

        private void AddChildren()
        {
            var tBitInt = (int)mBit;
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_LILIA_NAV, "LiliaNavPanelView_" + tBitInt));
            AddOKButton();
        }
    }
}
