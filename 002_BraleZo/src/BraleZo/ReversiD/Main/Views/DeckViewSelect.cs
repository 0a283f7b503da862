/*
 * A deck view that adds a select button under the deck and reports the chosen deck through a
 * callback. The constructor sets the deck height and stores the callback. It then builds the
 * footer clip before wrapping it in a button, because the button needs the clip to exist. Each
 * Update first refreshes the base deck display. It then enables the button only when the current
 * deck reports itself usable, and centres the button horizontally.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    public class DeckViewSelect : DeckView
    {
        public const float PSD_HEIGHT = 1225.0f;

        System.Action<DeckView> mSelectDeckCallback;
        UIButton mSelectButton;
        MovieClip mSelect_btn;

        public DeckViewSelect(System.Action<DeckView, ImmutableCardModel, bool> selectCardCallback,
                              System.Action<DeckView> selectDeckCardSortCallback,
                              System.Action<DeckView> selectDeckCallback) : base(selectCardCallback, selectDeckCardSortCallback, null)
        {
            mPSDDeckHeight = PSD_HEIGHT;

            mSelectDeckCallback = selectDeckCallback;

            AddFooter();
            InitSelectButton();
        }

        public override void Destroy()
        {
            mSelectButton.Destroy();
            base.Destroy();
        }

        public override void Update(ICardDeck deck)
        {
            base.Update(deck);

            mSelectButton.Enabled = mDeck.Usable();
            Scale(mSelect_btn, 1.0f);
            // Centres the button within a 966-unit width: a 600-wide button gets x = (966 - 600) *
            // 0.5 = 183.
            mSelect_btn.x = (966.0f - mSelect_btn.width) * 0.5f;
        }

        /// <summary>
        /// Passes the click sound setting through to the select button; reads return null until the
        /// button exists.
        /// </summary>
        public string SeClickEnabled
        {
            get
            {
                return null != mSelectButton ? mSelectButton.SeClickEnabled : null;
            }
            set
            {
                if (null != mSelectButton) mSelectButton.SeClickEnabled = value;
            }
        }

        void AddFooter()
        {
            mSelect_btn = LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "DeckSelectButton");
            mSelect_btn.y = 1052;
            // When first added, the button clip is sized to the plate's width.
            mSelect_btn.width = mPlate_mc.width;
            mAsset_mc.addChild(mSelect_btn);
        }

        void InitSelectButton()
        {
            mSelectButton = new UIShiftDownButton(mSelect_btn,
                sender =>
                {
                    // Usability is checked again at click time, so a press does nothing if no deck
                    // is set or the deck is not usable.
                    if (null != mDeck && mDeck.Usable()) mSelectDeckCallback(this);
                });
            mSelectButton.EnabledFrame = true;
            mSelectButton.DisabledColor = UnityEngine.Color.white;
        }
    }
}
