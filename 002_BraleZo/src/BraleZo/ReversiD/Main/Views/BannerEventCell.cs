/*
 * Banner cell for an event battle area. It shows an event banner image, a frame chosen by event
 * type, the remaining time and a message line. The message rotates through the area's bonus
 * entries when it has any. Cells are filled through Update(ImmutableBattleAreaModel), and
 * ExistMultiMessages and the message methods read EventArea, so they are only valid after that
 * call. A static constructor builds one throwaway instance to record the cell size in CELL_RECT.
 */
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    public class BannerEventCell : BannerBasicCell
    {
        public BannerEventCell(Action<ITableCell> selectedCallback = null)
            : base(selectedCallback)
        {
            AddChildren();
            InitButton();
        }

        public override void Destroy()
        {
            RemoveEventBanner();
            base.Destroy();
        }

        public ImmutableBattleAreaModel EventArea { get; private set; }

        /// <summary>
        /// Cells of this type are filled from an area, not a banner model. This overload only logs
        /// an error and changes nothing.
        /// </summary>
        public override void Update(ImmutableBannerModel banner)
        {
            Debug.LogError("Bad method call.\n");
        }

        public void Update(ImmutableBattleAreaModel area)
        {
            mMessageIndex = 0;
            var oldArea = EventArea;
            EventArea = area;

            var eventBattleType = EventArea.EventType;

            // Cup colosseum areas use the CP frame whatever their own event type is. The frame
            // number is the enum value cast to int.
            if (EventArea.IsCupColosseum)
            {
                eventBattleType = EventBattleType.CP;
            }

            var eventBannerFrame = (int)eventBattleType;
            mFrame_mc.gotoAndStop(eventBannerFrame);

            mEventBanner_mc.Update(EventBattleHelper.GetBannerBundleId(EventArea), 0, 0);
            SetRestTimeText(EventArea.ToTime);
            // The area's summary message always comes first. forceFirst=true also resets the
            // colour to the event-type colour.
            SetMessageText(GetCurrentMessage(true));

            //VsPlayerEventとVsCPUEventの表示切り替え
            if (oldArea == null || oldArea.IsPvPEvent != EventArea.IsPvPEvent)
            {
                UpdateVsIcon();
            }
        }

        /// <summary>
        /// Places the icon added by the base class at a fixed spot inside this cell's asset.
        /// </summary>
        protected override void AddLiliaIcon()
        {
            base.AddLiliaIcon();

            mLiliaIcon_mc.x = 297;
            mLiliaIcon_mc.y = 23;
        }

        /// <summary>
        /// Cycles through the summary message and then each bonus in order. With two bonuses the
        /// sequence is summary, bonus 0 (index becomes 1), bonus 1 (index 2), then summary again,
        /// because 2 &gt; 2 fails and the index resets to 0. Bonus lines add their own remaining
        /// time and are shown in yellow.
        /// </summary>
        protected override string GetCurrentMessage(bool forceFirst)
        {
            string message = null;

            if (!forceFirst && EventArea.BonusList.Count > mMessageIndex)
            {
                UpdateMessageColor(true);

                var bonus = EventArea.BonusList[mMessageIndex];
                var restTime = DateTimeUtils.RestTime(APIClock.Instance.Now, bonus.ToTime);
                message = bonus.Description + " " + restTime;
                mMessageIndex++;
            }
            else
            {
                UpdateMessageColor();

                message = EventBattleHelper.GetBannerMessage(EventArea);
                mMessageIndex = 0;
            }
            return message;
        }

        protected override MovieClip CreateAsset()
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "EventCell");
        }

        protected override void AddChildren()
        {
            base.AddChildren();

            mFrame_mc = AsMovieClip(mAsset_mc, "frame_mc");
            mFrame_mc.stop();

            AddEventBanner();
            AddMessageText(Color.white);
            AddRestTimeText();
        }

        protected override bool ExistMultiMessages { get { return EventArea.BonusList.Exist; } }

        private void AddEventBanner()
        {
            mEventBanner_mc = new EventBanner();
            mEventBanner_mc.x = 15;
            mEventBanner_mc.y = 52;
            mAsset_mc.addChild(mEventBanner_mc);
        }

        private void RemoveEventBanner()
        {
            if (mEventBanner_mc != null)
            {
                mEventBanner_mc.Destroy();
                mAsset_mc.removeChild(mEventBanner_mc);
                mEventBanner_mc = null;
            }
        }

        /// <summary>
        /// Any existing icon is taken off the asset before the new one is created. The new icon is
        /// placed 20 units in from the right edge of the base clip.
        /// </summary>
        private void UpdateVsIcon()
        {
            if (mVsIcon_mc != null)
            {
                mAsset_mc.removeChild(mVsIcon_mc);
            }
            string linkageStr = (EventArea.IsPvPEvent) ? "IconVsPlayer" : "IconVsCPU";
            mVsIcon_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, linkageStr);
            mAsset_mc.addChild(mVsIcon_mc);
            mVsIcon_mc.x = mBase_mc.width - mVsIcon_mc.width - 20;
            mVsIcon_mc.y = 10;
        }

        /// <summary>
        /// Each listed event type has its own colour. CD and CT use the CP colour when the area is
        /// a cup colosseum, and other types stay white. Bonus messages always use the basic yellow.
        /// </summary>
        private void UpdateMessageColor(bool isBonusMessage = false)
        {
            var color = Color.white;

            switch (EventArea.EventType)
            {
                case EventBattleType.TERM:
                    color = ColorUtils.HexToColor(0xC84402);
                    break;

                case EventBattleType.TIME:
                    color = ColorUtils.HexToColor(0x3D91CB);
                    break;

                case EventBattleType.WEEK:
                    color = ColorUtils.HexToColor(0x1D9577);
                    break;

                case EventBattleType.CD:
                case EventBattleType.CT:
                    if (EventArea.IsCupColosseum)
                    {
                        color = ColorUtils.HexToColor(0xF1C044);
                    }
                    else
                    {
                        color = ColorUtils.HexToColor(0xBC3966);
                    }
                    break;

                case EventBattleType.CP:
                    color = ColorUtils.HexToColor(0xF1C044);
                    break;
            }

            if (isBonusMessage)
            {
                color = ReversidText.COLOR_YELLOW_BASIC;
            }

            SetMessageColor(color);
        }

        public static readonly Rect CELL_RECT;

        private EventBanner mEventBanner_mc;
        private MovieClip mVsIcon_mc;
        private MovieClip mFrame_mc;

        /// <summary>
        /// Measures a throwaway instance built with no callback, records its size and destroys it.
        /// </summary>
        static BannerEventCell()
        {
            var cell = new BannerEventCell(null);
            CELL_RECT = new Rect(0, 0, cell.width, cell.height);
            cell.Destroy();
        }
    }
}
