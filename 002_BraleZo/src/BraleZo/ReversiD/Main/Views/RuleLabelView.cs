/*
 * Shows the entry-rule label and the deck-rule label side by side. Each label is created lazily by
 * the first Update whose rule has HasRule set, and is then kept and refreshed on later calls.
 * Update runs in a fixed order: create, refresh, then lay out. Layout reads the entry label's
 * width, so the labels must be refreshed before they are placed.
 */
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
    public class RuleLabelView : AppDisplayObjectContainer
    {
        private ImmutableEntryRuleModel mEntryRule;
        private IDeckRule mDeckRule;
        private EntryRuleLabel mEntryLabel_mc;
        private DeckRuleLabel mDeckLabel_mc;

        /// <summary>
        /// Horizontal gap between the entry label and the deck label.
        /// </summary>
        private readonly float LABEL_SPACING = 9;

        public RuleLabelView()
        {
            AddAsset(null);
        }

        public override void Destroy()
        {
            RemoveEntryLabel();
            RemoveDeckLabel();
            base.Destroy();
        }

        public void Update(ImmutableEntryRuleModel entryRule, IDeckRule deckRule)
        {
            // Both rules must be non-null, because the two AddIfRequired methods read HasRule on
            // them.
            mEntryRule = entryRule;
            mDeckRule = deckRule;
            AddEntryLabelIfRequired();
            AddDeckLabelIfRequired();
            UpdateEntryLabel();
            UpdateDeckLabel();
            Layout();
        }

        protected override void Layout()
        {
            base.Layout();
            // With only one label present nothing is moved, so a lone deck label stays at its
            // current x.
            if (mDeckLabel_mc == null || mEntryLabel_mc == null || mEntryRule == null)
            {
                return;
            }
            // An entry label 200 wide puts the deck label at x 209. If the entry rule no longer
            // has a rule, the deck label moves to x 0, even though the entry label still exists.
            mDeckLabel_mc.x = mEntryRule.HasRule ? mEntryLabel_mc.width + LABEL_SPACING : 0;
        }

        private void AddEntryLabelIfRequired()
        {
            // Once created, the label is kept even if a later rule has HasRule false.
            // UpdateEntryLabel then passes that rule on to it.
            if (mEntryLabel_mc != null || !mEntryRule.HasRule)
            {
                return;
            }
            mEntryLabel_mc = new EntryRuleLabel();
            mAsset_mc.addChild(mEntryLabel_mc);
        }

        private void UpdateEntryLabel()
        {
            if (mEntryLabel_mc == null)
            {
                return;
            }
            mEntryLabel_mc.Update(mEntryRule);
        }

        private void RemoveEntryLabel()
        {
            if (mEntryLabel_mc == null)
            {
                return;
            }
            mEntryLabel_mc.Destroy();
        }

        private void AddDeckLabelIfRequired()
        {
            // Same lazy rule as the entry label: it is created on the first deck rule that has a
            // rule and is never created again.
            if (mDeckLabel_mc != null || !mDeckRule.HasRule)
            {
                return;
            }
            mDeckLabel_mc = new DeckRuleLabel();
            mAsset_mc.addChild(mDeckLabel_mc);
        }

        private void UpdateDeckLabel()
        {
            if (mDeckLabel_mc == null)
            {
                return;
            }
            mDeckLabel_mc.Update(mDeckRule);
        }

        private void RemoveDeckLabel()
        {
            if (mDeckLabel_mc == null)
            {
                return;
            }
            mDeckLabel_mc.Destroy();
        }
    }
}
