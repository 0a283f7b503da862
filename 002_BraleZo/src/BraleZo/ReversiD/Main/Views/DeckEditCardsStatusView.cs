/*
 * Builds the deck editor's status footer from a library asset. The footer holds a row of total
 * labels, a strip of card slots, and auto, complete and clear buttons that pass clicks to the
 * callbacks given to the constructor. Callers send totals through Update and cards through AddCard
 * and RemoveCard. Update and ClearAll also choose which of the auto and complete buttons is shown,
 * based on the card count.
 */
using System;
using System.Linq;
using pumpkin.events;
using pumpkin.display;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Assets;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    public class DeckEditCardsStatusView : AppDisplayObjectContainer
    {
        /// <summary>
        /// AddChildren must run first, because UpdateButtons reads the card view and the buttons
        /// that it creates.
        /// </summary>
        public DeckEditCardsStatusView(Action autoCallback, Action completeCallback, Action clearCallback)
        {
            AddChildren(autoCallback, completeCallback, clearCallback);
            UpdateButtons();
            Layout();
        }

        public override void Destroy()
        {
            mCards_mc.Destroy();
            mClearButton.Destroy();
            mCompleteButton.Destroy();
            mAutoButton.Destroy();
            base.Destroy();
        }

        /// <summary>
        /// Sets the labels to zero totals and empties the card strip. It then checks the buttons
        /// again, which with no cards shows the auto button, and restores the white tint.
        /// </summary>
        public void ClearAll()
        {
            mLabels_mc.ClearAll();
            mCards_mc.ClearAll();
            UpdateButtons();
            EnableCompleteButton(true);
        }

        /// <summary>
        /// Tints the complete and auto buttons together: white when the flag is true, otherwise the
        /// complete button's disabled color.
        /// </summary>
        public void EnableCompleteButton(bool enabled)
        {
            UnityEngine.Color color = enabled ? UnityEngine.Color.white : mCompleteButton.DisabledColor;

            mCompleteButton.DefaultColor = color;
            mAutoButton.DefaultColor = color;
            mCompleteButton.Enabled = true;
            mAutoButton.Enabled = true;
        }

        public void Update(int totalHP, int totalCost, int totalAtk, int maxCost)
        {
            mLabels_mc.Update(totalHP, totalCost, totalAtk, maxCost);
            UpdateButtons();
        }

        /// <summary>
        /// Only the card strip changes here; which button is visible is updated on the next Update
        /// or ClearAll.
        /// </summary>
        public void AddCard(ImmutableCardModel card)
        {
            mCards_mc.AddCard(card);
        }

        public void RemoveCard(ImmutableCardModel card)
        {
            mCards_mc.RemoveCard(card);
        }

        public int Count
        {
            get { return mCards_mc.Cards.Count; }
        }

        /// <summary>
        /// Looks the clip up in the asset on every read instead of storing it; InitAutoButton wraps
        /// this same clip.
        /// </summary>
        public MovieClip AutoButton
        {
            get
            {
                return AsMovieClip(mAsset_mc, "auto_btn");
            }
        }

        private void AddChildren(Action autoCallback, Action completeCallback, Action clearCallback)
        {
            // The asset must be added first, because every later step finds or attaches its
            // children through mAsset_mc.
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "DeckEditCardsViewStatus"));
            InitAutoButton(autoCallback);
            InitCompleteButton(completeCallback);
            InitClearButton(clearCallback);
            AddCardsView();
            AddLabels();
        }

        private void AddLabels()
        {
            mLabels_mc = new DeckEditStatusLabelsView();
            mAsset_mc.addChild(mLabels_mc);
            mLabels_mc.x = 0;
            mLabels_mc.y = 0;
        }

        private void AddCardsView()
        {
            mCards_mc = new CardBoxFooterSlotView(CardSlotStyle.DECK_EDIT_SLOT);
            mAsset_mc.addChild(mCards_mc);
            mCards_mc.x = 195;
            mCards_mc.y = 88;
        }

        private void InitAutoButton(Action callback)
        {
            mAutoButton = new UIShiftDownButton(AutoButton, (UIButton sender) =>
            {
                callback();
            });
        }

        private void InitCompleteButton(Action callback)
        {
            MovieClip completeButton = AsMovieClip(mAsset_mc, "complete_btn");

            mCompleteButton = new UIShiftDownButton(completeButton, (UIButton sender) =>
            {
                callback();
            });
        }

        private void InitClearButton(Action callback)
        {
            MovieClip clearButton = AsMovieClip(mAsset_mc, "clear_btn");

            mClearButton = new UIShiftDownButton(clearButton, (UIButton sender) =>
            {
                callback();
            });
        }

        /// <summary>
        /// Exactly one of auto and complete is visible: with 15 cards auto shows and complete
        /// hides, and at 16 or more it is the other way round.
        /// </summary>
        private void UpdateButtons()
        {
            mAutoButton.Asset.visible = mCards_mc.Cards.Count < 16;
            mCompleteButton.Asset.visible = !mAutoButton.Asset.visible;
        }

        private UIShiftDownButton mAutoButton;
        private UIShiftDownButton mCompleteButton;
        private UIShiftDownButton mClearButton;
        private DeckEditStatusLabelsView mLabels_mc;
        private CardBoxFooterSlotView mCards_mc;
    }
}
