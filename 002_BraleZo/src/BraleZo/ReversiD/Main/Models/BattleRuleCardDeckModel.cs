/*
 * Wraps a card deck so that an optional deck rule can tighten its cost cap and its completeness
 * checks. When no rule is set, or the rule reports none, it falls back to the base deck behaviour.
 * GetMaxCost and GetIncompleteReasons both read the same stored rule.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using System.Collections.Generic;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Models
{
    public class BattleRuleCardDeckModel : CardDeckModel
    {
        private DeckRuleModel mDeckRule = null;
        
        public BattleRuleCardDeckModel(ICardDeck targetDeck, DeckRuleModel deckRule) : base(targetDeck)
        {
            mDeckRule = deckRule;
        }

        public bool HasDeckRule
        {
            get
            {
                return (mDeckRule != null && mDeckRule.HasRule);
            }
        }

        /// <summary>
        /// The cap is chosen in this order: a positive DeckCost, then 180 for an official rule,
        /// otherwise the base cap. For example, DeckCost 0 with IsOfficialRule true gives 180.
        /// </summary>
        public override int GetMaxCost()
        {
            if (mDeckRule == null || HasDeckRule == false)
                return base.GetMaxCost();

            if (mDeckRule.DeckCost > 0)
                return mDeckRule.DeckCost;

            if (mDeckRule.IsOfficialRule)
                return 180;

            return base.GetMaxCost();
        }

        /// <summary>
        /// Adds RULE_VIOLATION to the base reasons in two cases: an official rule finds no deck
        /// master, or a non-official rule names a target master the deck does not match. A target
        /// of NONE imposes nothing.
        /// </summary>
        public override List<IncompleteDeckReason> GetIncompleteReasons()
        {
            List<IncompleteDeckReason> reasons = base.GetIncompleteReasons();
            if (mDeckRule == null || HasDeckRule == false)
                return reasons;

            if(mDeckRule.IsOfficialRule)
            {
                if (DeckMasterHelper.GetDeckMaster(this) == DeckMaster.NONE)
                    reasons.Add(IncompleteDeckReason.RULE_VIOLATION);
            }
            else
            {
                if (mDeckRule.TargetDeckMaster != DeckMaster.NONE &&
                    DeckMasterHelper.GetDeckMaster(this) != mDeckRule.TargetDeckMaster)
                    reasons.Add(IncompleteDeckReason.RULE_VIOLATION);
            }

            return reasons;
        }
    }
}
