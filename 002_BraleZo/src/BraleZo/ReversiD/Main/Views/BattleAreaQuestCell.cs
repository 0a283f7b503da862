/*
 * A quest-area cell that turns off duration messages, picks its frame from the area boss's tribe,
 * uses the QuestCell asset and moves the Lilia and flag icons to suit that layout.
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
    public class BattleAreaQuestCell : BattleAreaCell
    {
        public BattleAreaQuestCell(Action<ITableCell> selectedCallback) : base(selectedCallback)
        {
            // This runs after the base constructor has already built the duration view, so it only
            // stops Update and the rotation methods from using that view.
            mDurationMessageEnabled = false;
        }

        protected override void UpdateFrame()
        {
            // The tribe's integer value is used directly as the frame number, so the tribe order
            // must match the asset's frames.
            var frameAsset = (int)TargetArea.AreaBossTribe;
            mFrame_mc.gotoAndStop(frameAsset);
        }

        protected override MovieClip CreateAsset()
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "QuestCell");
        }

        protected override void AddLiliaIcon()
        {
            base.AddLiliaIcon();
            // The icon sits 70 px left of the frame's right edge, so mFrame_mc must already be
            // assigned when this runs.
            mLiliaIcon_mc.x = mFrame_mc.width - 70;
            mLiliaIcon_mc.y = 52;
        }

        protected override void AddBattleFlagIcon()
        {
            base.AddBattleFlagIcon();
            mBattleFlagIconView.IsSmallNewIcon = true;
            mBattleFlagIconView.x = 860;
            mBattleFlagIconView.y = 20;
        }
    }
}
