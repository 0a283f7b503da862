/*
 * Event-area cells. BattleAreaEventCell shows the rule label, picks the frame from the event type
 * and places the flag icon at the top right. BattleAreaEventHighCell reuses that behaviour with a
 * taller asset, a banner id ending in "_l" and the duration view placed lower.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    public class BattleAreaEventCell : BattleAreaCell
    {
        public BattleAreaEventCell(Action<ITableCell> selectedCallback) : base(selectedCallback)
        {
        }

        protected override bool PreferredRuleLabelHidden { get { return false; } }

        protected override void UpdateFrame()
        {
            var eventType = TargetArea.EventType;

            // カップコロシアムはCPのフレームを使用
            if (TargetArea.IsCupColosseum)
            {
                eventType = EventBattleType.CP;
            }
            
            // The frame number is the enum's integer value, so the order of EventBattleType must
            // match the frames in the asset's timeline.
            var frameAsset = (int)eventType;

            mFrame_mc.gotoAndStop(frameAsset);
        }

        protected override void AddBattleFlagIcon()
        {
            base.AddBattleFlagIcon();
            mBattleFlagIconView.x = 285;
            mBattleFlagIconView.y = 7;
        }
    }

    public class BattleAreaEventHighCell : BattleAreaEventCell
    {
        public BattleAreaEventHighCell(Action<ITableCell> selectedCallback) : base(selectedCallback)
        {
        }

        protected override MovieClip CreateAsset()
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "EventHighCell");
        }

        protected override string GetBannerId()
        {
            // This asks for the large banner variant, for example "abc" becomes "abc_l".
            return base.GetBannerId() + "_l";
        }

        protected override float GetDurationViewY()
        {
            return 448;
        }
    }
}
