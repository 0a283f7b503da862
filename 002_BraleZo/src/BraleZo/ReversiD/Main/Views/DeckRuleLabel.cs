/*
 * Shows a deck-rule badge built from one reusable label clip, a cost number and an optional deck
 * master clip. The label's frame picks the variant: frame 1 is the reset state, 2 shows the cost
 * and 3 marks an official rule. Update always calls Reset first, then adds only the parts the rule
 * needs. An official rule returns early, so cost and deck master never appear with it. The label
 * and cost display are made once in the constructor, while the deck master clip is rebuilt on
 * every Update that needs it.
 */
using pumpkin.display;
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
    public class DeckRuleLabel : AppDisplayObjectContainer
    {
        private IDeckRule mRule;
        private MovieClip mLabel;
        private BitmapFontDisplay mCost_txt;
        private MovieClip mDeckMaster_mc;

        public DeckRuleLabel()
        {
            AddChildren();
        }

        public override void Destroy()
        {
            mRule = null;
            mCost_txt.Destroy();
            mAsset_mc.removeChild(mLabel);
            mLabel = null;
            RemoveDeckMaster();
        }

        public void Update(IDeckRule rule)
        {
            mRule = rule;
            // Reset runs before the null check, so a null rule still clears the label back to
            // frame 1 with no cost and no deck master.
            Reset();

            if (rule == null)
            {
                return;
            }
            if (rule.IsOfficialRule)
            {
                AddOfficialRule();
                return;
            }

            // A cost of zero or less leaves the label on frame 1 with no number shown.
            if (rule.DeckCost > 0)
            {
                AddCost();
            }

            // A deck master clip is also added when only IsExistAnyDeckMasterState is true, and
            // then the frame is chosen from TargetDeckMaster even if that is NONE.
            if (rule.IsExistAnyDeckMasterState || rule.TargetDeckMaster != DeckMaster.NONE)
            {
                AddDeckMaster(rule.TargetDeckMaster);
            }
        }

        private void AddChildren()
        {
            mLabel = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "DeckRuleLabel");
            mLabel.stopAll();
            AddAsset(mLabel);
            CreateCost();
        }

        private void Reset()
        {
            mLabel.x = 0;
            mLabel.gotoAndStop(1);
            mLabel.removeChild(mCost_txt);
            RemoveDeckMaster();
        }

        private void CreateCost()
        {
            mCost_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.VERY_SOFT_PINK100, Align.CENTER, 1);
            mCost_txt.Size = 40;
        }

        private void AddCost()
        {
            mLabel.gotoAndStop(2);
            mCost_txt.x = 142;
            mCost_txt.y = 12;
            // Adding string.Empty turns the number into text, so a cost of 15 becomes "15".
            mCost_txt.String = mRule.DeckCost + string.Empty;
            mLabel.addChild(mCost_txt);
        }

        private void AddOfficialRule()
        {
            mLabel.gotoAndStop(3);
        }

        private void AddDeckMaster(DeckMaster deckMaster)
        {
            RemoveDeckMaster();
            mDeckMaster_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "DeckMasterRuleLabel");
            base.addChild(mDeckMaster_mc);
            // Frames are 1-based, so each enum value is shifted up by one; value 0 maps to frame
            // 1.
            mDeckMaster_mc.gotoAndStop((int)deckMaster + 1);
            // The label is moved right of the deck master clip with a 10 px gap, so a clip 60 wide
            // puts the label at x 70. Reset sets x back to 0 before the next Update.
            if (mLabel.width > 0)
            {
                mLabel.x = mDeckMaster_mc.width + 10;
            }
        }

        private void RemoveDeckMaster()
        {
            if (mDeckMaster_mc != null)
            {
                base.removeChild(mDeckMaster_mc);
                mDeckMaster_mc = null;
            }
        }
    }
}
