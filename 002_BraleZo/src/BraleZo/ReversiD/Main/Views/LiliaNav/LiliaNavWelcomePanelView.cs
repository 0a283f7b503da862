/*
 * Shows a welcome panel in two steps. The first clip's OK button calls ShowGacha, which swaps in
 * the gacha clip with a standard OK button, lays out again and shows once more. IsGachaState
 * guards against repeating the swap and selects which sound plays on show.
 */
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.UIControls;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Views.LiliaNav
{
    public class LiliaNavWelcomePanelView : AbstractLiliaNavPanelView
    {
        public bool IsGachaState {get; private set;}

        public LiliaNavWelcomePanelView(Action okCallback) : base(okCallback)
        {
            AddWelcomPanelView();
            Layout();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public void ShowGacha()
        {
            // Later calls return at once, so the clip swap and re-show happen at most once per
            // panel.
            if (IsGachaState) return;
            IsGachaState = true;
            AddWelcomeGachaView();
            Layout();
            Show();
        }

        protected override void Layout()
        {
            base.Layout();
        }

        protected override void PlayShowSE()
        {
            var tAudioEventName = IsGachaState ? "sfx_sys066_2" : "sfx_sys066_s";
            AudioManager.PlayAudioEvent(tAudioEventName);
        }

        private void AddWelcomPanelView()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_LILIA_NAV, "LiliaNavWelcomePanelView"));
            AddOKButton(null, ()=> {
                ShowGacha();
            });
        }
        
        private void AddWelcomeGachaView()
        {
            // The welcome clip is removed before the gacha clip is added, so only one asset is
            // shown.
            if (mAsset_mc != null) 
            {
                removeChild(mAsset_mc);
                mAsset_mc = null;
            }

            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_LILIA_NAV, "LiliaNavWelcomeGachaPanelView"));
            AddOKButton();
        }
    }
}
