/*
 * Builds the class-match top screen. A scaled page asset holds the plate and an about button
 * inside a vertical scroll view, and a fixed start footer shows the stamina cost. The scale comes
 * from the content width relative to 1024. Construction order matters: AddChildren creates the
 * asset and its children, Layout scales the asset, and AddScrollView then measures the scaled
 * asset and the footer. A clock tick handler watches the half-stamina bonus; once it is gone for
 * the session, the handler unregisters itself and refreshes the footer cost.
 */
using System;
using UnityEngine;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Main.Views.Battle;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Views.PvPBattle
{
    public class ClassMatchTopView : AppDisplayObjectContainer
    {
        private ImmutableClassMatchModel mClassMatchInfo;
        private ImmutableClassMatchBonusModel mClassMatchBonus;
        private float mPaddingTop;
        private float mResizedScale;
        private Rect mContentRect;
        private Action mStartCallback;
        private Action mAboutCallback;
        private UIShiftDownButton mAboutButton;
        private ScrollView mScrollView_mc;
        private ClassMatchPlate mPlate_mc;
        private BattleStartFooterView mFooter_mc;

        public ClassMatchTopView(float paddingTop, Rect contentRect, ImmutableClassMatchModel classMatchInfo, ImmutableClassMatchBonusModel classMatchBonus,
            Action selectedCallback, Action aboutCallback)
        {
            mPaddingTop = paddingTop;
            mContentRect = contentRect;
            // For example, a content width of 768 gives a scale of 0.75.
            mResizedScale = mContentRect.width / 1024f;
            mClassMatchInfo = classMatchInfo;
            mClassMatchBonus = classMatchBonus;
            mStartCallback = selectedCallback;
            mAboutCallback = aboutCallback;
            AddChildren();
            Layout();
            // Must come after Layout, since it sizes the scroll content from the scaled asset.
            AddScrollView();

            APIClock.Instance.RegisterTickEvent(OnTick);
        }

        public override void Destroy()
        {
            // Needed here as well, because OnTick removes itself only after the bonus ends.
            APIClock.Instance.UnregisterTickEvent(OnTick);

            mPlate_mc.Destroy();
            mScrollView_mc.Destroy();
            mAboutButton.Destroy();
            base.Destroy();
        }

        public void UpdateRequiredStamina(int newStamina)
        {
            mFooter_mc.UpdateStamina(newStamina);
        }

        protected override void Layout()
        {
            base.Layout();
            Scale(mAsset_mc, mResizedScale);
        }

        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.PVP_BATTLE, "ClassMatchTopView_Ver_2"));
            AddFooter();
            InitAboutButton();
            InitPlate();
        }

        private void AddFooter()
        {
            mFooter_mc = new BattleStartFooterView(mClassMatchBonus.GetRequiredStamina(), NavigationBarStyle.BLUE, delegate
            {
                mStartCallback.Invoke();
            });
            // Added directly to this view, not to the scroll view, so the footer does not scroll.
            addChild(mFooter_mc);
            if (LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.CLASSMATCH))
            {
                mFooter_mc.ShowLiliaIcon();
            }
        }

        private void AddScrollView()
        {
            float viewScrollX = mContentRect.y;
            float viewScrollWidth = LayoutUtils.STAGE_W;
            // The visible scroll height leaves room for the footer below it.
            float viewScrollHeight = mContentRect.height - mFooter_mc.height;
            // A nonzero paddingTop becomes the top inset plus 10 scaled units; otherwise the inset
            // is 60 scaled units. At scale 0.75, padding 0 gives 45 and padding 100 gives 107.5.
            float contentTopPasting = mPaddingTop != 0 ? mPaddingTop + 10 * mResizedScale : 60 * mResizedScale;
            // Centers the page asset horizontally across the stage width.
            mAsset_mc.x = (viewScrollWidth - mAsset_mc.width) * 0.5f;
            mScrollView_mc = new ScrollView(viewScrollWidth, viewScrollHeight, contentTopPasting, 0f, 0f);
            mScrollView_mc.AddItem(mAsset_mc);
            // The content height is the asset height plus a 20-unit margin scaled by the asset's
            // scale.
            mScrollView_mc.ContentSize = new Vector2(viewScrollWidth, mAsset_mc.height + 20f * mAsset_mc.scaleX);
            mScrollView_mc.ScrollBarHidden = true;
            // Index 0 keeps the scroll view behind the footer.
            addChildAt(mScrollView_mc, 0);
            // The view width equals STAGE_W, so this resolves to x = 0.
            mScrollView_mc.x = (LayoutUtils.STAGE_W - viewScrollWidth) * 0.5f;
            mScrollView_mc.y = viewScrollX;
        }

        private void InitAboutButton()
        {
            var aboutBtn_mc = AsMovieClip(mAsset_mc, "about_btn");
            aboutBtn_mc.y += 20f;
            mAboutButton = new UIShiftDownButton(aboutBtn_mc, delegate(UIButton sender) { mAboutCallback.Invoke(); }, null);
        }

        private void InitPlate()
        {
            var plate_mc = AsMovieClip(mAsset_mc, "plate_mc");
            mPlate_mc = new ClassMatchPlate(plate_mc);
            mAsset_mc.addChild(mPlate_mc);
            // The win and battle counts come from the current user, not from the class-match
            // model.
            mPlate_mc.SetPlate(UserManager.Instance.User.BattleWonCount, UserManager.Instance.User.BattleCount, mClassMatchInfo);
        }

        private void OnTick(object sender, APIClockEventArgs args)
        {
            // Checked on every tick. After the bonus is gone the handler is removed, so the footer
            // is updated only once.
            var halfStaminaExistsInSession = mClassMatchBonus.ExistHalfStaminaBonusInSession();
            if (!halfStaminaExistsInSession)
            {
                APIClock.Instance.UnregisterTickEvent(OnTick);
                mFooter_mc.UpdateStamina(mClassMatchBonus.GetRequiredStamina());
            }
        }
    }
}
