/*
 * A panel that explains why a deck cannot be used, with one graphic per reason and an optional
 * footer holding edit and rule buttons. It is built empty. Callers set the edit and rule
 * callbacks, then call Update, which stores the deck and reasons, rebuilds the reason list and
 * lays everything out. Layout stacks the title, the reasons and the footer vertically. It hides
 * the rule button when the deck has no regulation text. Both buttons pass the deck from the last
 * Update to their callback, if one is set.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Main.Views
{
    public class IncompleteDeckReasonView : AppDisplayObjectContainer
    {
        System.Action<ICardDeck> mEditDeckCallback;
        System.Action<ICardDeck> mRuleCallback;
        bool mDisplayFooter;
        ICardDeck mDeck;
        List<IncompleteDeckReason> mReasons;

        UIShiftDownButton mEditButton;
        UIShiftDownButton mRuleButton;
        UIShiftDownButton mClearDeckButton;

        MovieClip mContainer_mc;
        MovieClip mTitle_mc;
        DisplayObjectContainer mReasons_mc;
        MovieClip mFooter_mc;
        MovieClip mBase_mc;

        /// <summary>
        /// Update must run before Layout, because Layout reads mReasons_mc, which only AddReasons
        /// creates.
        /// </summary>
        public IncompleteDeckReasonView()
        {
            AddChildren();
        }

        public override void Destroy()
        {
            base.Destroy();
            mEditButton.Destroy();
            mRuleButton.Destroy();
        }

        public void SetEditCallback(System.Action<ICardDeck> editDeckCallbac)
        {
            mEditDeckCallback = editDeckCallbac;
        }
        public void SetRuleCallback(System.Action<ICardDeck> ruleCallback)
        {
            mRuleCallback = ruleCallback;
        }

        public  void Update(bool displayFooter, ICardDeck deck, List<IncompleteDeckReason> reasons)
        {
            mDisplayFooter = displayFooter;
            mDeck = deck;
            mReasons = reasons;

            AddReasons();
            Layout();
        }

        protected override void Layout()
        {
            base.Layout();

            // Reasons start 30 units below the title's bottom edge.
            mReasons_mc.y = mTitle_mc.y + mTitle_mc.height + 30;

            // mDeck is read only in the footer branch, so Update may pass a null deck when
            // displayFooter is false.
            if (false == mDisplayFooter)
            {
                mFooter_mc.visible = false;
                mFooter_mc.x = 0;
                mFooter_mc.y = 0;
            }
            else
            {
                mFooter_mc.visible = true;

                if (string.IsNullOrEmpty(mDeck.Info.RegulationText))
                {
                    mRuleButton.Asset.visible = false;
                    mEditButton.Asset.x = 0;
                }
                else
                {
                    mRuleButton.Asset.visible = true;
                    // With regulation text, the edit button sits 20 units right of the rule
                    // button: a 200-wide rule button puts edit at x = 220.
                    mEditButton.Asset.x = mRuleButton.Asset.width + 20;                    
                }

                mFooter_mc.x = 0;
                // Centres the footer in the container's width, then places it 40 units below the
                // last reason.
                mFooter_mc.x = (mContainer_mc.width - mFooter_mc.width) * 0.5f;
                mFooter_mc.y = mReasons_mc.y + mReasons_mc.height + 40;
            }

            // Places the container 45% of the way into the base's spare height, slightly above
            // centre: base 1000 and container 600 give y = 180.
            mContainer_mc.y = (mBase_mc.height - mContainer_mc.height) * 0.45f;
        }

        void AddChildren()
        {
            var asset_mc = LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "IncompleteDeckReasonView");
            AddAsset(asset_mc);

            mContainer_mc = AsMovieClip(mAsset_mc, "container_mc");
            mTitle_mc = AsMovieClip(mContainer_mc, "title_mc");
            mBase_mc = AsMovieClip(mAsset_mc, "base_mc");

            AddFooter();
        }

        void AddReasons()
        {
            // Each Update rebuilds the list from scratch, removing the previous reason graphics.
            RemoveReasons();

            mReasons_mc = new AppDisplayObjectContainer();
            mContainer_mc.addChild(mReasons_mc);

            float posY = 0;

            // The set drops duplicate reasons so each graphic appears at most once; HashSet
            // enumeration order is not guaranteed to follow the list.
            var reasons = new HashSet<IncompleteDeckReason>(mReasons);

            foreach (IncompleteDeckReason r in reasons)
            {
                var reason = CreateReason(r);
                if (null != reason)
                {
                    reason.y = posY;
                    mReasons_mc.addChild(reason);
                    // The next item goes 20 units below everything added so far: after a 100-high
                    // first item, the second lands at y = 120.
                    posY = mReasons_mc.height + 20;
                }
            }
        }

        MovieClip CreateReason(IncompleteDeckReason reason)
        {
            string linkedageAssetName = null;

            switch(reason)
            {
                case IncompleteDeckReason.SHORT_CARD:
                    linkedageAssetName = "IncompleteType_ShortCard";
                    break;

                case IncompleteDeckReason.COST_OVER:
                    linkedageAssetName = "IncompleteType_CostOver";
                    break;

                case IncompleteDeckReason.RULE_VIOLATION:
                    linkedageAssetName = "IncompleteType_DeckRule";
                    break;
            }

            // A reason with no matching asset returns null and AddReasons skips it.
            if (null == linkedageAssetName) return null;

            return LinkageSWF.CreateMovieClip(LinkageSWF.DECK, linkedageAssetName);
        }

        void RemoveReasons()
        {
            if (null != mReasons_mc)
            {
                mContainer_mc.removeChild(mReasons_mc);
                mReasons_mc = null;
            }
        }

        void AddFooter()
        {
            mFooter_mc = AsMovieClip(mContainer_mc, "footer_mc");

            InitFooterButtons();
        }

        void InitFooterButtons()
        {
            var edit_mc = AsMovieClip(mFooter_mc, "edit_btn");
            mEditButton = new UIShiftDownButton(edit_mc, sender =>
            {
                // Uses the deck stored by the last Update, which is null if Update has not run.
                if (null != mEditDeckCallback) mEditDeckCallback(mDeck);
            });

            var rule_mc = AsMovieClip(mFooter_mc, "rule_btn");
            mRuleButton = new UIShiftDownButton(rule_mc, sender =>
            {
                if (null != mRuleCallback) mRuleCallback(mDeck);
            });
        }
    }
}
