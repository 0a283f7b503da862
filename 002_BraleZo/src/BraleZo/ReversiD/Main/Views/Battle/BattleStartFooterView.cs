/*
 * Builds the footer bar of the battle start screen: a start button showing the stamina number, an
 * optional deck button, and optional balloons and an icon. The constructor used decides deck mode.
 * A non-null deck callback loads the "_WithDeck" asset and moves the stamina number, zero-stamina
 * balloon and icon to other x positions. The constructors load the asset and wire the buttons, and
 * then Layout scales the bar to the content width and pins it to the bottom.
 * UpdateStaminaZeroBalloon reads the value last given to UpdateStamina, and until that call the
 * value is 0, which shows the balloon. Whether the balloon exists decides where the icon sits.
 */
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using UnityEngine;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Views.Battle
{
    public class BattleStartFooterView : AppDisplayObjectContainer
    {
        /// <summary>
        /// Height of the footer art at its unscaled size; BaseHeight multiplies it by the current
        /// scale.
        /// </summary>
        private const float PSD_FOOTER_HEIGHT = 281;

        private int mRequiredStamina;
        private Action mDeckCallback;
        private Action mStartCallback;
        private UIShiftDownButton mDeckButton;
        private UIShiftDownButton mStartButton;
        private MovieClip mStart_btn;
        private MovieClip mBase_mc;
        private MovieClip mContent_mc;
        private LiliaIcon mLiliaIcon_mc;
        private BitmapFontDisplay mStamina_mc;
        private MovieClip mStaminaZeroBalloon_mc;
        private DeckType mDeckType;
        private MovieClip mStaminaLabel_mc;

        /// <summary>
        /// No deck callback is stored here, so this footer is in non-deck mode and has no deck
        /// button.
        /// </summary>
        public BattleStartFooterView(Action startCallback)
        {
            mStartCallback = startCallback;
            AddChildren();
            Layout();
        }

        public BattleStartFooterView(DeckType deckType, Action deckCallback, Action startCallback)
        {
            mDeckType = deckType;
            mDeckCallback = deckCallback;
            mStartCallback = startCallback;
            AddChildren();
            Layout();
        }

        public float BaseHeight
        {
            // Example: a content width of 768 gives a scale of 0.75, so 281 * 0.75 = 210.75.
            get { return PSD_FOOTER_HEIGHT * mAsset_mc.scaleX; }
        }

        public string SeClickEnabled
        {
            // Forwards to the start button's click-sound setting; it returns null and ignores
            // writes when there is no button.
            get { return mStartButton != null ? mStartButton.SeClickEnabled : null; }
            set
            {
                if (mStartButton != null)
                {
                    mStartButton.SeClickEnabled = value;
                }
            }
        }

        public override void Destroy()
        {
            if (mStartButton != null)
            {
                mStartButton.Destroy();
                mStartButton = null;
            }

            if (mDeckButton != null)
            {
                mDeckButton.Destroy();
                mDeckButton = null;
            }

            RemoveStamina();

            base.Destroy();
        }

        /// <summary>
        /// Only the colours change: both the default and pressed colours take the disabled colour,
        /// but Enabled stays true, so taps still reach the start callback. Passing false restores
        /// white and the standard pressed colour.
        /// </summary>
        public void ChangeDarkStartButton(bool toDark = true)
        {
            if(mStartButton == null)
            {
                return;
            }

            if(toDark)
            {
                mStartButton.DefaultColor = mStartButton.DisabledColor;
                mStartButton.PressedColor = mStartButton.DisabledColor;
            }
            else
            {
                mStartButton.DefaultColor = Color.white;
                mStartButton.PressedColor = UIControls.UIButton.PRESSED_COLOR;
            }

            mStartButton.Enabled = true;
        }

        /// <summary>
        /// Same darkening as the start button, with the button still enabled; this method offers no
        /// way to undo it.
        /// </summary>
        public void ChangeDarkDeckButton()
        {
            if(mDeckButton != null)
            {
                mDeckButton.DefaultColor = mDeckButton.DisabledColor;
                mDeckButton.PressedColor = mDeckButton.DisabledColor;
                mDeckButton.Enabled = true;
            }
        }

        public void UpdateStamina(int newStamina)
        {
            mRequiredStamina = newStamina;

            // A value of exactly 0 counts as a shortage: the number uses the dark style and the
            // label shows frame 2; any other value uses the white style and frame 1.
            bool isShortage = mRequiredStamina == 0;
            NumberStyle style = isShortage ? NumberStyle.SUNRISE_DARK : NumberStyle.SUNRISE_WHITE;
            // AddStamina rebuilds the number display only when the style changes; the value is set
            // afterwards in every case.
            AddStamina(style);

            mStamina_mc.Num = mRequiredStamina;
            mStaminaLabel_mc.gotoAndStop(isShortage ? 2 : 1);
        }

        public void UpdateStaminaZeroBalloon()
        {
            var isShown = mRequiredStamina == 0;
            if (isShown)
            {
                AddStaminaZeroBalloon();
            }
            else
            {
                RemoveStaminaZeroBalloon();
            }
        }

        public void ShowLiliaIcon()
        {
            AddLiliaIcon();
        }

        public void ShowBattleCountBaloon(int dayIndex, int battleCount, BattleScheduleTerm term)
        {
            // バトル回数の調整
            if (battleCount > 99)
            {
                battleCount = 99;
            }
            else if(battleCount < 0)
            {
                battleCount = 0;
            }

            // The start button is darkened when no battles remain or the current term is not
            // BATTLE.
            ChangeDarkStartButton (battleCount <= 0 || term != BattleScheduleTerm.BATTLE);

            var balloon = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "BattleCountBaloon");
            balloon.mouseEnabled = false;
            balloon.x = 614;
            balloon.y = 43;
            mContent_mc.addChild(balloon);
            // Frames are 1-based, so dayIndex 0 shows frame 1.
            balloon.gotoAndStop(dayIndex + 1);

            // The number is a child of the balloon, so its (0, -73) position is relative to the
            // balloon.
            var balloonNum_mc = BitmapFontDisplay.Create (LinkageSWF.BATTLE_COMMON, NumberStyle.SUNRISE54, Align.CENTER);
            balloonNum_mc.Num = battleCount;
            balloonNum_mc.Size = 60;
            balloonNum_mc.x = 0;
            balloonNum_mc.y = -73;
            balloon.addChild(balloonNum_mc);
        }

        protected override void Layout()
        {
            base.Layout();

            var contentRect = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;

            // The art is authored 1024 px wide and is scaled to the content width.
            var scale = contentRect.width / 1024;
            Scale(mAsset_mc, scale);

            // Centres the content inside the base, then the whole bar on the stage.
            mContent_mc.x = (mBase_mc.width - mContent_mc.width) * 0.5f;
            mAsset_mc.x = (LayoutUtils.STAGE_W - mAsset_mc.width) * 0.5f;
            // The bottom edge is placed at contentRect.yMax + 1, using the fixed art height from
            // BaseHeight rather than a measured height.
            mAsset_mc.y = contentRect.yMax + 1 - BaseHeight;
        }

        protected bool IsDeckMode
        {
            // Deck mode depends only on whether a deck callback was supplied.
            get { return mDeckCallback != null; }
        }

        private void AddChildren()
        {
            if (IsDeckMode)
            {
                AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "BattleStartFooterView_WithDeck"));
            }
            else
            {
                AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "BattleStartFooterView"));
            }

            mContent_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "content_mc");
            mBase_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "base_mc");

            InitStartButton();
            InitDeckButtonIfRequired();
        }

        private void InitStartButton()
        {
            mStart_btn = AsMovieClip(mContent_mc, "start_btn");
            mStaminaLabel_mc = AsMovieClip(mStart_btn, "staminaLabel_mc");
            mStaminaLabel_mc.stop();
            // A tap ignores the sender and calls the start callback.
            mStartButton = new UIShiftDownButton(mStart_btn, (sender) => mStartCallback(), null);
        }

        private void AddStamina(NumberStyle style)
        {
            // Keeps the existing display when the style is unchanged; the caller still sets the
            // new number.
            if (mStamina_mc != null && mStamina_mc.Style == style)
            {
                return;
            }

            RemoveStamina();

            mStamina_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, style, Align.CENTER, 1.2f);
            mStamina_mc.Size = 40;
            // The stamina number's x depends on the layout: 625 in deck mode, 905 otherwise.
            mStamina_mc.x = IsDeckMode ? 625 : 905;
            mStamina_mc.y = 65.7f;
            
            mStart_btn.addChild(mStamina_mc);
        }

        private void RemoveStamina()
        {
            if (mStamina_mc != null)
            {
                mStamina_mc.Destroy();
                mStart_btn.removeChild(mStamina_mc);
                mStamina_mc = null;
            }
        }

        private void InitDeckButtonIfRequired()
        {
            if(!IsDeckMode)
            {
                return;
            }

            var deck_btn = AsMovieClip(mContent_mc, "deck_btn");
            // DeckType is cast to int to pick the timeline frame, so the enum values line up with
            // the frame numbers.
            deck_btn.gotoAndStop((int)mDeckType);
            mDeckButton = new UIShiftDownButton(deck_btn, (sender) => mDeckCallback(), null);
        }

        private void AddLiliaIcon()
        {
            // An existing icon is made visible again rather than rebuilt; in both cases it is
            // added to the start button and repositioned.
            if (mLiliaIcon_mc != null)
            {
                mLiliaIcon_mc.visible = true;
            }
            else
            {
                mLiliaIcon_mc = new LiliaIcon();
            }

            mStartButton.Asset.addChild(mLiliaIcon_mc);
            UpdateLiliaIconPosition();
        }

        private void UpdateLiliaIconPosition()
        {
            if (mLiliaIcon_mc == null)
            {
                return;
            }

            // The icon shifts right while the zero-stamina balloon exists: from 450 to 617 in deck
            // mode, and from 700 to 870 otherwise.
            int x = IsDeckMode ? 450 : 700;
            int y = 10;

            if (mStaminaZeroBalloon_mc != null)
            {
                x = IsDeckMode ? 617 : 870;
            }

            mLiliaIcon_mc.x = x;
            mLiliaIcon_mc.y = y;
        }

        private void AddStaminaZeroBalloon()
        {
            // The balloon is created only once; later calls only reposition the icon.
            if(mStaminaZeroBalloon_mc == null)
            {
                mStaminaZeroBalloon_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "StaminaZeroBalloon");
                mStaminaZeroBalloon_mc.mouseEnabled = false;
                mContent_mc.addChild(mStaminaZeroBalloon_mc);
                mStaminaZeroBalloon_mc.x = IsDeckMode ? 614 : 494;
                mStaminaZeroBalloon_mc.y = 43;
            }

            UpdateLiliaIconPosition();
        }

        private void RemoveStaminaZeroBalloon()
        {
            if (mStaminaZeroBalloon_mc != null)
            {
                mContent_mc.removeChild(mStaminaZeroBalloon_mc);
                mStaminaZeroBalloon_mc = null;
            }

            // The icon is repositioned even when there was no balloon to remove, so it returns to
            // its no-balloon x.
            UpdateLiliaIconPosition();
        }
    }
}
