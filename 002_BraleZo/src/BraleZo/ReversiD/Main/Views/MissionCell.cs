/*
 * Displays one mission as a table cell: its description, a progress bar with a count/target label,
 * a reward thumbnail, a change button, a mission button whose frame encodes the status, cleared
 * and complete stamps, a "new" badge, and an optional footer with remaining time and event period.
 * The constructor builds every child once from the MISSION clip, and Update then rewrites them for
 * a given mission and time, so cells can be recycled. Three callbacks leave the cell: the base
 * selection callback from the mission button, mCardCallback from the reward thumbnail, and
 * mChangeCallback from the change button. Description and footer texts are borrowed from TTFCache
 * and handed back on Destroy.
 */
using System;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using pumpkin.swf;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Controllers;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Models;
using EVT=pumpkin.events.Event;

namespace BraleZo.ReversiD.Main.Views
{
	public class MissionCell : AbstractCell
    {
        public static readonly Rect CELL_RECT;
        public static readonly Rect CELL_RECT_WITHOUT_FOOTER;
        
        private UnityTTFBitmapTextField mDesc_txt;
        private UnityTTFBitmapTextField mRestTime_txt;
        private UnityTTFBitmapTextField mDuration_txt;
        protected BitmapFontDisplay       mProgress_txt;

        public IMission   Mission {get; private set;}

        private Action<ITableCell> mCardCallback;
        private Action<ITableCell> mChangeCallback;

        private UIShiftDownButton mChangeButton;
        private UIShiftDownButton mMissionButton;

        private MovieClip mFooter_mc;
        private MovieClip mProgressBar_mc;

        private RewardThumbnail mReward_mc;
        private MovieClip       mChange_btn;
        private MovieClip       mMission_btn;
        private MovieClip       mClear_mc;
        private MovieClip       mComplete_mc;
        private NewIcon         mNew_mc;

        /// <summary>
        /// When false, Update grays out the asset and forces the mission button to its inactive
        /// frame.
        /// </summary>
        private bool mSelectable = true;

        public MissionCell(Action<ITableCell> selecteCallback, Action<ITableCell> cardSelectCallback, Action<ITableCell> changeSelectCallback) : base(selecteCallback)
        {
            mCardCallback   = cardSelectCallback;
            mChangeCallback = changeSelectCallback;

            AddChildren();
        }

        /// <summary>
        /// Measures a probe cell twice, once with the footer shown and once hidden, so tables can
        /// size rows for missions with and without an end time; the probe is then destroyed.
        /// </summary>
        static MissionCell()
        {
            MissionCell background = new MissionCell(null, null, null);
            CELL_RECT = new Rect(0.0f, 0.0f, background.width, background.height);
            background.mFooter_mc.visible = false;
            CELL_RECT_WITHOUT_FOOTER = new Rect(0.0f, 0.0f, background.width, background.height);
            background.Destroy();
        }

        /// <summary>
        /// Text fields go back to TTFCache, the new badge is destroyed rather than hidden, and the
        /// buttons are released before the children are detached and the base cleanup runs.
        /// </summary>
        public override void Destroy ()
        {
            RemoveProgress();
            RemoveReward();
            RemoveDescription();
            RemoveDuration();
            RemoveRestTime();
            RemoveNew(true);
            DestroyButtons();
            this.removeAllChildren();
            base.Destroy();
        }

        public void Update(double now, bool isSelectable, bool isChangeable, IMission mission)
        {
            Mission      = mission;
            mSelectable = isSelectable;
                   
            mDesc_txt.text = Mission.Description;

            // The bar width is Count over ClearCount capped at 1. For example, 3 of 5 gives scaleX
            // 0.6, while 7 of 5 gives 1.0 and the label still shows the raw 7/5.
            var ratio = (Single)Mission.Count / (Single)Mission.ClearCount;
            mProgressBar_mc.scaleX = Mathf.Min(1.0f, ratio);
            mProgress_txt.String   = Mission.Count + "/" +  Mission.ClearCount;

            mReward_mc.Update(Mission.Reward);

            mChange_btn.visible  = isChangeable;
            
            // The footer appears only for missions with a positive ToTime; otherwise its texts
            // keep their last values but stay hidden.
            mFooter_mc.visible   = (Mission.ToTime > 0);
            if (mFooter_mc.visible)
            {
                mRestTime_txt.text   = DateTimeUtils.RestTime(now, Mission.ToTime);
                mDuration_txt.text   = DateTimeUtils.CreateDurationText(Mission.ToTime, "開催期間");
            }

            // Each status sets the mission button frame: 2 for progress, 3 for achieved, and 1 for
            // complete or any other value. Frame 1 is the inactive state checked below.
            switch(mission.Status)
            {
            case MissionStatus.PROGRESS : ShowProgressStatus(); break;
            case MissionStatus.ACHIEVE  : ShowAchieveStatus();  break;
            case MissionStatus.COMPLETE : ShowCompleteStatus(); break;
            default                     : ShowInvalidStatus();  break;
            }

            // A non-selectable mission is tinted gray and its button is forced to frame 1,
            // overriding the status frame. The button is enabled exactly when the final frame is
            // not 1.
            mAsset_mc.colorTransform = (!mSelectable) ? Color.gray : Color.white;

            if (!mSelectable) mMission_btn.gotoAndStop(1);

            mMissionButton.Enabled = !(mMission_btn.currentFrame == 1);
		
			// The badge shows only for new missions that can be selected; otherwise it is hidden
			// but kept for reuse.
			if (mSelectable && mission.IsNew) AddNew ();
			else RemoveNew ();
        }

        /// <summary>
        /// InitReferences must run first, because the buttons, the progress label and the footer
        /// texts all attach to clips it looks up.
        /// </summary>
        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MISSION, "MissionCell"));
            InitReferences();
            InitButtons();
            AddProgress();
            AddReward();
            AddDescription();
            AddRestTime();
            AddDuration();
        }

        private void ShowProgressStatus()
        {
            mMission_btn.gotoAndStop(2);
            RemoveClear();
            RemoveComplete();
            // A mission in progress with no Link, or one flagged IsCompleteMission, drops back to
            // frame 1 and so ends up with a disabled button.
            if (Mission.Link == null  || Mission.IsCompleteMission) mMission_btn.gotoAndStop(1);
        }

        private void ShowAchieveStatus()
        {
            mMission_btn.gotoAndStop(3);
            AddClear();
            RemoveComplete();
        }

        private void ShowCompleteStatus()
        {
            mMission_btn.gotoAndStop(1);
            AddComplete();
            AddClear();
        }

        private void ShowInvalidStatus()
        {
            mMission_btn.gotoAndStop(1);
            RemoveClear();
            RemoveClear();
            mChange_btn.visible = false;
        }
        
        private void InitReferences()
        {
            mFooter_mc      = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "footer_mc");
            mProgressBar_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "progressBar_mc");
            mChange_btn     = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "change_btn");
            mMission_btn    = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "mission_btn");
            // mission_btn is stopped so it holds a fixed frame until a status picks one.
            mMission_btn.stop();
        }

        private void InitButtons()
        {
            // The change button hands this cell to mChangeCallback, while the mission button goes
            // through SelectPositive to the base selection callback.
            mChangeButton  = new UIShiftDownButton(mChange_btn,  sender => mChangeCallback(this));
            mMissionButton = new UIShiftDownButton(mMission_btn, sender => SelectPositive());
            mMissionButton.DisabledColor = Color.white;
        }

        private void DestroyButtons()
        {
            if (null != mChangeButton)  { mChangeButton.Destroy();  mChangeButton = null;  }
            if (null != mMissionButton) { mMissionButton.Destroy(); mMissionButton = null; }
        }

        private void AddReward()
        {
            // Tapping the reward thumbnail passes this cell to mCardCallback.
            mReward_mc = new RewardThumbnail(true, false, false, () => mCardCallback(this));
            mReward_mc.x = 48.0f;
            mReward_mc.y = 0.0f;
            mAsset_mc.addChild(mReward_mc);
        }

        private void RemoveReward()
        {
            if (null == mReward_mc) return;

            mReward_mc.Destroy();
            mAsset_mc.removeChild(mReward_mc);
            mReward_mc = null;
        }

        private void AddProgress()
        {
			// The label is centred on the bar's middle as measured here, before Update scales the
			// bar, so it stays put whatever the progress.
			mProgress_txt = BitmapFontDisplay.Create(LinkageSWF.COMMON_SKILL_ICON, NumberStyle.WHITE84B, Align.CENTER, 1.0f);
            mAsset_mc.addChild(mProgress_txt);
            mProgress_txt.x     = mProgressBar_mc.x + mProgressBar_mc.width * 0.5f;
            mProgress_txt.y     = mProgressBar_mc.y - 5.0f;
            mProgress_txt.Size  = 40.0f;
        }

        private void RemoveProgress()
        {
            if (null == mProgress_txt) return;

            mProgress_txt.Destroy();
            mProgress_txt = null;
        }

        /// <summary>
        /// Stamp clips are created on first use and afterwards only shown or hidden, so switching
        /// statuses never rebuilds them.
        /// </summary>
        private void AddClear()
        {
            if (null == mClear_mc)
            {
                mClear_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MISSION, "MissionCell_StatusCleared");
                mAsset_mc.addChild(mClear_mc);
                mClear_mc.x = 488.0f;
                mClear_mc.y = 95.0f;
            }
            mClear_mc.visible = true;
        }

        private void RemoveClear()
        {
            if (null == mClear_mc) return;
            mClear_mc.visible = false;
        }

        private void AddComplete()
        {
            if (null == mComplete_mc)
            {
                mComplete_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MISSION, "MissionCell_StatusComplete");
                // The complete stamp is added to the cell itself rather than to mAsset_mc, so it
                // is not a child of the clip whose colorTransform Update sets.
                this.addChild(mComplete_mc);
                mComplete_mc.x = 782.0f;
                mComplete_mc.y = 119.0f;
            }
            mComplete_mc.visible = true;
        }

        private void RemoveComplete()
        {
            if (null == mComplete_mc) return;
            mComplete_mc.visible = false;
        }

        private void AddNew()
        {
            if (null == mNew_mc)
            {
                mNew_mc = new NewIcon(NewIconType.CELL, true);
                mAsset_mc.addChild(mNew_mc);
				this.Scale (mNew_mc, 0.8f);
                mNew_mc.x = 665.0f;
				mNew_mc.y = -5.0f; 
            }
            mNew_mc.visible = true;
        }
		
        /// <summary>
        /// Normal updates only hide the badge. isDestroy is true only from Destroy, which also
        /// frees the badge.
        /// </summary>
        private void RemoveNew(bool isDestroy = false)
        {
            if (null == mNew_mc) return;
            
			mNew_mc.visible = false;
			if (isDestroy)
			{
				mNew_mc.Destroy();
				mNew_mc = null;
			}
        }

        private void AddDescription()
        {
            if (null != mDesc_txt) return;

            TextFormat format = null;
            // A format is built only when the MISSION_CELL cache has no spare field; when a cached
            // field exists, Get is passed null.
            if (TTFCache.Empty(TTFCacheKey.MISSION_CELL))
            {
                format = ReversidText.CreateFormat(
                                ReversidText.FONT_MINCYO, 
                                ReversidText.COLOR_BROWN_DARK, 
                                30,
                                pumpkin.text.TextFieldAlign.LEFT,
                                true,
                                1.25f);
            }

            mDesc_txt = TTFCache.Get(TTFCacheKey.MISSION_CELL, format);
            mAsset_mc.addChild(mDesc_txt);
            mDesc_txt.width  = 461.0f;
            mDesc_txt.height = 250.0f;
            mDesc_txt.x      = 265.0f;
            mDesc_txt.y      = 24.0f;
        }

        private void RemoveDescription()
        {
            if (null == mDesc_txt) return;
            mAsset_mc.removeChild(mDesc_txt);
            // The field goes back to TTFCache for another cell instead of being destroyed.
            TTFCache.Cache(mDesc_txt);
            mDesc_txt = null;
        }

        private void AddRestTime()
        {
            if (null != mRestTime_txt) return;
            
            mRestTime_txt    = CreateRestTimeText();
            // Shifted 10 to the left of the position the helper set.
            mRestTime_txt.x -= 10;
            mRestTime_txt.y  = 4.0f;
            mFooter_mc.addChild(mRestTime_txt);
        }

        private void RemoveRestTime()
        {
            if (null == mRestTime_txt) return;

            TTFCache.Cache(mRestTime_txt);
            mFooter_mc.removeChild(mRestTime_txt);
            mRestTime_txt = null;
        }

        private void AddDuration()
        {
            if (null != mDuration_txt) return;
            mDuration_txt = CreateMessageText(ReversidText.COLOR_BROWN_ULTRA_LIGHT);
            mDuration_txt.y = 4.0f;
            mFooter_mc.addChild(mDuration_txt);
        }

        private void RemoveDuration()
        {
            if (null == mDuration_txt) return;

            TTFCache.Cache(mDuration_txt);
            mFooter_mc.removeChild(mDuration_txt);
            mDuration_txt = null;
        }
	}
}
