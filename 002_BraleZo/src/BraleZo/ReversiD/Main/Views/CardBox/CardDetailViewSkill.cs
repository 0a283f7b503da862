/*
 * Shows one skill as a title view plus a wrapped Japanese description. The description is a TTF
 * text field taken from a shared TTFCache and handed back to it in Destroy. UpdateSkill creates
 * the title the first time, updates it, and then rewrites the description. A missing or empty
 * skill shows a fixed "no skill" message instead. UpdateTargetWordColor colors a word in the
 * current description, so it only works after UpdateSkill has created the field.
 */
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
    public class CardDetailViewSkill : AppDisplayObjectContainer
    {
        private ISkillDef mSkill;
        private SkillTitleView mTitle_mc;
        /// <summary>
        /// Created once from TTFCache on the first description and reused until Destroy returns it
        /// to the cache.
        /// </summary>
        private UnityTTFBitmapTextField mDesc_txt;

        public CardDetailViewSkill()
        {
            AddChildren();
        }
        public override void Destroy()
        {
            // The title is destroyed and detached here; the text field goes back to the cache
            // rather than being destroyed.
            RemoveTitle();
            TTFCache.Cache(mDesc_txt);
            base.Destroy();
        }

        public void Reset()
        {
            // Hides the description but keeps the field; the title is destroyed and rebuilt by the
            // next UpdateSkill.
            if (mDesc_txt != null) { mDesc_txt.visible = false; }
            RemoveTitle();
        }

        public void UpdateSkill(ISkillDef skill, bool isMaxDisplay)
        {
            mSkill = skill;
            AddTitle();
            mTitle_mc.Update(skill, isMaxDisplay);
            UpdateDesc(isMaxDisplay);
        }

        public void UpdateTargetWordColor(string targetWord, Color color)
        {
            if (mDesc_txt.text == null) { return; }
            // Only the first occurrence is colored. For "ABCDE" and target "CD", startIdx is 2 and
            // the inclusive end index is 3.
            int startIdx = mDesc_txt.text.IndexOf(targetWord);
            if (startIdx != -1)
            {
                int charEndIdx = startIdx + targetWord.Length - 1;
                mDesc_txt.addCharColor(startIdx, charEndIdx, color);
            }
        }

        private void AddChildren()
        {
            AddAsset(null);
        }

        private void AddTitle()
        {
            if (mTitle_mc != null) { return; }
            mTitle_mc = new SkillTitleView(SkillTitleView.Style.CARD_DETAIL);
            mTitle_mc.x = 300f;
            mTitle_mc.y = -3f;
            mAsset_mc.addChild(mTitle_mc);
        }

        private void RemoveTitle()
        {
            if (mTitle_mc != null)
            {
                mTitle_mc.Destroy();
                mAsset_mc.removeChild(mTitle_mc);
            }
            mTitle_mc = null;
        }

        private void AddDescription(string desc)
        {
            // The layout info is built from the text itself and supplies both the text format and
            // the vertical offset used below.
            SkillDescriptionLayoutInfo layout = new SkillDescriptionLayoutInfo(desc);
            TextFormat format = ReversidText.CreateFormat_JP(layout.Format);
            if (mDesc_txt == null)
            {
                // On first use the field is taken from the cache under this key and sized 950 wide
                // and five times the font size tall.
                mDesc_txt = TTFCache.Get(TTFCacheKey.CARD_DETAIL_SKILL_DESC, format);
                mDesc_txt.textFormat = format;
                mDesc_txt.x = 0f;
                mDesc_txt.width = 950f;
                mDesc_txt.height = mDesc_txt.textFormat.size * 5;
                mAsset_mc.addChild(mDesc_txt);
            }
            // The format and y position are reapplied on every call, because each description can
            // have a different layout.
            mDesc_txt.textFormat = format;
            mDesc_txt.y = 50 + layout.OffsetY;
            mDesc_txt.visible = true;
            mDesc_txt.text = string.Empty;
            mDesc_txt.text = desc;
        }

        private void UpdateDesc(bool isMaxDisplay)
        {
            string desc = string.Empty;
            // Null skills, NullSkillDef and empty descriptions all fall back to the fixed message.
            if (mSkill == null || mSkill is NullSkillDef || string.IsNullOrEmpty(mSkill.Description))
            {
                desc = "スキルはありません";
            }
            else
            {
                // Max display mode shows the max-level text; otherwise the complete description is
                // shown.
                desc = !isMaxDisplay ? mSkill.CompleteDescription : mSkill.MaxLevelDescription;
            }
            AddDescription(desc);
        }
    }
}
