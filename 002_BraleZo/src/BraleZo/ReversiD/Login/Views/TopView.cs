/*
 * Builds the title screen from a linked asset: a logo over a background image, a blinking tap
 * prompt, four service buttons, a contact id label and a version label. The owner passes five
 * callbacks, and tapping wires each one to a button, including a transparent full-screen tap area
 * that fires the start callback. The view is hidden until Show fades it in and starts an endless
 * blink loop. That loop keeps re-storing its handle so Destroy can stop it. Layout places
 * everything against stage size, and later calls can move elements up, hide the change-device
 * button or switch the sign-in button's frame.
 */
using UnityEngine;
using UnityEngine.UI;

using pumpkin;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using pumpkin.tweener;
using Ixdalor;
using System;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Prefs;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Login.Views
{
    /// <summary>
    /// Elements ending in _btn are raw clips. The UIButton fields below wrap them to handle taps.
    /// </summary>
    public class TopView : AppDisplayObjectContainer
    {
        //===========================================================================
        //    Variables.
        //===========================================================================
        private MovieClip mLogo_mc;
        private MovieClip mBg_img_mc;
        private MovieClip mTapScreen_mc;
        private MovieClip mCopyRight_mc;
        private MovieClip mContactId_mc;
        /// <summary>
        /// Stays visible until HiddenChangeDevice is set to true.
        /// </summary>
        private MovieClip mChangeDevice_btn;
        private MovieClip mSupport_btn;
        private MovieClip mSigninService_btn;
        private MovieClip mTapArea_btn;
        private MovieClip mMail_btn;
        private MovieClip mVersion_mc;

        /// <summary>
        /// Each callback is invoked without a null check when its button is tapped, so all five are
        /// expected to be non-null.
        /// </summary>
        private Action mStartCallback       = null;
        private Action mChangeDeviceCallback = null;
        private Action mSupportCallback     = null;
        private Action mSigninServiceCallback = null;
        private Action mMailCallback        = null;

        private UIButton mStartBtn;
        private UIButton mChangeDeviceBtn;
        private UIButton mSupportBtn;
        private UIButton mSigninServiceBtn;
        private UIButton mMailBtn;

        /// <summary>
        /// Replaced on every blink cycle so that it always names the running pass.
        /// </summary>
        private Coroutine BlinkTapScreenText = null;

        //===========================================================================
        //    Constructor & Destructor.
        //===========================================================================
        public TopView(Action startCallback, Action changeDeviceCallback, Action supportCallback, Action signinServiceCallback, Action mailCallback)
        {
            mStartCallback = startCallback;
            mChangeDeviceCallback = changeDeviceCallback;
            mSupportCallback = supportCallback;
            mSigninServiceCallback = signinServiceCallback;
            mMailCallback = mailCallback;

            // Stays invisible until Show sets alpha to 1.
            alpha = 0;

            // Layout depends on the clips found here and on the contact id visibility set here, so
            // AddChildren must come first.
            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            // Stops the blink loop before the prompt clip is cleared. The blink tweens also check
            // for null in case a frame is still pending.
            UnityUtils.StopCoroutine(BlinkTapScreenText);
            BlinkTapScreenText = null;

            mTapScreen_mc = null;
            mLogo_mc = null;
            mCopyRight_mc = null;
            mSupport_btn = null;
            mChangeDevice_btn = null;
            mSigninService_btn = null;
            mMail_btn = null;

            // Destroys each UIButton wrapper before base.Destroy tears down the asset.
            mStartBtn.Destroy();
            mChangeDeviceBtn.Destroy();
            mSupportBtn.Destroy();
            mSigninServiceBtn.Destroy();
            mMailBtn.Destroy();

            mStartBtn = null;
            mChangeDeviceBtn = null;
            mSupportBtn = null;
            mSigninServiceBtn = null;
            mMailBtn = null;

            base.Destroy();
        }

        //===========================================================================
        //   Overwrites.
        //===========================================================================
        public TweenerObj Show(float delay = 1.0f)
        {
            // Starts a fresh blink loop and makes the container visible. The background and the
            // asset then fade in separately.
            BlinkTapScreen();
            alpha = 1;

            FadeIn(mBg_img_mc, 0.3f, 0.6f, false, "linear");
            // The returned tweener belongs to the asset fade, which uses the caller's delay. The
            // background always uses a delay of 0.6.
            return FadeIn(mAsset_mc, 0.3f, delay, false, "linear");
        }

        public void MoveForRotationBanner(float toHeight, float time = 0.6f)
        {
            MoveTo(mLogo_mc, mLogo_mc.x, mLogo_mc.y - toHeight * 0.5f, time, 0f, false, "easeOutExpo");
            MoveTo(mBg_img_mc, mBg_img_mc.x, mBg_img_mc.y - toHeight * 0.5f, 0f, 0f, false, "easeOutExpo");
            MoveTo(mTapScreen_mc, mTapScreen_mc.x, mTapScreen_mc.y - toHeight * 0.5f, time, 0f, false, "easeOutExpo");
            
            MoveTo(mCopyRight_mc, mCopyRight_mc.x, mCopyRight_mc.y - toHeight, time, 0f, false, "easeOutExpo");
            MoveTo(mContactId_mc, mContactId_mc.x, mContactId_mc.y - toHeight, time, 0f, false, "easeOutExpo");
            MoveTo(mVersion_mc, mVersion_mc.x, mVersion_mc.y - toHeight, time, 0f, false, "easeOutExpo");
        }

        public bool HiddenChangeDevice
        {
            set
            {
                // Setting false does nothing, so once the button is hidden this setter cannot show
                // it again.
                if (!value)
                {
                    return;
                }
                mChangeDevice_btn.visible = !value;
                // The support button takes over the hidden button's x so no gap is left.
                mSupport_btn.x = mChangeDevice_btn.x;
            }

            get
            {
                return !mChangeDevice_btn.visible;
            }
        }

        public bool ShowUI
        {
            set
            {
                // Toggles only the asset layer. The background image was moved out of the asset in
                // AddChildren, so it stays visible.
                mAsset_mc.visible = value;
            }

            get
            {
                return mAsset_mc.visible;
            }
        }

        //===========================================================================
        //    Override Functions.
        //===========================================================================
        protected override void Layout()
        {
            base.Layout();

            // Setting the height scales the background. The chained assignment below copies its
            // scaleY into its own scaleX and then into the logo, so both scale evenly to the stage
            // height.
            mBg_img_mc.height = LayoutUtils.STAGE_H;
            mLogo_mc.scaleX = mLogo_mc.scaleY = mBg_img_mc.scaleX = mBg_img_mc.scaleY;

            //-----------------------------
            // Scale
            //-----------------------------
            LayoutUtils.ScaleToStageScale(mTapScreen_mc);
            LayoutUtils.ScaleToStageScale(mSupport_btn);
            LayoutUtils.ScaleToStageScale(mChangeDevice_btn);
            LayoutUtils.ScaleToStageScale(mSigninService_btn);
            LayoutUtils.ScaleToStageScale(mMail_btn);
            LayoutUtils.ScaleToStageScale(mContactId_mc);
            LayoutUtils.ScaleToStageScale(mCopyRight_mc);
            LayoutUtils.ScaleToStageScale(mVersion_mc);

            //-----------------------------
            // Position
            //-----------------------------
            float stageCenterX = LayoutUtils.STAGE_W * 0.5f;
            //-----------------------------
            // Buttons
            //-----------------------------
            LayoutUtils.TopLeft(mSigninService_btn, 18, 14);
            LayoutUtils.TopLeft(mSupport_btn, 96, 14);
            LayoutUtils.TopLeft(mChangeDevice_btn, 310, 14);
            // Three buttons are pinned to the top left at fixed x offsets, and mail is pinned to
            // the top right.
            LayoutUtils.TopRight(mMail_btn ,5, 14);
            
            //-----------------------------
            // LogoBg
            //-----------------------------
            LayoutUtils.FitToStage(mTapArea_btn, 0, false);
            mBg_img_mc.x = mLogo_mc.x = stageCenterX;
            mLogo_mc.y = LayoutUtils.STAGE_H * 0.41f;
            mBg_img_mc.y = LayoutUtils.STAGE_H * 0.5f;

            //-----------------------------
            // Copy Right
            //-----------------------------
            mCopyRight_mc.x = stageCenterX;
            mCopyRight_mc.y = LayoutUtils.STAGE_H - 32 * mCopyRight_mc.scaleX;

            //-----------------------------
            // ContactId
            //-----------------------------
            mContactId_mc.x = stageCenterX;
            mContactId_mc.y = mCopyRight_mc.y - 128 * mContactId_mc.scaleX;

            //-----------------------------
            // VersionTF
            //-----------------------------
            mVersion_mc.x = stageCenterX;
            // When the contact id is hidden, the version takes its place instead of leaving a
            // 48-unit gap.
            mVersion_mc.y = mContactId_mc.y - (mContactId_mc.visible ? 48 : 0) * mVersion_mc.scaleX;

            //-----------------------------
            // Screen Tag
            //-----------------------------
            mTapScreen_mc.x = stageCenterX;
            // The tap prompt sits 13% of stage height below the stage centre.
            mTapScreen_mc.y = mBg_img_mc.y + 0.13f * LayoutUtils.STAGE_H;

            //-----------------------------
            // Hidden Start Button
            //-----------------------------
            mTapArea_btn.alpha = 0f;
        }

        //===========================================================================
        //    Add's.
        //===========================================================================
        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_LOGIN_UI, "TopView"));

            mLogo_mc = AsMovieClip(mAsset_mc, "logo_mc");
            // The clip named start_btn is only the blinking prompt. Taps are taken by the TapArea
            // clip below.
            mTapScreen_mc = AsMovieClip(mAsset_mc, "start_btn");
            mCopyRight_mc = AsMovieClip(mAsset_mc, "copyright_mc");

            mChangeDevice_btn = AsMovieClip(mAsset_mc, "changeDevice_btn");
            mSupport_btn    = AsMovieClip(mAsset_mc, "support_btn");
            mSigninService_btn= AsMovieClip(mAsset_mc, "signinService_btn");
            mMail_btn       = AsMovieClip(mAsset_mc, "mail_btn");
            mTapArea_btn    = AsMovieClip(mAsset_mc, "TapArea");

            mBg_img_mc      = AsMovieClip(mAsset_mc, "bg_img_mc");
            // Moves the background out of the logo clip to index 0 of this view, behind the asset.
            // Logo scaling then leaves it alone, and the asset's visibility and fade do not affect
            // it.
            mLogo_mc.removeChild(mBg_img_mc);
            addChildAt(mBg_img_mc, 0);

            mVersion_mc     = AsMovieClip(mAsset_mc, "version_mc");
            TextField versionTF     = AsTextField(mVersion_mc, "versionTF");
            TextFormat tmpFormat = versionTF.textFormat;
            // Turns off character clipping on the version text before the string is assigned.
            tmpFormat.charClip = false;
            versionTF.textFormat = tmpFormat;
            versionTF.text = "Ver. 2.3.1";

            ulong userId = UserPrefs.UserId;
            mContactId_mc = AsMovieClip(mAsset_mc, "contactId_mc");
            // A user id of 0 means there is nothing to show, so the contact label is hidden, which
            // also shifts the version label in Layout.
            if (userId > 0)
            {
                MovieClip base_mc = AsMovieClip(mContactId_mc, "base_mc");
                MovieClip label_mc = AsMovieClip(mContactId_mc, "label_mc");
                TextField tf = AsTextField(label_mc, "txt");

                tf.text = userId.ToString();
                // Estimates the text width at 21 per character plus 240, then centres the label on
                // it. A 9-digit id gives 429, a label x of -214.5, and a base at least 489 wide.
                // The base only widens and never shrinks.
                int textWidth = tf.text.Length * 21 + 240;
                label_mc.x = -textWidth * 0.5f;
                if (base_mc.width < textWidth + 60)
                {
                    base_mc.width = textWidth + 60;
                }
            }
            else
            {
                mContactId_mc.visible = false;
            }

            // The start button is set up first. The other four buttons just forward to their
            // callbacks.
            SettingStartBtn();
            // Setting.
            mChangeDeviceBtn = new UIButton(mChangeDevice_btn, (sender) => { mChangeDeviceCallback(); });
            mSupportBtn = new UIButton(mSupport_btn, (sender) => { mSupportCallback(); });
            mSigninServiceBtn = new UIButton(mSigninService_btn, (sender) => { mSigninServiceCallback(); });
            mMailBtn = new UIButton(mMail_btn, (sender) => { mMailCallback(); });
        }

        //===========================================================================
        //    Setting.
        //===========================================================================
        private void SettingStartBtn()
        {
            mStartBtn = new UIButton(mTapArea_btn, (sender) => { mStartCallback(); });
            // All three state tints are fully transparent, so the tap area never shows feedback.
            // Only the click sound plays.
            mStartBtn.PressedColor.a = 0f;
            mStartBtn.DisabledColor.a = 0f;
            mStartBtn.DefaultColor.a = 0f;
            mStartBtn.SeClickEnabled = "sfx_sys001";

            // These clips stop taking pointer input so they do not block the tap area.
            mLogo_mc.mouseEnabled = false;
            mCopyRight_mc.mouseEnabled = false;
            mTapScreen_mc.mouseEnabled = false;
        }

        public void UpdateSigninServiceBtn(bool connected)
        {
            // Frame 2 shows the connected state and frame 1 the disconnected state. Input is
            // turned back on, undoing DisableSigninServiceBtn.
            mSigninService_btn.gotoAndStop(connected ? 2 : 1);
            mSigninService_btn.mouseEnabled = true;
        }

        public void DisableSigninServiceBtn ()
        {
            mSigninService_btn.mouseEnabled = false;
        }

        //===========================================================================
        //    Animation.
        //===========================================================================
        private void BlinkTapScreen()
        {
            // Each cycle waits 3 seconds, fades the prompt out over 0.4 and back in over 0.4, then
            // calls this method again. That stores a new handle, giving a 3.8 second loop until
            // Destroy stops it.
            BlinkTapScreenText = UnityUtils.StartCoroutine(
                Routine2.Serial(
                    Routine2.Wait(3f),
                    Tween.Create(1.0f, 0.0f, 0.4f, 0.0f, Easing.easeInQuad).OnUpdate((float v) =>
                    {
                        if (mTapScreen_mc != null) { mTapScreen_mc.alpha = v; }
                    }).ToRoutine(),
                    Tween.Create(0.0f, 1.0f, 0.4f, 0.0f, Easing.easeOutQuad).OnUpdate((float v) =>
                    {
                        if (mTapScreen_mc != null) { mTapScreen_mc.alpha = v; }
                    }).ToRoutine(),
                    Routine2.Func(BlinkTapScreen)
            ));
        }

    }
}
