/*
 * Base for cells that display a card. AddBody looks up body_mc and base_mc in the asset, then
 * builds the thumbnail, the HP and ATK numbers with their "(+n)" bonus labels, and two skill
 * titles, each placed on a named layout clip. Subclasses must call AddBody before AddButton,
 * SetBodyParamaters, SetBodyParametersVisibility, SetBodyColor or Destroy, because these use the
 * created children directly. A thumbnail tap reports the cell and whether it was a long touch
 * through the card callback. The button calls SelectPositive, which runs the select callback
 * passed to the base constructor.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{

    public abstract class AbstractCardTribeCell : AbstractCell
    {
        /// <summary>
        /// Each value selects a frame of btn_mc in AddButton: NONE shows frame 1, CHANGE frame 2
        /// and SELECT frame 3.
        /// </summary>
        protected enum ButtonType
        {
            NONE,
            SELECT,
            CHANGE
        }

        /// <summary>
        /// Names of placeholder clips inside body_mc. Only their x and y are copied onto the views
        /// created in AddBody.
        /// </summary>
        private const string LAYOUT_THUMB = "thumb_layout";
        private const string LAYOUT_HP = "hp_layout";
        private const string LAYOUT_ATK = "atk_layout";
        private const string LAYOUT_SKILL_1 = "skill1_layout";
        private const string LAYOUT_SKILL_2 = "skill2_layout";

        private MovieClip mBody_mc;
        private CardThumbnail mThumb_mc;
        private BitmapFontDisplay mHP_txt;
        private BitmapFontDisplay mATK_txt;
        private BitmapFontDisplay mHPPlus_txt;
        private BitmapFontDisplay mATKPlus_txt;
        private SkillTitleView mSkill_1_mc;
        private SkillTitleView mSkill_2_mc;
        private UIShiftDownButton mButton;

        /// <summary>
        /// Receives the cell and the thumbnail's long-touch flag. It is cleared in Destroy, so taps
        /// after that are ignored.
        /// </summary>
        private Action<ITableCell, bool> mCardCallback;
        public AbstractCardTribeCell(Action<ITableCell, bool> cardCallback, Action<ITableCell> selectCallback) : base(selectCallback)
        {
            mCardCallback = cardCallback;
        }

        /// <summary>
        /// The base_mc clip inside body_mc. It is set by AddBody, and its frame carries the tribe
        /// colour in SetBodyColor.
        /// </summary>
        protected MovieClip mBodyBase_mc { get; private set; }

        public override Rect GetRect()
        {
            var rect = base.GetRect();
            // Before AddBody sets the base clip, the cell's own width is kept.
            rect.width = mBodyBase_mc == null ? rect.width : mBodyBase_mc.width;
            return rect;
        }

        public override void Destroy()
        {
            mCardCallback = null;
            // The labels and skill titles are destroyed without null checks, so Destroy expects
            // AddBody to have run. The button is checked because only AddButton creates it.
            DestroyThumbnail();
            mHP_txt.Destroy();
            mATK_txt.Destroy();
            mHPPlus_txt.Destroy();
            mATKPlus_txt.Destroy();
            mSkill_1_mc.Destroy();
            mSkill_2_mc.Destroy();
            if (mButton != null)
            {
                mButton.Destroy();
            }
            mBody_mc = null;
            mBodyBase_mc = null;
            base.Destroy();
        }

        /// <summary>
        /// 決定ボタンのクリック音状態変更
        /// </summary>
        public void SetSelectionSe(string value)
        {
            // Has no effect until AddButton has created the button.
            if (mButton != null)
            {
                mButton.SeClickEnabled = value;
            }
        }

        public void SetVisibleThumb(bool state)
        {
            // Both thumbnail methods are no-ops before AddBody and after Destroy.
            if (mThumb_mc == null)
            {
                return;
            }
            mThumb_mc.visible = state;
        }

        public void ReloadThumb()
        {
            if (mThumb_mc == null)
            {
                return;
            }
            mThumb_mc.Reload();
        }

        protected void AddBody()
        {
            // The bonus labels use a smaller yellow font (36 instead of 44) and sit 5 px lower
            // than the main cream numbers at the same layout point.
            var defaultStyle = NumberStyle.CREAM100;
            var plusStyle = NumberStyle.YELLOW100;
            var defaultHeight = 44f;
            var plusHeight = 36f;
            var plusOffsetY = 5;

            // Requires body_mc in the asset and base_mc inside it. Every later lookup reads from
            // body_mc.
            mBody_mc = AsMovieClip(mAsset_mc, "body_mc");
            mBodyBase_mc = AsMovieClip(mBody_mc, "base_mc");
            AddThumbnail();
            // The bonus labels are created first. LayoutPosition later moves the main numbers
            // relative to them.
            mHPPlus_txt = AddNumberLabel(plusStyle, plusHeight, LAYOUT_HP, plusOffsetY);
            mATKPlus_txt = AddNumberLabel(plusStyle, plusHeight, LAYOUT_ATK, plusOffsetY);
            mHP_txt = AddNumberLabel(defaultStyle, defaultHeight, LAYOUT_HP, 0);
            mATK_txt = AddNumberLabel(defaultStyle, defaultHeight, LAYOUT_ATK, 0);
            mSkill_1_mc = AddSkillTitle(LAYOUT_SKILL_1);
            mSkill_2_mc = AddSkillTitle(LAYOUT_SKILL_2);
        }

        protected void AddButton(ButtonType type)
        {
            // Reads btn_mc from body_mc, so AddBody must have run. The switch only picks the frame
            // shown.
            var btn = AsMovieClip(mBody_mc, "btn_mc");
            switch (type)
            {
                case ButtonType.CHANGE:
                    btn.gotoAndStop(2);
                    break;
                case ButtonType.SELECT:
                    btn.gotoAndStop(3);
                    break;
                default:
                    btn.gotoAndStop(1);
                    break;
            }
            // A click goes to SelectPositive, which invokes the select callback given at
            // construction, if it is still set.
            mButton = new UIShiftDownButton(btn, sender =>
            {
                SelectPositive();
            });
        }

        /// <summary>
        /// ベースの色変更
        /// </summary>
        protected void SetBodyColor(Tribe tribe, bool enabledGuest = false)
        {
            // A guest always uses frame 4. Otherwise the frame number is the tribe's integer
            // value.
            if (enabledGuest)
            {
                mBodyBase_mc.gotoAndStop(4);
            }
            else
            {
                mBodyBase_mc.gotoAndStop((int)tribe);
            }
        }

        /// <summary>
        /// カード情報をセットしてレイアウト
        /// </summary>
        protected void SetBodyParamaters(ImmutableCardModel card)
        {
            // A null card leaves whatever was shown before.
            if (card == null)
            {
                return;
            }

            mThumb_mc.Update(card, CardSort.RARITY);
            mHP_txt.String = $"{card.HP}";
            mATK_txt.String = $"{card.ATK}";
            mHPPlus_txt.String = $"(+{card.HPPlus})";
            mATKPlus_txt.String = $"(+{card.AttackPlus})";

            mSkill_1_mc.Update(card.Skill_Primary, false);
            mSkill_2_mc.Update(card.Skill_Secondary, false);
            // A bonus label is shown only for a positive bonus. With HPPlus 0, "(+0)" is set but
            // hidden.
            mHPPlus_txt.visible = (card.HPPlus > 0);
            mATKPlus_txt.visible = (card.AttackPlus > 0);
            // Runs last because it depends on the visibility and widths set just above.
            LayoutPosition();
        }

        protected void SetBodyParametersVisibility(bool value)
        {
            // Switches every body child together. The base clip and the button are left as they
            // are.
            mThumb_mc.visible = value;
            mHP_txt.visible = value;
            mATK_txt.visible = value;
            mHPPlus_txt.visible = value;
            mATKPlus_txt.visible = value;
            mSkill_1_mc.visible = value;
            mSkill_2_mc.visible = value;
        }

        private void AddThumbnail()
        {
            mThumb_mc = CardThumbnail.Create(sender =>
            {
                // The callback is read at tap time, so a tap after Destroy has nulled it does
                // nothing.
                if (mCardCallback != null)
                {
                    mCardCallback(this, sender.IsLongTouch);
                }
            });
            mBody_mc.addChild(mThumb_mc);
            var layout = AsMovieClip(mBody_mc, LAYOUT_THUMB);
            mThumb_mc.x = layout.x;
            mThumb_mc.y = layout.y;
        }

        private void DestroyThumbnail()
        {
            if (mThumb_mc != null)
            {
                // The thumbnail is destroyed, taken out of body_mc and nulled, so the thumbnail
                // methods return early afterwards.
                mThumb_mc.Destroy();
                mBody_mc.removeChild(mThumb_mc);
                mThumb_mc = null;
            }

        }

        private BitmapFontDisplay AddNumberLabel(NumberStyle style, float fontSize, string layoutName, float offsetY = 0)
        {
            // Right-aligned label from the main number font, positioned at the layout clip plus
            // offsetY.
            var label = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, style, Align.RIGHT);
            label.Size = fontSize;
            mBody_mc.addChild(label);
            var layout = AsMovieClip(mBody_mc, layoutName);
            label.x = layout.x;
            label.y = layout.y + offsetY;
            return label;
        }

        private SkillTitleView AddSkillTitle(string layoutName)
        {
            // Every skill title uses the HELPER style and sits exactly on its layout clip.
            var title = new SkillTitleView(SkillTitleView.Style.HELPER);
            mBody_mc.addChild(title);
            var layout = AsMovieClip(mBody_mc, layoutName);
            title.x = layout.x;
            title.y = layout.y;
            return title;
        }

        /// <summary>
        /// テキストボックスの位置調整
        /// </summary>
        private void LayoutPosition()
        {
            var addition = 8;
            // With a visible bonus label at x 500 that is 60 wide, the main HP moves to 500 - 60 -
            // 8 = 432. With the bonus hidden, it takes the shared layout x of 500.
            mHP_txt.x = mHPPlus_txt.visible ? mHPPlus_txt.x - mHPPlus_txt.width - addition : mHPPlus_txt.x;
            mATK_txt.x = mATKPlus_txt.visible ? mATKPlus_txt.x - mATKPlus_txt.width - addition : mATKPlus_txt.x;
        }
    }
}
