/*
 * Pop-up menu for a card with power-up, evolution, sale and close buttons built over a movie-clip
 * asset. Show takes the three action callbacks, makes the asset visible and runs a slide-up and
 * fade-in. Hide clears the callbacks and hides the asset. The button handlers read the current
 * callback when tapped, so a tap after Hide does nothing. The close button simply calls Hide.
 */
using System;
using pumpkin.display;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.UIControls;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
    public class CardDetailViewMenu : AppDisplayObjectContainer
    {
        private UIShiftDownButton mPowerupButton;
        private UIShiftDownButton mEvolutionButton;
        private UIShiftDownButton mSaleButton;
        private UIShiftDownButton mCloseButton;

        /// <summary>
        /// Set by Show and cleared by Hide, so a callback only lives for one opening of the menu.
        /// </summary>
        private Action OnPowerupButtonCallback;
        private Action OnEvolutionButtonCallback;
        private Action OnSaleButtonCallback;

        /// <summary>
        /// The asset's y position after Layout, captured once in the constructor; ShowAnimation
        /// always slides back to it.
        /// </summary>
        private float mDefaultPositionY;

        public CardDetailViewMenu(MovieClip asset) : base(asset)
        {
            // Hide only clears callbacks and the asset's visibility, so it can run before the
            // buttons exist and starts the menu closed.
            Hide();
            AddChildren();
            Layout();

            mDefaultPositionY = mAsset_mc.y;
        }
        public bool IsVisible 
        {
            get { return mAsset_mc.visible; }
        }

        public override void Destroy()
        {
            mPowerupButton.Destroy();
            mEvolutionButton.Destroy();
            mSaleButton.Destroy();
            mCloseButton.Destroy();
            base.Destroy();
        }

        public void Show(Action powerUpCallback, Action evolutionCallback, Action saleCallback)
        {
            // A second Show while the menu is open is ignored, so the first set of callbacks stays
            // in place.
            if (IsVisible) { return; }
            // Old callbacks are cleared before the new ones are stored, so a null argument leaves
            // that button doing nothing.
            DisposeButtonEvents();
            OnPowerupButtonCallback = powerUpCallback;
            OnEvolutionButtonCallback = evolutionCallback;
            OnSaleButtonCallback = saleCallback;
            mAsset_mc.visible = true;
            ShowAnimation();
        }

        public void Hide()
        {
            DisposeButtonEvents();
            mAsset_mc.visible = false;
        }

        public void SetEnablePowerupButton(bool enabled)
        {
            SetEnableMenuButton(mPowerupButton, enabled);
        }

        public void SetEnableEvolutionButton(bool enabled)
        {
            SetEnableMenuButton(mEvolutionButton, enabled);
        }

        public void SetEnableSaleButton(bool enabled)
        {
            SetEnableMenuButton(mSaleButton, enabled);
        }

        private void AddChildren()
        {
            AddPowerupButton();
            AddEvolutionButton();
            AddSaleButton();
            AddCloseButton();
        }

        private void AddPowerupButton()
        {
            MovieClip sp = AsMovieClip(mAsset_mc, "menu_powerup_btn");
            mPowerupButton = new UIShiftDownButton(sp, (UIButton sender) =>
            {
                if (OnPowerupButtonCallback != null) { OnPowerupButtonCallback(); }
            });
        }

        private void AddEvolutionButton()
        {
            MovieClip sp = AsMovieClip(mAsset_mc, "menu_evolution_btn");
            mEvolutionButton = new UIShiftDownButton(sp, (UIButton sender) =>
            {
                if (OnEvolutionButtonCallback != null) { OnEvolutionButtonCallback(); }
            });
        }

        private void AddSaleButton()
        {
            MovieClip sp = AsMovieClip(mAsset_mc, "menu_sale_btn");
            mSaleButton = new UIShiftDownButton(sp, (UIButton sender) =>
            {
                if (OnSaleButtonCallback != null) { OnSaleButtonCallback(); }
            });
        }

        private void AddCloseButton()
        {
            MovieClip sp = AsMovieClip(mAsset_mc, "menu_close_btn");
            mCloseButton = new UIShiftDownButton(sp, (UIButton sender) =>
            {
                Hide();
            });
        }

        private void SetEnableMenuButton(UIButton button, bool enabled)
        {
            // Enabled buttons are tinted white; otherwise the button's own DisabledColor is used
            // as its default color.
            Color color = enabled ? Color.white : button.DisabledColor;
            button.DefaultColor = color;
            button.Enabled = true;
        }

        private void DisposeButtonEvents()
        {
            OnPowerupButtonCallback = null;
            OnEvolutionButtonCallback = null;
            OnSaleButtonCallback = null;
        }

        private void ShowAnimation()
        {
            // The asset starts 60 units below its resting y; the move below brings it back to
            // mDefaultPositionY.
            mAsset_mc.y = mDefaultPositionY + 60f;

            // Show Alpha
            FadeIn(mAsset_mc, 0.1f, 0f, false, "linear");
            // The 0.3-second easeOutExpo move runs alongside the 0.1-second fade. Both use a 0
            // delay, so they start together.
            MoveTo(mAsset_mc, 
                   0f, 
                   mDefaultPositionY, 
                   0.3f, 
                   0f, 
                   false,
                   "easeOutExpo");
        }
    }
}
