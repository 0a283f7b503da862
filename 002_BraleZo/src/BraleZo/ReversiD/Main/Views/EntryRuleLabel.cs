/*
 * Shows the entry-restriction badge as one label clip plus up to two rank numbers or two class
 * icons. Each rule type has its own frame: 2 for rank upper, 3 for rank lower, 4 for rank between,
 * 5 for class upper, 6 for class lower and 7 for class between. Frame 1 is the blank state left by
 * Reset. The two number displays and two icons are created once in the constructor and reused.
 * Every Update first detaches all four from the label, then attaches only the ones the current
 * rule type needs, placed to match its frame.
 */
using pumpkin.display;
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
    public class EntryRuleLabel : AppDisplayObjectContainer
    {
        /// <summary>
        /// Kept so the Add methods can read the rank and class bounds without being passed the
        /// rule.
        /// </summary>
        private ImmutableEntryRuleModel mRule;

        private MovieClip mLabel_mc;
        private BitmapFontDisplay mRankLower_txt;
        private BitmapFontDisplay mRankUpper_txt;
        private ClassMatchIconView mClassIconLower_mc;
        private ClassMatchIconView mClassIconUpper_mc;

        public EntryRuleLabel()
        {
            AddChildren();
        }

        public override void Destroy()
        {
            mRule = null;
            mRankLower_txt.Destroy();
            mRankUpper_txt.Destroy();
            mClassIconLower_mc.Destroy();
            mClassIconUpper_mc.Destroy();
            mAsset_mc.removeChild(mLabel_mc);
            mLabel_mc = null;
        }

        public void Update(ImmutableEntryRuleModel rule)
        {
            mRule = rule;
            // Reset runs before the null check, so a null rule leaves the label blank on frame 1.
            Reset();

            if (rule == null)
            {
                return;
            }
            switch (rule.EntryRule)
            {
                case EntryRuleType.RANK_LOWER:
                    AddRankLower();
                    break;

                case EntryRuleType.RANK_UPPER:
                    AddRankUpper();
                    break;

                case EntryRuleType.RANK_BETWEEN:
                    AddRankBetween();
                    break;

                case EntryRuleType.CLASS_LOWER:
                    AddClassLower();
                    break;

                case EntryRuleType.CLASS_UPPER:
                    AddClassUpper();
                    break;

                case EntryRuleType.CLASS_BETWEEN:
                    AddClassBetween();
                    break;

                // NONE and any unlisted type leave the label as Reset left it.
                case EntryRuleType.NONE:
                default:
                    break;
            }
        }

        /// <summary>
        /// All four overlays must exist before the first Update, because Reset removes each of them
        /// unconditionally.
        /// </summary>
        private void AddChildren()
        {
            mLabel_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "EntryRuleLabel");
            mLabel_mc.stopAll();
            AddAsset(mLabel_mc);
            CreateRankLower();
            CreateRankUpper();
            CreateClassLower();
            CreateClassUpper();
        }

        /// <summary>
        /// All four overlays are removed whichever ones were added last time, so a switch from a
        /// between rule to a single-bound rule leaves no stale second value.
        /// </summary>
        private void Reset()
        {
            mLabel_mc.gotoAndStop(1);
            mLabel_mc.removeChild(mRankLower_txt);
            mLabel_mc.removeChild(mRankUpper_txt);
            mLabel_mc.removeChild(mClassIconUpper_mc);
            mLabel_mc.removeChild(mClassIconLower_mc);
        }

        private void CreateRankLower()
        {
            // The lower and upper rank displays use the same style and size; only their position
            // and text differ per rule type.
            mRankLower_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.VERY_SOFT_ORANGE100, Align.CENTER, 1);
            mRankLower_txt.Size = 40;
        }

        private void CreateRankUpper()
        {
            mRankUpper_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.VERY_SOFT_ORANGE100, Align.CENTER, 1);
            mRankUpper_txt.Size = 40;
        }

        private void CreateClassLower()
        {
            // Starts with UNKNOWN; the real class is set by Show when a class rule is displayed.
            mClassIconLower_mc = ClassMatchIconView.Create(ClassMatchId.UNKNOWN);
            // Scaled to 80% so the icon fits inside the label.
            mClassIconLower_mc.scaleX = mClassIconLower_mc.scaleY = 0.8f;
        }

        private void CreateClassUpper()
        {
            mClassIconUpper_mc = ClassMatchIconView.Create(ClassMatchId.UNKNOWN);
            mClassIconUpper_mc.scaleX = mClassIconUpper_mc.scaleY = 0.8f;
        }

        private void AddRankLower()
        {
            // Rank-lower uses frame 3 and rank-upper frame 2, so the frame order does not follow
            // the method order.
            mLabel_mc.gotoAndStop(3);
            mRankLower_txt.x = 140;
            mRankLower_txt.y = 12;
            // For example, NeedRankLower 30 is shown as "30".
            mRankLower_txt.String = mRule.NeedRankLower + string.Empty;
            mLabel_mc.addChild(mRankLower_txt);
        }

        private void AddRankUpper()
        {
            mLabel_mc.gotoAndStop(2);
            mRankUpper_txt.x = 140;
            mRankUpper_txt.y = 12;
            mRankUpper_txt.String = mRule.NeedRankUpper + string.Empty;
            mLabel_mc.addChild(mRankUpper_txt);
        }

        private void AddRankBetween()
        {
            // The between layout puts two numbers on one frame, the lower at x 143 and the upper
            // at x 256, so both bounds appear side by side.
            mLabel_mc.gotoAndStop(4);
            mRankLower_txt.x = 143;
            mRankLower_txt.y = 12;
            mRankLower_txt.String = mRule.NeedRankLower + string.Empty;
            mLabel_mc.addChild(mRankLower_txt);
            mRankUpper_txt.x = 256;
            mRankUpper_txt.y = 12;
            mRankUpper_txt.String = mRule.NeedRankUpper + string.Empty;
            mLabel_mc.addChild(mRankUpper_txt);
        }

        private void AddClassLower()
        {
            // Class-lower uses frame 6 and class-upper frame 5, with the icon at the same 9,9 spot
            // on both.
            mLabel_mc.gotoAndStop(6);
            mClassIconLower_mc.x = 9;
            mClassIconLower_mc.y = 9;
            mClassIconLower_mc.Show(mRule.NeedClassIdLower);
            mLabel_mc.addChild(mClassIconLower_mc);
        }

        private void AddClassUpper()
        {
            mLabel_mc.gotoAndStop(5);
            mClassIconUpper_mc.x = 9;
            mClassIconUpper_mc.y = 9;
            mClassIconUpper_mc.Show(mRule.NeedClassIdUpper);
            mLabel_mc.addChild(mClassIconUpper_mc);
        }

        private void AddClassBetween()
        {
            mLabel_mc.gotoAndStop(7);

            mClassIconLower_mc.x = 9;
            mClassIconLower_mc.y = 9;
            mClassIconLower_mc.Show(mRule.NeedClassIdLower);
            mLabel_mc.addChild(mClassIconLower_mc);

            // In the between layout the upper icon sits at x 123, to the right of the lower icon
            // at x 9.
            mClassIconUpper_mc.x = 123;
            mClassIconUpper_mc.y = 9;
            mClassIconUpper_mc.Show(mRule.NeedClassIdUpper);
            mLabel_mc.addChild(mClassIconUpper_mc);
        }
    }
}
