/*
 * Extends the deck view with editing controls: a footer holding change-leader and edit-cards
 * buttons placed under the plate, a tappable deck name that requests a rename, and the deck menu
 * wired to a clear-deck callback. Update runs the base refresh first, then enables these controls
 * only for deck types that DeckHelper allows editing. The layout height grows to 1180 to include
 * the footer.
 */
using System;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Views
{
    public class DeckViewEdit : DeckView
    {
        public const float PSD_HEIGHT = 1180f;

        private Action<DeckView> mEditDeckCallback;
        private Action<DeckView> mChangeLeaderCallback;
        private Action<DeckView> mChangeDeckNameCallback;
        private UIShiftDownButton mEditCardsButton;
        private UIShiftDownButton mChangeLeaderButton;
        private UIButton mChangeDeckNameButton;

        private MovieClip mFooter_mc;

        /// <summary>
        /// The edit callback is also passed to the base as the empty-deck callback, so tapping an
        /// unusable deck's table opens editing. The clear-deck callback becomes the deck menu
        /// action.
        /// </summary>
        public DeckViewEdit(
            Action<DeckView, ImmutableCardModel, /* bool isLongTouch */bool> selectCardCallback,
            Action<DeckView> selectDeckCardSortCallback,
            Action<DeckView> selectEditDeckCallback,
            Action<DeckView> selectChangeLeaderCallback,
            Action<DeckView> selectClearDeckCallback,
            Action<DeckView> selectChangeDeckNameCallback)
            : base(
                selectCardCallback,
                selectDeckCardSortCallback,
                selectEditDeckCallback)
        {
            // Set before ContainInRect runs so that fitting covers the plate plus the footer.
            mPSDDeckHeight = PSD_HEIGHT;
            mEditDeckCallback = selectEditDeckCallback;
            mChangeLeaderCallback = selectChangeLeaderCallback;
            mDeckMenuCallback = selectClearDeckCallback;
            mChangeDeckNameCallback = selectChangeDeckNameCallback;

            AddFooter();

            InitEditableButtons();
        }

        /// <summary>
        /// The base teardown runs first, then the footer and name buttons are destroyed.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            mEditCardsButton.Destroy();
            mChangeLeaderButton.Destroy();
            mChangeDeckNameButton.Destroy();
        }

        public override void Update(ICardDeck deck)
        {
            base.Update(deck);
            var editable = DeckHelper.EditableDeckType(deck.Type);
            mDeckMenuButton.Enabled = editable;
            // Renaming also requires at least one card in the deck.
            mChangeDeckNameButton.Enabled = editable && !deck.IsEmpty();
            mChangeLeaderButton.Enabled = editable;
            mEditCardsButton.Enabled = editable;
            mFooter_mc.visible = editable;
        }

        private void AddFooter()
        {
            mFooter_mc = LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "DeckEditButtons");
            // Placed directly below the 1052-unit plate.
            mFooter_mc.y = PSD_PLATE_HEIGHT;
            mAsset_mc.addChild(mFooter_mc);
        }

        private void InitEditableButtons()
        {
            var btnChangeLeader = mFooter_mc.AsMovieClip("changeLeader_btn");
            mChangeLeaderButton = new UIShiftDownButton(btnChangeLeader, delegate(UIButton sender)
            {
                mChangeLeaderCallback(this);
            });
            var btnEdit = mFooter_mc.AsMovieClip("editCards_btn");
            mEditCardsButton = new UIShiftDownButton(btnEdit, delegate(UIButton sender)
            {
                mEditDeckCallback(this);
            });
            // The name clip itself acts as the rename button. It stays disabled until Update
            // decides whether the deck is editable, and it stays white while disabled.
            mChangeDeckNameButton = new UIButton(mName_mc, delegate(UIButton sender)
            {
                if (mChangeDeckNameCallback != null)
                {
                    mChangeDeckNameCallback(this);
                }
            });
            mChangeDeckNameButton.DisabledColor = Color.white;
            mChangeDeckNameButton.Enabled = false;
        }
    }
}
