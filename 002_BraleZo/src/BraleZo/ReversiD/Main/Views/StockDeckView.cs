/*
 * A deck view for stored decks that makes the deck name tappable and enables the deck menu button.
 * It passes the card, sort and optional empty-deck callbacks to DeckView. It keeps its own name
 * callback and sets the base menu callback used by the base menu button.
 */
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using System;

namespace BraleZo.ReversiD.Main.Views
{
    public class StockDeckView : DeckView
    {
        UIButton mDeckNameButton;
        System.Action<DeckView> mDeckNameCallback;

        public StockDeckView(System.Action<DeckView> nameCallback,
                             System.Action<DeckView> menuCallback,
                             System.Action<DeckView, ImmutableCardModel, bool> selectCardCallback,
                             System.Action<DeckView> selectDeckCardSortCallback,
                             System.Action<DeckView> emptyDeckCallback = null) : base(selectCardCallback, selectDeckCardSortCallback, emptyDeckCallback)
        {
            mDeckNameCallback = nameCallback;
            mDeckMenuCallback = menuCallback;

            InitButtons();
        }

        public override void Destroy()
        {
            base.Destroy();
            mDeckNameButton.Destroy();
        }

        /// <summary>
        /// Tells the base view to hide the maximum cost for stored decks.
        /// </summary>
        protected override bool HideMaxCost { get { return true; } }

        void InitButtons()
        {
            // Wraps the base name clip as a plain button; a tap hands this view to the name
            // callback when one is set.
            mDeckNameButton = new UIButton(mName_mc,
                sender =>
                {
                    if (null != mDeckNameCallback) mDeckNameCallback(this);
                });

            // mDeckMenuButton comes from the base class and is enabled here, after the constructor
            // has set mDeckMenuCallback.
            mDeckMenuButton.Enabled = true;
        }
    }
}
