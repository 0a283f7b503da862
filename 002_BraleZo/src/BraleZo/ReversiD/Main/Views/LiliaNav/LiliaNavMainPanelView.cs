/*
 * Shows the main Lilia navigation panel with one mission entry per status bit and animates
 * progress on it. The constructor loads the panel clip, wraps six named child clips as mission
 * views keyed by their bit, and adds the OK button. Each show path first sets every mission to
 * completed or uncompleted from LiliaNavHelper, and the active mission is highlighted only after
 * the panel's show tween (or a mission's badge animation) finishes. The all-completed path then
 * adds a banner whose Twitter button logs the visit and opens a URL from static data.
 */
using pumpkin.display;
using System;
using System.Collections.Generic;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Logger;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views.LiliaNav
{
    public class LiliaNavMainPanelView : AbstractLiliaNavPanelView
    {
        /// <summary>
        /// Filled by AddMissionViews and set to null by DestroyMissions, so any mission lookup
        /// after Destroy would fail.
        /// </summary>
        private Dictionary<LiliaStatusBit, LiliaNavMainPanelViewMission> mMissions;
        /// <summary>
        /// Created only when the all-completed banner is added; it stays null otherwise, which is
        /// why Destroy checks it.
        /// </summary>
        private UIShiftDownButton mTwitterButton;

        public LiliaNavMainPanelView(Action okCallback) : base(okCallback)
        {
            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            DestroyMissions();

            if (mTwitterButton != null)
            {
                mTwitterButton.Destroy();
                mTwitterButton = null;
            }

            base.Destroy();
        }

        public void ShowNormal()
        {
            // The highlight waits for the show tween to complete, while CheckAllMissions below
            // runs as soon as Show() returns, so completion frames are in place before the
            // highlight is applied.
            Show().OnComplete(() => {
                HighlightActiveMission();
            });
            CheckAllMissions();
        }

        public void ShowWhenCompletedAt(LiliaStatusBit completedBit, Action endCallback = null)
        {
            CheckAllMissions();

            // The indexer throws KeyNotFoundException for a bit not registered in AddMissionViews,
            // such as UNKNOWN.
            var targetMission_mc = mMissions[completedBit];
            // CheckAllMissions has just marked this bit completed; resetting it to the uncompleted
            // frame lets StartCompleteAnimation replay the change once the panel is visible.
            targetMission_mc.Uncomplete();

            Show().OnComplete(() => {
                // Both the highlight and endCallback wait until this mission's badge animation has
                // ended.
                targetMission_mc.StartCompleteAnimation(() => {
                    HighlightActiveMission();
                    if (endCallback != null) endCallback();
                });
            });
        }

        public void ShowWhenAllCompleted(LiliaStatusBit completedBit)
        {
            // The all-complete banner appears only after the single mission's completion animation
            // ends.
            ShowWhenCompletedAt(completedBit, () => {
                StartAllCompleteAnimation();                
            });
        }

        protected override void Layout()
        {
            base.Layout();
        }

        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_LILIA_NAV, "LiliaNavMainPanelView"));
            AddMissionViews();
            AddOKButton();
        }

        private void AddMissionViews()
        {
            mMissions = new Dictionary<LiliaStatusBit, LiliaNavMainPanelViewMission>();
            AddMissionView(LiliaStatusBit.LILIA_GACHA,      "gacha_btn");
            AddMissionView(LiliaStatusBit.QUICK_BATTLE,      "quickBattle_btn");
            AddMissionView(LiliaStatusBit.QUEST,            "quest_btn");
            AddMissionView(LiliaStatusBit.POWER_UP,         "powerUp_btn");
            AddMissionView(LiliaStatusBit.DAIRY_COLOSSEUM,  "colosseum_btn");
            AddMissionView(LiliaStatusBit.CLASSMATCH,       "classMatch_btn");
        }

        /// <summary>
        /// The child clip is found by instance name inside the panel asset; registering the same
        /// bit twice would replace the dictionary entry.
        /// </summary>
        private LiliaNavMainPanelViewMission AddMissionView(LiliaStatusBit bit, string name)
        {
            var tMovie_mc = AsMovieClip(mAsset_mc, name);
            var tView = new LiliaNavMainPanelViewMission(tMovie_mc, bit);
            mAsset_mc.addChild(tView);

            mMissions[bit] = tView;
            
            return tView;
        }

        /// <summary>
        /// Complete shows frame 3 and Uncomplete frame 1, so this overwrites any highlighted frame
        /// 2 left by an earlier highlight.
        /// </summary>
        private void CheckAllMissions()
        {
            foreach (var bit in mMissions.Keys)
            {
                CheckMissionAt(bit);
            }
        }

        private void CheckMissionAt(LiliaStatusBit bit)
        {
            var targetMission = mMissions[bit];
            var isCompletedAt = LiliaNavHelper.IsCompletedAt(bit);
            if (isCompletedAt)
            {
                targetMission.Complete();
            }
            else
            {
                targetMission.Uncomplete();
            }
        }

        private void HighlightActiveMission()
        {
            var bit = LiliaNavHelper.GetCurrentActiveBit();
            // UNKNOWN means there is no active mission; any other bit missing from mMissions would
            // throw.
            if (bit == LiliaStatusBit.UNKNOWN) return;
            var tMission = mMissions[bit];
            tMission.Highlight();
        }

        private void DestroyMissions()
        {
            if (mMissions == null) return;

            foreach (var tView in mMissions.Values)
            {
                tView.Destroy();
            }
            mMissions = null;
        }

        private void StartAllCompleteAnimation()
        {
            AddMissionAllCompletedView();
        }

        private void AddMissionAllCompletedView()
        {
            // The banner is placed at y 280 and kept invisible, then tweened up to y 250 (30
            // units) with easeOutExpo; it becomes visible and plays its sound only when that tween
            // starts.
            var tMovie_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_LILIA_NAV, "MissionAllCompleted");
            mAsset_mc.addChild(tMovie_mc);

            tMovie_mc.x = 15;
            tMovie_mc.y = 280;
            tMovie_mc.visible = false;

            MoveTo( tMovie_mc,
                    tMovie_mc.x, 250, 
                    0.3f, 0.3f, 
                    transition: "easeOutExpo")
                .OnStart( ()=> {
                    tMovie_mc.visible = true;
                    AudioManager.PlayAudioEvent("sfx_sys069_s");
                });

            // The button clip lives inside the banner; keeping the wrapper in mTwitterButton lets
            // Destroy release it.
            var tTwitter_mc = AsMovieClip(tMovie_mc, "twitter_btn");
            mTwitterButton = new UIShiftDownButton(tTwitter_mc, (sender) => {
                SelectTwitter();
            });
        }
        
        private void SelectTwitter(){
            // The page view is logged before the URL is handed to Application.OpenURL.
            var url = StaticData.Instance.TwitterURL;
            WebPageViewLogger.SendIfPossible("lilia_nav", url);
            Application.OpenURL(url);
        }
    }
}
