/*
 * Shows a card's attack value and an optional bonus as right-aligned bitmap number texts.
 * UpdateCard picks either the current or the maximum values, and Update sets both texts before
 * Layout places the main number to the left of the bonus. A text is rebuilt only when its colour
 * style changes, because the style is fixed when the text is created.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Views.CardBox
{

    public class CardDetailViewATK : AppDisplayObjectContainer
    {

        private ImmutableCardModel mCard;

        private CardSpecialInfo mSpecialInfo;

        private BitmapFontDisplay mATK_mc;

        private BitmapFontDisplay mATKPlus_mc;

        public CardDetailViewATK(MovieClip asset) : base(asset)
        {
        }

        public override void Destroy()
        {
            RemoveATK();
            RemoveATKPlus();
            base.Destroy();
        }

        /// <summary>
        /// specialInfo is stored so that SetATKText can choose the main number's colour.
        /// </summary>
        public void UpdateCard(ImmutableCardModel card, CardSpecialInfo specialInfo, bool isMaxModeDisplay)
        {
            mCard = card;
            mSpecialInfo = specialInfo;
            if (isMaxModeDisplay)
            {
                Update(mCard.MaxAttack, mCard.MaxAttackPlus, isMaxModeDisplay);
            }
            else
            {
                Update(card.ATK, card.AttackPlus, isMaxModeDisplay);
            }
        }

        /// <summary>
        /// Layout relies on SetATKText having already created mATK_mc, which Update ensures by
        /// calling it first. With the bonus at x 0 and 60 wide, the main number goes to 0 - 60 - 10
        /// = -70.
        /// </summary>
        protected override void Layout()
        {
            int spaceBetween = 10;
            if (mATKPlus_mc != null)
            {
                mATK_mc.x = mATKPlus_mc.x - mATKPlus_mc.width - spaceBetween;
            }
            else
            {
                mATK_mc.x = 0;
            }
        }

        private void Update(int atk, int plus, bool isMaxMode)
        {
            SetATKText(atk, isMaxMode);
            SetATKPlusText(plus, isMaxMode);
            Layout();
        }

        private void SetATKText(int atk, bool isMaxMode)
        {
            // The main number is full yellow, or 70 yellow when an element correction applies. Max
            // mode overrides both with full pink.
            NumberStyle style = mSpecialInfo == null || !mSpecialInfo.HasATKElementCorrection ? NumberStyle.PURE_YELLOW100 : NumberStyle.PURE_YELLOW70;

            if (isMaxMode)
            {
                style = NumberStyle.PURE_PINK100;
            }

            // The style can't be changed on an existing text, so a new one replaces the old.
            if (mATK_mc == null || style != mATK_mc.Style)
            {
                RemoveATK();
                mATK_mc = AddBitmapText(0, 0, style, 48);
            }

            mATK_mc.String = atk.ToString();
        }

        private void RemoveATK()
        {
            if (mATK_mc != null)
            {
                mAsset_mc.removeChild(mATK_mc);
                mATK_mc.Destroy();
                mATK_mc = null;
            }
        }

        private void SetATKPlusText(int plus, bool isMaxMode)
        {
            // With no bonus text, Layout falls back to placing the main number at x 0.
            if (plus == 0)
            {
                RemoveATKPlus();
                return;
            }

            NumberStyle style = isMaxMode ? NumberStyle.PURE_PINK70 : NumberStyle.PURE_YELLOW70;

            if (mATKPlus_mc == null || style != mATKPlus_mc.Style)
            {
                RemoveATKPlus();
                // The bonus sits 5 lower and is smaller (40 against 48) than the main number.
                mATKPlus_mc = AddBitmapText(0, 5, style, 40);
            }

            // For example, a bonus of 5 is shown as "(+5)".
            mATKPlus_mc.String = string.Format("(+{0})", plus);

        }

        private void RemoveATKPlus()
        {
            if (mATKPlus_mc != null)
            {
                mAsset_mc.removeChild(mATKPlus_mc);
                mATKPlus_mc.Destroy();
                mATKPlus_mc = null;
            }
        }


        private BitmapFontDisplay AddBitmapText(float toX, float toY, NumberStyle style, int size)
        {
            BitmapFontDisplay text = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, style, Align.RIGHT, 1f);
            text.Size = size;
            mAsset_mc.addChild(text);
            text.x = toX;
            text.y = toY;

            return text;
        }
        
    }

}
