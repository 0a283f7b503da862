/*
 * Shows how a card changes when it is powered up: the EXP gained, the gold needed, the EXP still
 * needed or the level reached, the chance of a skill and combo skill level-up, the HP/ATK bonuses,
 * a card thumbnail and a before/after progress bar. A subclass must provide the asset clip and the
 * thumbnail, then call AddChildren, which builds every display element. After that, Update fills
 * them with precomputed values and Destroy tears them down. Update, Destroy and the thumbnail
 * methods use the fields without null checks, so AddChildren must run before any of them.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using LitJson;
using pumpkin;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using System;
using System.Linq;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    public abstract class AbstractPowerUpStatusCellBody : AbstractCell
    {
        protected BitmapFontDisplay mObtainExp_txt;
        protected MovieClip mNextLevelExp_mc;
        protected BitmapFontDisplay mNextLevelExp_txt;
        protected MovieClip mNextLevel_mc;
        protected BitmapFontDisplay mNextLevel_txt;
        protected MovieClip mMaxLevel_mc;
        protected BitmapFontDisplay mRequiredGold_txt;
        protected BitmapFontDisplay mSkillLvUp_txt;
        protected BitmapFontDisplay mComboSkillLvUp_txt;
        protected CardThumbnail mThumb_mc;
        protected NextLevelProgressBar mProgressBar_mc;
        protected BitmapFontDisplay mHPPlus_txt;
        protected BitmapFontDisplay mATKPlus_txt;

        /// <summary>
        /// Called by AddChildren between the combo skill text and the progress bar. The override
        /// must assign mThumb_mc, because Update, Destroy, SetVisibleThumb and ReloadThumb all
        /// dereference it directly.
        /// </summary>
        protected abstract void AddCardThumbnail();

        protected AbstractPowerUpStatusCellBody() : base()
        {
        }

        public override void Destroy()
        {
            // Every field destroyed here must already be set by AddChildren; a null one would
            // throw before base.Destroy runs.
            mObtainExp_txt.Destroy();
            mNextLevelExp_txt.Destroy();
            mNextLevel_txt.Destroy();
            mRequiredGold_txt.Destroy();
            mSkillLvUp_txt.Destroy();
            mComboSkillLvUp_txt.Destroy();
            mThumb_mc.Destroy();
            mProgressBar_mc.Destroy();
            mHPPlus_txt.Destroy();
            mATKPlus_txt.Destroy();
            base.Destroy();
        }

        public void Update(ImmutableCardModel card, long needGold, 
                long obtainEXP, float expProgressAfter, int levelAfter, long nextLevelEXPAfter, 
                double skillLevelUpRate, double comboSkillLevelUpRate, int hpPlus, int atkPlus)
        {
            mThumb_mc.Update(card, CardSort.GETTIME);
            // The "0;-0" format prints a plain integer with no group separators, so 12000 becomes
            // "12000" and -5 becomes "-5".
            mObtainExp_txt.String = obtainEXP.ToString("0;-0");
            mRequiredGold_txt.String = needGold + string.Empty;
            mNextLevelExp_txt.String = nextLevelEXPAfter + string.Empty;
            // The bar gets both the card's current progress and the progress after the power-up,
            // so it can show the gain between them.
            mProgressBar_mc.Update(card.EXPProgress, expProgressAfter);

            // skillLevelUpがマイナスの値（-1など）を取るケースがある（未取得スキルを選択時など）
            if (skillLevelUpRate == -1)
            {
                skillLevelUpRate = 0;
            }
            // The rate is a fraction scaled to a percent. For example, 0.234 becomes 23.4, which
            // rounds to 23 and shows "23%". A rate of 1.5 becomes 150 and is capped, showing
            // "100%".
            int skillLevelUpPercent = Mathf.RoundToInt((float)skillLevelUpRate * 100);
            mSkillLvUp_txt.String = Math.Min(skillLevelUpPercent, 100) + "%";
            if (comboSkillLevelUpRate == -1)
            {
                comboSkillLevelUpRate = 0;
            }
            int comboSkillLevelUpPercent = Mathf.RoundToInt((float)comboSkillLevelUpRate * 100);
            mComboSkillLvUp_txt.String = Math.Min(comboSkillLevelUpPercent, 100) + "%";

            // The result counts as max level if the level after reaches MaxLevel, or if the card
            // is already at or above MaxLevel. For example, with MaxLevel 50, Level 48 and
            // levelAfter 50, the max label is shown.
            bool isMaxLevelAfter = card.MaxLevel <= levelAfter || !(card.MaxLevel > card.Level);
            bool isLevelShouldIncrease = levelAfter > card.Level;

            // Exactly one of three clips is shown: the max-level clip, the level clip (when the
            // level rises) or the next-level EXP clip (when it doesn't).
            if (isMaxLevelAfter)
            {
                mMaxLevel_mc.visible = true;
                mNextLevel_mc.visible = false;
                mNextLevelExp_mc.visible = false;
            }
            else
            {
                mMaxLevel_mc.visible = false;

                if (isLevelShouldIncrease)
                {
                    mNextLevelExp_mc.visible = false;
                    mNextLevel_mc.visible = true;
                    // This shows the new level against the cap, for example levelAfter 45 and
                    // MaxLevel 50 give "45/50".
                    mNextLevel_txt.String = levelAfter + "/" + card.MaxLevel;
                }
                else
                {
                    mNextLevelExp_mc.visible = true;
                    mNextLevel_mc.visible = false;
                }
            }

            // The plus sign is part of the format, so a bonus of 12 shows "+12".
            mHPPlus_txt.String = string.Format("+{0}", hpPlus);
            mATKPlus_txt.String = string.Format("+{0}", atkPlus);
        }

        public void SetVisibleThumb(bool state)
        {
            this.mThumb_mc.visible = state;
        }

        /// <summary>
        /// カードのサムネイルを再読み込みするだけのメソッド。
        /// </summary>

        public void ReloadThumb()
        {
            mThumb_mc.Reload();
        }

        /// <summary>
        /// Every Add method attaches its element to mAsset_mc, and several look up named clips in
        /// it, so the subclass must have set the asset before calling this.
        /// </summary>
        protected void AddChildren()
        {
            AddObtainExp();
            AddNextLevelExp();
            AddNextLevel();
            AddMaxLevel();
            AddRequiredGold();
            AddSkillLevelUp();
            AddComboSkillLevelUp();
            AddCardThumbnail();
            AddProgressBar();
            AddHPPlus();
            AddATKPlus();
        }

        /// <summary>
        /// 獲得経験値のテキストフィールドを追加します。
        /// </summary>

        protected virtual void AddObtainExp()
        {
            // Each virtual Add method may be overridden to restyle or reposition an element, but
            // the override must still assign the field that Update and Destroy use.
            mObtainExp_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.ORANGE100, Align.RIGHT);
            mAsset_mc.addChild(mObtainExp_txt);
        }

        protected virtual void AddNextLevelExp()
        {
            // The number is added as a child of the named asset clip, so toggling nextLevelEXP_mc
            // in Update hides or shows the number with it.
            mNextLevelExp_mc = mAsset_mc.AsMovieClip("nextLevelEXP_mc");
            mNextLevelExp_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.BROWN100, Align.RIGHT);
            mNextLevelExp_mc.addChild(mNextLevelExp_txt);
        }

        protected virtual void AddNextLevel()
        {
            // The same pattern applies here: the level text lives inside nextLevel_mc, so Update's
            // visibility switch controls it.
            mNextLevel_mc = mAsset_mc.AsMovieClip("nextLevel_mc");
            mNextLevel_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.RED100, Align.RIGHT);
            mNextLevel_mc.addChild(mNextLevel_txt);
        }

        protected virtual void AddRequiredGold()
        {
            mRequiredGold_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD100, Align.RIGHT);
            mAsset_mc.addChild(mRequiredGold_txt);
        }

        protected virtual void AddSkillLevelUp()
        {
            mSkillLvUp_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.RIGHT);
            mAsset_mc.addChild(mSkillLvUp_txt);
        }

        protected virtual void AddComboSkillLevelUp()
        {
            mComboSkillLvUp_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.RIGHT);
            mAsset_mc.addChild(mComboSkillLvUp_txt);
        }

        protected virtual void AddHPPlus()
        {
            mHPPlus_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.RIGHT);
            mAsset_mc.addChild(mHPPlus_txt);
        }

        protected virtual void AddATKPlus()
        {
            mATKPlus_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.RIGHT);
            mAsset_mc.addChild(mATKPlus_txt);
        }

        /// <summary>
        /// This one is private, unlike the text adders, so subclasses cannot change how the
        /// max-level clip is found.
        /// </summary>
        private void AddMaxLevel()
        {
            mMaxLevel_mc = mAsset_mc.AsMovieClip("maxLevel_mc");
        }

        private void AddProgressBar()
        {
            // The progress bar wraps the asset's own progressBar_mc rather than creating new
            // artwork.
            MovieClip progressBarAsset_mc = mAsset_mc.AsMovieClip("progressBar_mc");
            mProgressBar_mc = new NextLevelProgressBar(progressBarAsset_mc);
            mAsset_mc.addChild(mProgressBar_mc);
        }
    }
}
