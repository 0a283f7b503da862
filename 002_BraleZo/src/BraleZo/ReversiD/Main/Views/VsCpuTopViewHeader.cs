/*
 * Builds the header of the versus-CPU top screen. It loads the header movie clip and wraps its
 * "quest_btn" child in a quest button view, which is made pressable so that a press runs the quest
 * callback. A coloured frame sits behind it and a Lilia icon is added when required. Callers must
 * call Update regularly to drive the quest view, and Destroy releases the button before the view
 * it wraps.
 */
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Helpers;
using pumpkin.display;
using BraleZo.ReversiD.Main.Models;
using UnityEngine;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
    public class VsCpuTopViewHeader : AbstractVsTopView {
        private Action mQuestCallback;

        private UIShiftDownButton mQuestButton;
        private VsCpuQuestButtonView mQuest_btn;

        public VsCpuTopViewHeader(ImmutableBonusListModel questBonusList, Action questCallback)
        {
            mQuestCallback = questCallback;

            // Children are built before highlight checking is registered, so mQuestButton is
            // already set when CheckMenuHighlights reads it.
            AddChildren(questBonusList);
            Layout();

            RegisterMenuHighlightEvent();
        }

        public override void Destroy()
        {
            // Both references are assigned together in AddChildren, so the button alone serves as
            // the guard for both.
            if (mQuestButton != null)
            {
                mQuestButton.Destroy();
                mQuestButton = null;

                mQuest_btn.Destroy();
                mQuest_btn = null;
            }

            base.Destroy();
        }

        public void Update()
        {
            // No null guard here: this must not be called after Destroy, which nulls mQuest_btn.
            mQuest_btn.Update();
        }

        protected override void Layout()
        {
            base.Layout();
        }

        protected override void CheckMenuHighlights()
        {
            UpdateHighlightButtonAt(mQuestButton, MenuHighlightScheduler.QuestEnabled);
        }

        private void AddChildren(ImmutableBonusListModel questBonusList)
        {
            // The clip symbol is looked up by this class's name inside the VS_TOP linkage.
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.VS_TOP, typeof(VsCpuTopViewHeader).Name));

            MovieClip questButtonAssetMC = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "quest_btn");
            mQuest_btn = new VsCpuQuestButtonView(questButtonAssetMC, questBonusList);
            mAsset_mc.addChild(mQuest_btn);

            // The lambda reads mQuestCallback at press time, not at creation.
            mQuestButton = UIShiftDownButton.Create(mQuest_btn, sender => mQuestCallback(), null);

            // The frame is 325 tall when the quest view shows a bonus and 275 otherwise. Index 0
            // places it behind every other child.
            StitchedFrameView stitchedFrame = new StitchedFrameView (mQuest_btn.IsBonusDisplay ? 325 : 275,
                ColorUtils.HexToColor(0x253756),
                StitchedFrameView.WidthType.FULL);
            mAsset_mc.addChildAt(stitchedFrame, 0);

            if (LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.QUEST))
            {
                AddLiliaIconToButton (mQuest_btn, 23f);
            }
        }
    }
}
