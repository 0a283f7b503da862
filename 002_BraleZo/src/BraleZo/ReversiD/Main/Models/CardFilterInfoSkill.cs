/*
 * Offers a card filter with three checkable options (same skill, same combo skill and same fairy),
 * each judged against the single power-up card given at construction. The constructor builds one
 * first-level entry and then one second-level entry per title, with indices 0 to 2. Each index
 * selects the matching entry in mTypeList, mTitleList, the icon switch and the persistence key
 * suffix, so all four must keep the same order. Filter turns the checked indices into types and
 * merges the helper results for each type.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// Skill like character type.
    /// </summary>
    public class CardFilterInfoSkill : AbstractCardFilterInfo
    {
        readonly List<CardFilterType> mTypeList = new List<CardFilterType>
        {
            CardFilterType.SAME_SKILL,
            CardFilterType.SAME_COMBO_SKILL,
            CardFilterType.SAME_TRIBE_FAIRY,
        };

        readonly List<string> mTitleList = new List<string>
        {
            "同スキル",
            "同コンボスキル",
            "スキルフェアリー",
        };

        /// <summary>
        /// Reference card passed to each helper in Filter; an option keeps the cards that share its
        /// trait with this card.
        /// </summary>
        ImmutableCardModel mPowerUpCard = null;

        public CardFilterInfoSkill(string persistatnGroup, ImmutableCardModel powerUpCard)
            : base(persistatnGroup)
        {
            this.mPowerUpCard = powerUpCard;

            this.First = this.CreateFirst("同スキル＆スキルフェアリー");

            // The counter, not the lambda argument, gives each second entry its index, so the
            // entries are created as 0, 1 and 2 in title order.
            int index = 0;
            mTitleList.ForEach(tribe =>
            {
                this.SecondList.Add(this.CreateSecond(index, true));
                ++index;
            });
        }

        public override List<ImmutableCardModel> Filter(List<ImmutableCardModel> allCards)
        {
            var list = new List<CardFilterType>();

            this.GetCheckedIndexList().ForEach(index =>
            {
                list.Add(mTypeList[index]);
            });

            // With nothing checked, the input list itself is returned unfiltered rather than as a
            // copy.
            if (list.Count == 0)
            {
                return allCards;
            }

            var filteredList = new List<ImmutableCardModel>();

            list.ForEach(type =>
            {
                switch (type)
                {
                    case CardFilterType.SAME_SKILL:
                        filteredList.AddRange(Helpers.CardBoxMultiFilterHelper.FilterSameSkill(this.mPowerUpCard, allCards));
                        break;
                    case CardFilterType.SAME_COMBO_SKILL:
                        filteredList.AddRange(Helpers.CardBoxMultiFilterHelper.FilterSameComboSkill(this.mPowerUpCard, allCards));
                        break;
                    case CardFilterType.SAME_TRIBE_FAIRY:
                        filteredList.AddRange(Helpers.CardBoxMultiFilterHelper.FilterSameFairy(this.mPowerUpCard, allCards));
                        break;
                }
            });

            // Options combine as a union. A card matched by both SAME_SKILL and SAME_TRIBE_FAIRY
            // is added twice above, and Distinct keeps one copy, in order of first appearance.
            return filteredList.Distinct().ToList();
        }

        public override pumpkin.display.DisplayObject CreateTitleIcon()
        {
            return SelectMenuIconFactory.SkillFairy();
        }

        public override pumpkin.display.DisplayObject CreateSecondIconAt(int index)
        {
            switch (index)
            {
                case 0:
                    return SelectMenuIconFactory.Skill();

                case 1:
                    return SelectMenuIconFactory.ComboSkill();

                case 2:
                    return SelectMenuIconFactory.Fairy();

                // Indices outside 0 to 2 get an empty MovieClip instead of an icon.
                default:
                    return new pumpkin.display.MovieClip();
            }
        }

        protected override string GetPersistantKeySuffix(int index)
        {
            return mTypeList[index].ToString();
        }

        protected override string GetSecondTitle(int index)
        {
            return mTitleList[index].ToString();
        }
    }
}
