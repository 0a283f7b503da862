/*
 * Builds the header of the versus-player top screen. It has a practice battle button and a class
 * match button, and the class match button shows the season name and a rotating message. During
 * the season's totalization period that message uses the totalize end time, a prefix and a fixed
 * rest-time label instead of the battle end time. A campaign balloon is added only for a non-empty
 * message list, and it pushes the header asset down by 84. Update must be called regularly to
 * animate the rotating texts.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using System;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Views
{
    public class VsPlayerClassMatchButtonView : AppDisplayObjectContainer
    {
        public VsPlayerClassMatchButtonView(MovieClip asset, double now, ISeasonReport seasonReport, ImmutableBonusListModel bonusList) : base (asset)
        {
            AddChildren(now, seasonReport, bonusList);
            Layout();
        }

        public override void Destroy()
        {
            if (mMessage_mc != null)
            {
                mMessage_mc.Destroy();
                mMessage_mc = null;
            }

            base.Destroy();
        }

        public void Update()
        {
            // Each call advances the rotating message. There is no null guard, so this must not
            // run after Destroy.
            mMessage_mc.AnimateNextMessage();
        }

        private void AddChildren(double now, ISeasonReport seasonReport, ImmutableBonusListModel bonusList)
        {
            // The totalization state is checked once, against the `now` given at construction. The
            // view does not switch modes later.
            bool duringTotalizationPeriod = seasonReport.IsTotalization(now);

            BitmapFontDisplay seasonLabelText = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.YELLOW100i, Align.LEFT, 1f);
            seasonLabelText.String = seasonReport.DisplaySeasonName;
            seasonLabelText.Size = 36f;
            seasonLabelText.x = 463f;
            seasonLabelText.y = 141f;
            mAsset_mc.addChild(seasonLabelText);

            // The message view is as wide as the button asset and starts at x 0, so it spans the
            // whole button.
            mMessage_mc = new RotationMessageDurationView (null, 0f, mAsset_mc.width);
            mMessage_mc.y = 200f;

            // The prefix is set before Update is given the end time.
            if (duringTotalizationPeriod) {
                mMessage_mc.ToTimePrefix = "集計期間";        
            }
            // For example, during totalization the end time passed is SeasonTotalizeToTime;
            // otherwise it is SeasonBattleToTime.
            mMessage_mc.Update(ColorUtils.HexToColor(0xFFD740), duringTotalizationPeriod ? seasonReport.SeasonTotalizeToTime : seasonReport.SeasonBattleToTime, bonusList);

            if (duringTotalizationPeriod)
            {
                // Set after Update, this gives a fixed label as the rest time while totalizing.
                mMessage_mc.SetRestTime ("集計中");
            }
            
            mAsset_mc.addChild(mMessage_mc);
        }

        private RotationMessageDurationView mMessage_mc;
    }

    public class VsPlayerTopViewHeader : AbstractVsTopView {
        private Action mPracticeBattleCallback;
        private Action mClassMatchCallback;

        private UIShiftDownButton mPracticeBattleButton;
        private UIShiftDownButton mClassMatchButton;
        private VsPlayerClassMatchButtonView mClassMatch_btn;
        private RotationMessageListView mPvPCampaignBalloon_mc;

        public VsPlayerTopViewHeader(double now, ISeasonReport classMatchSeason, ImmutableBonusListModel classMatchBonusList, List<string> pvpCampaignMessageList, Action practiceBattleCallback, Action classMatchCallback)
        {
            mPracticeBattleCallback = practiceBattleCallback;
            mClassMatchCallback = classMatchCallback;

            AddChildren(now, classMatchSeason, classMatchBonusList, pvpCampaignMessageList);
            RegisterMenuHighlightEvent();
        }

        public override void Destroy()
        {
            // Each child is null-checked on its own, since the balloon may never exist. The class
            // match view is destroyed here before the button that wraps it.
            if (mClassMatch_btn != null)
            {
                mClassMatch_btn.Destroy();
                mClassMatch_btn = null;
            }

            if (mClassMatchButton != null)
            {
                mClassMatchButton.Destroy();
                mClassMatchButton = null;
            }

            if (mPracticeBattleButton != null)
            {
                mPracticeBattleButton.Destroy();
                mPracticeBattleButton = null;
            }

            if (mPvPCampaignBalloon_mc != null)
            {
                mPvPCampaignBalloon_mc.Destroy();
                mPvPCampaignBalloon_mc = null;
            }

            base.Destroy();
        }

        public void Update()
        {
            // The class match view always exists after construction. The balloon is optional, so
            // only it needs a check.
            mClassMatch_btn.Update();

            if (mPvPCampaignBalloon_mc != null) {
                mPvPCampaignBalloon_mc.AnimateNextMessage();
            } 
        }

        /// <summary>
        /// True only when the constructor received a non-null, non-empty campaign message list.
        /// </summary>
        public bool IsDisplayCampainBaloon()
        {
            return (mPvPCampaignBalloon_mc != null);
        }

        protected override void Layout()
        {
            base.Layout();
        }

        protected override void CheckMenuHighlights()
        {
            UpdateHighlightButtonAt(mClassMatchButton, MenuHighlightScheduler.PvPClassMatchEnabled);
            UpdateHighlightButtonAt(mPracticeBattleButton, MenuHighlightScheduler.PvPPracticeBattleEnabled);
        }

        private void AddChildren(double now, ISeasonReport classMatchSeason, ImmutableBonusListModel classMatchBonusList, List<string> pvpCampaignMessageList)
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.VS_TOP, typeof(VsPlayerTopViewHeader).Name));

            // A 528-tall frame inserted at index 0 sits behind the buttons added afterwards.
            StitchedFrameView stitchedFrame = new StitchedFrameView (528f,
                ColorUtils.HexToColor(0x890F0F),
                StitchedFrameView.WidthType.FULL);
            mAsset_mc.addChildAt(stitchedFrame, 0);

            MovieClip practiceButtonAssetMC = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "practice_btn");
            // The lambda reads the callback field at press time.
            mPracticeBattleButton = UIShiftDownButton.Create(practiceButtonAssetMC, sender => mPracticeBattleCallback(), null);

            MovieClip classMatchButtonAssetMC = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "classMatch_btn");
            mClassMatch_btn = new VsPlayerClassMatchButtonView(classMatchButtonAssetMC, now, classMatchSeason, classMatchBonusList);
            mAsset_mc.addChild(mClassMatch_btn);
            mClassMatchButton = UIShiftDownButton.Create(mClassMatch_btn, sender => mClassMatchCallback(), null);

            AddPvPCampaignBalloon(pvpCampaignMessageList);

            // At most one Lilia icon is added. Quick battle takes precedence, so the class match
            // icon appears only when the quick battle icon is not required.
            if (LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.QUICK_BATTLE))
            {
                AddLiliaIconToButton (mPracticeBattleButton.Asset, 32f);
            }
            else if (LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.CLASSMATCH))
            {
                AddLiliaIconToButton (mClassMatchButton.Asset, 37f);
            }
        }

        private void AddPvPCampaignBalloon(List<string> pvpCampaignMessageList) {
            // A null or empty list leaves the balloon field null and mAsset_mc at its original y.
            if (pvpCampaignMessageList != null && pvpCampaignMessageList.Count > 0) {
                mPvPCampaignBalloon_mc = RotationMessageListView.CreateCampaignBalloon();
                // The balloon is added to this container rather than to mAsset_mc. Moving the
                // asset to y 84 therefore shifts the buttons below the balloon while the balloon
                // itself stays put.
                addChild(mPvPCampaignBalloon_mc);
                mPvPCampaignBalloon_mc.x = 0f;
                mPvPCampaignBalloon_mc.Update(pvpCampaignMessageList);

                mAsset_mc.y = 84f;
            }
        }
    }
}
