/*
 * Shows "+N" numbers for what changed between a card's earlier and current state: level, HP plus,
 * HP, attack plus, attack, and both skill levels. Each Progress call first removes all earlier
 * numbers, then adds one PlusNumberView per stat, including zero or negative differences. The HP
 * and attack numbers are shifted left depending on the width of the plus values.
 */
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
    public class CardDetailViewPowerUpDisplay : AppDisplayObjectContainer
    {
        public CardDetailViewPowerUpDisplay()
        {
            AddChildren();
            Layout();
        }
        public override void Destroy()
        {
            // The children are PlusNumberViews added by Progress; they are removed before the base
            // container is destroyed.
            mAsset_mc.removeAllChildren();
            base.Destroy();
        }

        public void Reset()
        {
            mAsset_mc.removeAllChildren();
        }

        public void Progress(ImmutableCardModel card, ImmutableCardModel beforeCard)
        {
            // Reset
            Reset();
            // Reset runs first, so passing null clears the display and adds nothing.
            if (card == null || beforeCard == null) { return; }

            int diff = card.Level - beforeCard.Level;
            AddPlus(diff, 566f, 26f);

            // HP Plus
            diff = card.HPPlus - beforeCard.HPPlus;
            AddPlus(diff, 625, 100);

            // HP 
            diff = card.HP - beforeCard.HP;
            // For example, HPPlus 5 gives an offset of 80, so the HP difference is drawn at x 545.
            // HPPlus 12 gives 99, so x 526. HPPlus 0 leaves it at 625.
            int o = this.GetWordSpacingByPlus(card.HPPlus);
            AddPlus(diff, 625 - o, 98);

            // ATK Plus
            diff = card.AttackPlus - beforeCard.AttackPlus;
            AddPlus(diff, 988, 100);

            // ATK
            diff = card.ATK - beforeCard.ATK;
            o = this.GetWordSpacingByPlus(card.AttackPlus);
            AddPlus(diff, 988 - o, 98);

            AddSkill(995f, 247f, card.Skill_Primary, beforeCard.Skill_Primary);
            AddSkill(995f, 465f, card.Skill_Secondary, beforeCard.Skill_Secondary);
        }

        private void AddChildren()
        {
            // Passes null, so the container is given an asset with no prebuilt children and every
            // number is added at runtime.
            AddAsset(null);
        }

        private void AddPlus(int diff, float toX, float toY)
        {
            PlusNumberView view = null;
            view = new PlusNumberView(diff);
            mAsset_mc.addChild(view);
            view.x = toX;
            view.y = toY;
        }

        private void AddSkill(float toX, float toY, ISkillDef after, ISkillDef before)
        {
            // If either skill is missing, no number is added for that slot.
            if (after == null || before == null) { return; }
            int diff = after.Level - before.Level;
            AddPlus(diff, toX, toY);
        }

        /// <summary>
        /// Returns 0 for a plus of 0, 80 for plus values below 10, and 99 otherwise. Negative
        /// values also give 80.
        /// </summary>
        private int GetWordSpacingByPlus(int plus)
        {
            return plus == 0 ? 0 : (plus < 10 ? 80 : 99);
        }
    }
}
