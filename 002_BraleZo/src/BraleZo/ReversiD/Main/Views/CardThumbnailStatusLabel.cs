/*
 * Fills the status corner of a card thumbnail according to the current CardSort. Depending on the
 * sort it shows a label clip with one value, two "+" values, skill icons, or a MAX badge in place
 * of the level. Update chooses what to show in a switch, then swaps the label or skill children
 * and sets visibility and text. Positions are derived from the maxLevel_mc child in the supplied
 * asset.
 */
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    public class CardThumbnailStatusLabel : AppDisplayObjectContainer
    {
        /// <summary>
        /// Linkage names of label clips in MAIN_PIECE; one is picked per sort.
        /// </summary>
        private const string LABEL_LEVEL = "PieceStatusLabel_LEVEL";
        private const string LABEL_ATK = "PieceStatusLabel_ATK";
        private const string LABEL_HP = "PieceStatusLabel_HP";
        private const string LABEL_REF_NO = "PieceStatusLabel_REF_NO";
        private const string LABEL_COST = "PieceStatusLabel_COST";
        private const string LABEL_PLUS = "PieceStatusLabel_PLUS";

        public ImmutableCardModel Card { get; protected set; }

        /// <summary>
        /// Read by GetValueText and LayoutLabel, so Update sets it before calling either.
        /// </summary>
        private CardSort mSort;
        private string mLabelLinkageName;

        protected MovieClip mLabel_mc;
        protected DisplayObjectContainer mSkillLabel_1_mc;
        protected DisplayObjectContainer mSkillLabel_2_mc;
        protected BitmapText mValue_1_mc;
        protected BitmapText mValue_2_mc;
        protected MovieClip mMaxLevel_mc;
        protected MovieClip mType_mc;

        /// <summary>
        /// The asset must contain maxLevel_mc and type_mc children, which AddChildren looks up.
        /// </summary>
        public CardThumbnailStatusLabel(MovieClip asset)
            : base(asset)
        {
            AddChildren();
        }

        public override void Destroy()
        {
            RemoveLabel();
            RemoveSkill();
            base.Destroy();
        }

        public void Update(ImmutableCardModel card, CardSort sort, int refNo)
        {
            this.Card = card;
            this.mSort = sort;

            // A null card hides the corner, except under REF_NO, which shows only the passed
            // refNo.
            if (this.Card == null && mSort != CardSort.REF_NO)
            {
                this.mAsset_mc.visible = false;
                return;
            }

            if (this.Card != null)
            {
                // The type clip's frame follows the card type; it is shown only under TYPE sort.
                this.mType_mc.gotoAndStop(card.CardType);
                this.mType_mc.visible = (sort == CardSort.TYPE);
            }

            // The second value is used only for PLUS (attack plus and HP plus).
            this.mValue_2_mc.visible = this.mSort == CardSort.PLUS;

            // int.MinValue stays in place for skill sorts, where the value text is hidden.
            int newStatus1 = int.MinValue;
            int newStatus2 = int.MinValue;
            string newLabelLinkageName = null;
            bool isVisibleStatosValue1 = false;
            bool isRemoveLabel = false;
            bool isAddCombo = false;

            switch (this.mSort)
            {
                // All these sorts show the card level with the level label and may swap it for the
                // MAX badge.
                case CardSort.GETTIME:
                case CardSort.RARITY:
                case CardSort.ELEMENT:
                case CardSort.LEVEL:
                case CardSort.TYPE:
                case CardSort.FAVORITE:
                case CardSort.ROOT_CARD_ID:
                    newStatus1 = this.Card.Level;
                    newLabelLinkageName = LABEL_LEVEL;
                    isVisibleStatosValue1 = true;
                    break;
                case CardSort.ATTACK:
                    newStatus1 = this.Card.ATK;
                    newLabelLinkageName = LABEL_ATK;
                    break;
                case CardSort.HP:
                    newStatus1 = this.Card.HP;
                    newLabelLinkageName = LABEL_HP;
                    break;
                case CardSort.COST:
                    newStatus1 = this.Card.Cost;
                    newLabelLinkageName = LABEL_COST;
                    break;
                case CardSort.SKILL1:
                case CardSort.SKILL2:
                    isRemoveLabel = true;
                    break;
                case CardSort.SKILL_AND_COMBO:
                    isAddCombo = true;
                    break;
                case CardSort.REF_NO:
                    newStatus1 = refNo;
                    newLabelLinkageName = LABEL_REF_NO;
                    break;
                case CardSort.PLUS:
                    newStatus1 = card.AttackPlus;
                    newStatus2 = card.HPPlus;
                    newLabelLinkageName = LABEL_PLUS;
                    break;
                // An unlisted sort leaves the label name null, so the early return below keeps the
                // previous display.
                default:
                    Debug.LogError("Invalid Sort value = " + this.mSort);
                    break;
            }

            // Nothing to draw: returns with the previous children and visibility untouched.
            if (!isRemoveLabel && !isAddCombo && newLabelLinkageName == null)
            {
                return;
            }

            this.mAsset_mc.visible = true;

            if (isRemoveLabel)
            {
                RemoveLabel();
                RemoveSkill();
                // SKILL1 shows the primary skill and SKILL2 the secondary, both in the right-hand
                // slot.
                AddSkill((this.mSort == CardSort.SKILL1) ? this.Card.Skill_Primary : this.Card.Skill_Secondary, 2);
            }
            else if (isAddCombo)
            {
                RemoveLabel();
                RemoveSkill();
                // Combo view: primary skill in the left slot, secondary in the right.
                AddSkill(this.Card.Skill_Primary, 1);
                AddSkill(this.Card.Skill_Secondary, 2);
            }
            else
            {
                RemoveSkill();
                this.mLabelLinkageName = newLabelLinkageName;
                AddLabel();
            }

            if (isVisibleStatosValue1)
            {
                // At max level the MAX badge replaces the number.
                this.mMaxLevel_mc.visible = this.Card.IsMaxLevel;
                this.mValue_1_mc.visible = !this.mMaxLevel_mc.visible;
            }
            else if (isRemoveLabel)
            {
                this.mValue_1_mc.visible = false;
                this.mMaxLevel_mc.visible = false;
            }
            else if (isAddCombo)
            {
                this.mValue_1_mc.visible = false;
                this.mMaxLevel_mc.visible = false;
            }
            else
            {
                this.mValue_1_mc.visible = true;
                this.mMaxLevel_mc.visible = false;
            }

            string text1 = GetValueText(newStatus1);
            // Writes text only when it changed.
            if (this.mValue_1_mc.Text != text1)
            {
                this.mValue_1_mc.Text = text1;
            }

            if (this.mValue_2_mc.visible)
            {
                string text2 = GetValueText(newStatus2);
                if (this.mValue_2_mc.Text != text2)
                {
                    this.mValue_2_mc.Text = text2;
                }
            }
        }

        protected void AddChildren()
        {
            // AddMaxLevel must come first: AddValueTexts places the texts relative to
            // mMaxLevel_mc.x.
            AddMaxLevel();
            AddValueTexts();
            AddType();
        }

        private string GetValueText(int newValue)
        {
            // Example: 12 gives "12" normally and "+12" under PLUS.
            return (this.mSort != CardSort.PLUS) ? (newValue + string.Empty) : ("+" + newValue);
        }

        private void AddLabel()
        {
            RemoveLabel();
            this.mLabel_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_PIECE, this.mLabelLinkageName);
            this.mAsset_mc.addChild(this.mLabel_mc);
            LayoutLabel();
        }

        private void LayoutLabel()
        {
            // Right-aligns the label against the MAX badge's x. PLUS moves it 3 further left and
            // up to y −38.
            float x = this.mMaxLevel_mc.x - this.mLabel_mc.width;
            bool isPlus = (this.mSort == CardSort.PLUS);
            this.mLabel_mc.x = (!isPlus) ? x : (x - 3);
            this.mLabel_mc.y = (!isPlus) ? 0 : -38;
        }

        private void RemoveLabel()
        {
            if (this.mLabel_mc != null)
            {
                this.mAsset_mc.removeChild(this.mLabel_mc);
                this.mLabel_mc = null;
            }
        }
        
        private void AddSkill(ISkillDef skill, int position = 1)
        {
            if (skill == null)
            {
                return;
            }

            // Returns named parts: "container" always, "number" sometimes.
            var objInSkill = SkillDisplayFactory.CreateSkillIconAndLvBase(skill.Id, skill.Level, 99);
            this.mAsset_mc.addChild(objInSkill["container"]);

            if (position == 1)
            {
                // Slot 1 sits at a fixed x of −210.
                objInSkill["container"].x = -210;
                this.mSkillLabel_1_mc = objInSkill["container"];
            }
            else if (position == 2)
            {
                // Slot 2 is right-aligned so its right edge lands at x −20 whatever the icon
                // width.
                objInSkill["container"].x = -20 - objInSkill["container"].width;
                this.mSkillLabel_2_mc = objInSkill["container"];
            }

            if (objInSkill.ContainsKey("number"))
            {
                var objNum = objInSkill["number"];
                float objScale = 1.2f;
                // Enlarges the skill level number to 1.2 on both axes.
                objInSkill["number"].scaleY = objScale;
                objNum.scaleX =  objScale;
            }

            // Skill icons sit 15 above the MAX badge.
            objInSkill["container"].y = this.mMaxLevel_mc.y - 15;
        }

        private void RemoveSkill()
        {
            if (this.mSkillLabel_1_mc != null)
            {
                this.mAsset_mc.removeChild(this.mSkillLabel_1_mc);
                this.mSkillLabel_1_mc = null;
            }
            if (this.mSkillLabel_2_mc != null)
            {
                this.mAsset_mc.removeChild(this.mSkillLabel_2_mc);
                this.mSkillLabel_2_mc = null;
            }
        }

        private void AddSkillAndCombo(ISkillDef skill, ISkillDef comboSkill)
        {
            AddSkill(comboSkill, 1);
        }

        private void AddMaxLevel()
        {
            this.mMaxLevel_mc = AsMovieClip(this.mAsset_mc, "maxLevel_mc");
            this.mMaxLevel_mc.visible = false;
        }

        private void AddType()
        {
            this.mType_mc = AsMovieClip(this.mAsset_mc, "type_mc");
            this.mType_mc.visible = false;
            // Held on its current frame until Update picks one with gotoAndStop.
            this.mType_mc.stop();
        }
        
        private void AddValueTexts()
        {
            // Both values are right-aligned 8 left of the MAX badge: value 1 at y 28, value 2
            // above it at y −10.
            this.mValue_1_mc = CreateText(BitmapTextType.PIECE, TextAlignment.Right, TextBaseline.TOP, this.mMaxLevel_mc.x - 8, 28);
            this.mValue_2_mc = CreateText(BitmapTextType.PIECE, TextAlignment.Right, TextBaseline.TOP, this.mMaxLevel_mc.x - 8, -10);

            this.mAsset_mc.addChild(this.mValue_1_mc);
            this.mAsset_mc.addChild(this.mValue_2_mc);
        }

        private BitmapText CreateText(BitmapTextType type, TextAlignment align, TextBaseline baseline, float positionX, float PositionY)
        {
            var text = new BitmapText(type, align, baseline);
            text.x = positionX;
            text.y = PositionY;
            return text;
        }
    }
}
