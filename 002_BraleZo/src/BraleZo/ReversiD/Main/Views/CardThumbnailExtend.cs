/*
 * Builds a card thumbnail with right-aligned bitmap-font numbers for HP, ATK, cost and the HP and
 * ATK bonuses. The constructor places the thumbnail and the five labels at fixed coordinates.
 * Update fills the labels from a card model and hides any bonus label whose bonus is not positive.
 * It then moves the HP and ATK numbers so they sit just left of a visible bonus label.
 */
using System;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Views
{
    class CardThumbnailExtend : AppDisplayObjectContainer
    {
        public CardThumbnail Thumb;
        private BitmapFontDisplay mHP_txt;
        private BitmapFontDisplay mCost_txt;
        private BitmapFontDisplay mATK_txt;
        private BitmapFontDisplay mHPPlus_txt;
        private BitmapFontDisplay mATKPlus_txt;

        public CardThumbnailExtend()
        {
            var cream100 = NumberStyle.CREAM100;
            var yellow100 = NumberStyle.YELLOW100;

            // canvasWideX is the x of the bonus labels and canvasWideY the x of the main numbers;
            // with right alignment these act as right edges.
            float canvasWideX = 481;//81 + 400並べた時の幅
            float canvasWideY = 475;//79 + 396
            float costX = 147;
            float y1 = 9; //HP
            float y2 = 78;//ATK
            float fontSize1 = 44;
            float fontSize2 = 36;
            // Bonus labels use the smaller font and sit 7 lower than their main number, e.g. the
            // HP bonus at y 16 against HP at 9.
            float tansuuJust = 7;

            AddThumb();

            mHPPlus_txt = AddLabel(yellow100, fontSize2, canvasWideX, y1 + tansuuJust);
            mATKPlus_txt = AddLabel(yellow100, fontSize2, canvasWideX, y2 + tansuuJust);

            mHP_txt = AddLabel(cream100, fontSize1, canvasWideY, y1);
            mATK_txt = AddLabel(cream100, fontSize1, canvasWideY, y2);
            // costX is used as the cost label's y, placing it below ATK at 147.
            mCost_txt = AddLabel(cream100, fontSize1, canvasWideY, costX);
        }

        public void Update(ImmutableCardModel card)
        {
            Thumb.Update(card, CardSort.GETTIME);
            mHP_txt.String = string.Format("{0}", card.HP);
            mATK_txt.String = string.Format("{0}", card.ATK);
            mHPPlus_txt.String = string.Format("(+{0})",card.HPPlus);
            mATKPlus_txt.String = string.Format("(+{0})", card.AttackPlus);
            mCost_txt.String = string.Format("{0}", card.Cost);
            mHPPlus_txt.visible = (0 < card.HPPlus);
            mATKPlus_txt.visible = (0 < card.AttackPlus);

            // Runs after the strings change so the widths it reads match the new text.
            LayoutPosition();
        }


        /// <summary>
        /// テキスト生成
        /// </summary>
        BitmapFontDisplay AddLabel(NumberStyle style, float fontSize, float toX, float toY)
        {
            BitmapFontDisplay text = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS,style, Align.RIGHT);
            text.Size = fontSize;
            text.x = toX;
            text.y = toY;
            addChild(text);

            return text;
        }

        /// <summary>
        /// 画像の作成
        /// </summary>
        void AddThumb()
        {
            Thumb = CardThumbnail.Create(null, true, false);
            addChild(Thumb);
            Thumb.x = 10;
            Thumb.y = 4;
        }

        /// <summary>
        /// 各テキストの位置を調整
        /// </summary>
        void LayoutPosition()
        {
            float txt2plusSpace = 3;
            // Example: with HPPlus 5 and a bonus width of 40, HP x = 481 - 40 - 3 = 438; with
            // HPPlus 0 the bonus is hidden and HP lines up with cost at 475.
            mHP_txt.x = (!mHPPlus_txt.visible) ? mCost_txt.x :
mHPPlus_txt.x - mHPPlus_txt.width - txt2plusSpace;
            mATK_txt.x = (!mATKPlus_txt.visible) ? mCost_txt.x :
mATKPlus_txt.x - mATKPlus_txt.width - txt2plusSpace;
        }
    }
}
