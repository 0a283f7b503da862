/*
 * Shows the special login bonus as a modal panel. The constructor builds the dimmed background,
 * the panel asset, a remote banner image, a title field and a 4 by 4 grid of reward slots, then
 * centers the panel and animates it in. The banner image is requested from the shared ImageStore,
 * and the view also listens on ImageStoreEvent so a banner that arrives later is still applied.
 * Once the fade-in finishes, a click anywhere on the view calls Hide, which runs the hide callback
 * once.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.swf;
using pumpkin.text;
using pumpkin.tweener;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    /// <summary>
    /// Modal view for one special login bonus; it takes its rewards, progress and banner URL from
    /// the immutable model passed in.
    /// </summary>
    public class LoginBonusView : AppDisplayObjectContainer
    {
        /// <summary>
        /// Size the banner is stretched to once its material is set; 908 is the panel width minus
        /// 50 on each side of the banner's x of 50.
        /// </summary>
        private const int SPECIAL_BANNER_SIZE_W = 908;
        private const int SPECIAL_BANNER_SIZE_H = 203;

        /// <summary>
        /// Runs once from Hide and is then cleared, so hiding again does not call it a second time.
        /// </summary>
        private System.Action               mHideCallback   = null;
        //
        private BackgroundView              mBg_mc          = null;
        private UnityTTFBitmapTextField     mTitle_txt      = null;
        /// <summary>
        /// Thumbnail of the reward at the current progress index; it is null when progress is
        /// outside the reward list, and Show checks for that.
        /// </summary>
        private LoginBonusThumbnail         mActiveThumb_mc = null;
        private Banner                      mSpecialBanner_mc = null;


        public LoginBonusView(ImmutableSpecialLoginBonusModel loginBonus, System.Action hideCallback)
        {
            LoginBonus      = loginBonus;
            mHideCallback   = hideCallback;
            
            // Order matters: Layout measures the asset after all children are added, and Show
            // animates from the position that Layout set.
            AddChildren();
            Layout();
            Show();
        }
        
        public ImmutableSpecialLoginBonusModel LoginBonus
        {
            get;
            private set;
        }
        
        public override void Destroy()
        {
            RemoveBg();
            RemoveSpecialBanner();
            //
            base.Destroy();
        }
        
        /// <summary>
        /// Hides the view and fires the stored callback at most once; the callback is set to null
        /// after it runs.
        /// </summary>
        public void Hide()
        {
            this.visible = false;
            
            if (mHideCallback != null)
            {
                mHideCallback();
                mHideCallback = null;
            }
        }
        
        /// <summary>
        /// Scales the panel to the stage scale first, then centers it using the scaled width and
        /// height.
        /// </summary>
        protected override void Layout()
        {
            base.Layout();
            //
            LayoutUtils.ScaleToStageScale(mAsset_mc);
            //
            mAsset_mc.x = (LayoutUtils.STAGE_W - mAsset_mc.width) * 0.5f;
            mAsset_mc.y = (LayoutUtils.STAGE_H - mAsset_mc.height) * 0.5f;
        }
        
        #region "構築 - 破棄"
        /// <summary>
        /// The background is added before the asset so it sits behind the panel; the banner, title
        /// and rewards then go inside the asset.
        /// </summary>
        private void AddChildren()
        {
            AddBg();
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.LOGIN_BONUS, "SpecialLoginBonusView"));
            //
            AddSpecialBanner();
            AddTitle();
            AddRewards();
        }
        
        private void AddBg()
        {
            mBg_mc = new BackgroundView(0.6f, true);
            this.addChild(mBg_mc);
        }
        private void RemoveBg()
        {
            if (mBg_mc != null)
            {
                mBg_mc.Destroy();
                mBg_mc = null;
            }
        }
        
        private void AddTitle()
        {
            Color     titleColor  = ReversidText.COLOR_SKYBLUE;
            TextFormat titleFormat = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, titleColor, 40, TextFieldAlign.CENTER, false, 1.2f);
            mTitle_txt = ReversidText.CreateField(titleFormat);
            //
            mTitle_txt.width = 830;
            mTitle_txt.x = 90;
            mTitle_txt.y = 300;
            //
            mAsset_mc.addChild(mTitle_txt);
        }
        
        /// <summary>
        /// Subscribes to ImageStoreEvent before asking for the image, so a load that finishes later
        /// still reaches OnImageStore. If GetImage returns null, SetSpecialBannerMaterial does
        /// nothing and the handler waits for the event.
        /// </summary>
        private void AddSpecialBanner()
        {
            if (mSpecialBanner_mc != null)
            {
                return;
            }
            //
            ImageStore iStore = ImageStore.Instance;
            iStore.ImageStoreEvent += OnImageStore;
            //
            String im_url = LoginBonus.BannerURL;
            mSpecialBanner_mc = new Banner(im_url, 0.2f);
            mSpecialBanner_mc.x = 50;
            mSpecialBanner_mc.y = 50;
            //
            mAsset_mc.addChild(mSpecialBanner_mc);
            //
            mSpecialBanner_mc.ShowIndicator(454, 101.5f);
            //
            Material setMat = iStore.GetImage(im_url);
            SetSpecialBannerMaterial(setMat);
        }
        /// <summary>
        /// Unsubscribes from the store before destroying the banner, so OnImageStore is not called
        /// on this view after Destroy.
        /// </summary>
        private void RemoveSpecialBanner()
        {
            ImageStore iStore = ImageStore.Instance;
            iStore.ImageStoreEvent -= OnImageStore;
            //
            if (mSpecialBanner_mc != null)
            {
                mSpecialBanner_mc.Destroy();
                mAsset_mc.removeChild(mSpecialBanner_mc);
                mSpecialBanner_mc = null;
            }
        }

        /// <summary>
        /// Lays out 16 slots, 4 per row; slots past the last reward get a spacer clip, and only the
        /// first 16 rewards are shown. For example i = 5 gives column 1 and row 1, so the slot sits
        /// at x = 218 + 92 = 310 and y = 242 + 365 = 607. With Progress = 2, slots 0 and 1 are END,
        /// slot 2 is ACTIVE and later slots are STILL.
        /// </summary>
        private void AddRewards()
        {
            int count = LoginBonus.Rewards.Count;
            for (int i = 0; i < 4 * 4; ++i)
            {
                int column = Mathf.FloorToInt(i % 4);
                int row = Mathf.FloorToInt(i / 4);
                //
                DisplayObjectContainer view = null;
                if (i < count)
                {
                    ImmutableRewardModel reward = LoginBonus.Rewards[i];
                    //
                    LoginBonusThumbnail inView = new LoginBonusThumbnail(true);
                    view = inView;
                    //
                    bool isActive = LoginBonus.Progress == i;
                    LoginBonusItemStatus status = LoginBonusItemStatus.UNKNOWN;
                    if (LoginBonus.Progress > i)
                    {
                        status = LoginBonusItemStatus.END;
                    }
                    else if (LoginBonus.Progress == i)
                    {
                        status = LoginBonusItemStatus.ACTIVE;
                    }
                    else
                    {
                        status = LoginBonusItemStatus.STILL;
                    }
                    //
                    inView.Update(reward, status);
                    //
                    if (isActive)
                    {
                        mActiveThumb_mc = inView;
                    }
                }
                else
                {
                    view = new DisplayObjectContainer();
                    MovieClip spacer = LinkageSWF.CreateMovieClip(LinkageSWF.LOGIN_BONUS, "Spacer");
                    spacer.y = 20;
                    view.addChild(spacer);
                }
                //
                view.x = column * 218 + 92;
                view.y = row * 242 + 365;
                //
                mAsset_mc.addChild(view);
            }
        }
        #endregion
        
        #region "アニメーション"
        /// <summary>
        /// The panel starts 30 px below its laid-out y and fully transparent. It moves up over 0.4
        /// s while fading in over 0.2 s, and the start sound plays when the fade begins. The
        /// click-to-close listener is only added once the fade has completed, so a tap during the
        /// intro does not close the view.
        /// </summary>
        private void Show()
        {
            float destY = mAsset_mc.y;
            float delay = 0.0f;
            mAsset_mc.alpha = 0.0f;
            mAsset_mc.y += 30.0f;
            MoveTo(mAsset_mc, mAsset_mc.x, destY, 0.4f, delay, false, "easeOutExpo");
            FadeIn(mAsset_mc, 0.2f, delay, false, "linear")
                .OnComplete(() => {
                    if (mActiveThumb_mc != null)
                    {
                        mActiveThumb_mc.Attention();
                    }
                    //
                    addEventListener(MouseEvent.CLICK, (CEvent e) => {
                        Hide();
                    });
                })
                .OnStart(() =>
                    {
                        AudioManager.PlayAudioEvent("sfx_sys001");
                    });
        }
        #endregion
        
        #region "イベントハンドラ"
        /// <summary>
        /// Ignores the call when there is no banner or no material. Otherwise it applies the
        /// material, resizes the banner, and stops listening to the store once a material has been
        /// set.
        /// </summary>
        private void SetSpecialBannerMaterial(Material newMaterial)
        {
            if (mSpecialBanner_mc == null || newMaterial == null)
            {
                return;
            }
            //
            mSpecialBanner_mc.SetMaterial(newMaterial);
            mSpecialBanner_mc.width = SPECIAL_BANNER_SIZE_W;
            mSpecialBanner_mc.height = SPECIAL_BANNER_SIZE_H;
            //
            if (newMaterial != null)
            {
                ImageStore iStore = ImageStore.Instance;
                iStore.ImageStoreEvent -= OnImageStore;
            }
        }
        
        /// <summary>
        /// The store event fires for every URL it loads, so only the event whose URL matches this
        /// bonus's banner is used.
        /// </summary>
        private void OnImageStore(object sender, ImageStoreEventArgs args)
        {
            if (mSpecialBanner_mc == null)
            {
                return;
            }
            //
            if (args.Url == LoginBonus.BannerURL)
            {
                SetSpecialBannerMaterial(args.Mat);
            }
        }
        #endregion
    }
}
