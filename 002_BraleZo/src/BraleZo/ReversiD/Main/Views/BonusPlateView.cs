/*
 * Plate below the navigation bar that cycles through a list of bonuses. Each Update shows one
 * bonus's description followed by the time left until its ToTime, slides and fades the text in
 * when it changed, then schedules the next Update 4 seconds later through a Routine2 coroutine.
 * The index wraps to the start of the list. A null or empty list hides the plate and ends the
 * cycle. Destroy hands the text field back to TTFCache and stops the coroutine.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.text;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    public class BonusPlateView : AppDisplayObjectContainer
    {
        /// <summary>
        /// Height of the plate at scale 1. BaseHeight multiplies it by the asset's scaleX, which
        /// Layout sets.
        /// </summary>
        private const float PSD_HEIGHT = 104;
        private const float DESC_X = 48;
        /// <summary>
        /// Seconds each bonus stays on screen before the next Update.
        /// </summary>
        private const float ROTATION_INTERVAL = 4;

        private List<IBonus> mBonusList;
        private pumpkin.swf.UnityTTFBitmapTextField mDesc_txt;
        private Routine2 mRotationTask;
        /// <summary>
        /// Index of the next bonus to show. It is reset to 0 once it reaches the list's count.
        /// </summary>
        private int mIndex;

        public float BaseHeight { get { return PSD_HEIGHT * mAsset_mc.scaleX; } }

        public BonusPlateView(List<IBonus> bonusList)
        {
            // The caller's list object is kept, so later changes to it are seen on the next tick.
            mBonusList = bonusList;
            AddChildren();
            Layout();
            // Starts the rotation immediately from the constructor.
            Update();
        }

        public override void Destroy()
        {
            if (mDesc_txt != null)
            {
                // The field goes back to the cache instead of being destroyed, and is nulled so it
                // is never returned twice.
                TTFCache.Cache(mDesc_txt);
                mDesc_txt = null;
            }
            StopRotation();
            mBonusList = null;
            base.Destroy();
        }

        protected override void Layout()
        {
            base.Layout();
            var rect = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;
            // Scales the asset by the rect's width over 1024, then centres it. For a rect 2048
            // wide with a scaled asset 1800 wide, x = rect.x + 124. The y value overlaps the
            // navigation bar by 1 px.
            Scale(mAsset_mc, rect.width / 1024);
            x = rect.x + (rect.width - mAsset_mc.width) * 0.5f;
            y = LayoutUtils.NAV_BAR_H - 1;
        }

        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "BonusPlate"));
            AddDescText();
        }

        private void AddDescText()
        {
            var format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_YELLOW_BASIC, 30, TextFieldAlign.LEFT, false, 1.2f);
            mDesc_txt = TTFCache.Get(TTFCacheKey.BONUS_PLATE_TEXT, format);
            mDesc_txt.width = mAsset_mc.width;
            mDesc_txt.x = DESC_X;
            mDesc_txt.y = 27;
            mAsset_mc.addChild(mDesc_txt);
        }

        private void Update()
        {
            StopRotation();
            // Once the list is empty the plate stays hidden. Update is only reached again from
            // Wait, which is not scheduled on this path.
            if (mBonusList == null || mBonusList.Count == 0)
            {
                visible = false;
                return;
            }
            // Wraps to the first bonus. This also covers a list that shrank between ticks.
            if (mIndex >= mBonusList.Count)
            {
                mIndex = 0;
            }
            var bonus = mBonusList[mIndex];
            var restTime = DateTimeUtils.RestTime(APIClock.Instance.Now, bonus.ToTime, false);
            var desc = bonus.Description + " " + restTime;
            // The animation plays only when the text differs. With a single bonus it replays only
            // when the remaining-time string changes.
            if (desc != mDesc_txt.text)
            {
                // The text starts 30 px to the right, slides back to DESC_X over 0.3 s with an
                // ease-out, and fades in over 0.2 s.
                mDesc_txt.x = DESC_X + 30;
                MoveTo(mDesc_txt, DESC_X, mDesc_txt.y, 0.3f, 0, false, "easeOutExpo");
                FadeIn(mDesc_txt, 0.2f, 0, false);
                mDesc_txt.text = desc;
            }
            ++mIndex;
            Wait();
        }

        private void Wait()
        {
            StopRotation();
            // The previous task is stopped first, then this runs a 4-second wait followed by
            // Update. Update calls Wait again, which keeps the loop going.
            mRotationTask = Routine2.Serial(
                Routine2.Wait(ROTATION_INTERVAL),
                Routine2.Func(() => Update())
            );
            UnityUtils.StartCoroutine(mRotationTask);
        }

        private void StopRotation()
        {
            UnityUtils.StopCoroutine(mRotationTask);
        }
    }
}
