/*
 * Footer panel for picking cards to sell. It keeps the selected cards in a cards view and shows
 * the gold and reverse-coin totals their sale would give. AddCard and RemoveCard forward to the
 * cards view and then recount both totals from every selected card. The complete and clear buttons
 * pass this panel to the owner's callbacks, so the owner can read Count or call ClearAll. The
 * constructor builds the children and lays them out in one go.
 */
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
    public class SaleViewStatus : AppDisplayObjectContainer
    {
        public SaleViewStatus(Action<SaleViewStatus> completeCallback, Action<SaleViewStatus> clearCallback)
        {
            AddChildren(completeCallback, clearCallback);
            Layout();
        }

        public override void Destroy()
        {
            // Clearing first empties the cards view before it and the displays are destroyed.
            ClearAll();

            mCards_mc.Destroy();
            mCompleteButton.Destroy();
            mClearButton.Destroy();
            mGold_txt.Destroy();
            mReverseCoin_txt.Destroy();

            base.Destroy();
        }

        /// <summary>
        /// Empties the selection and sets both displays back to 0. It does not go through Update.
        /// </summary>
        public void ClearAll()
        {
            mCards_mc.ClearAll();

            mGold_txt.Num = 0;
            mReverseCoin_txt.Num = 0;
        }

        public void AddCard(ImmutableCardModel card)
        {
            mCards_mc.AddCard(card);

            Update();
        }

        public void RemoveCard(ImmutableCardModel card)
        {
            mCards_mc.RemoveCard(card);

            Update();
        }

        public int Count => mCards_mc.Cards.Count;

        private void AddChildren(Action<SaleViewStatus> completeCallback, Action<SaleViewStatus> clearCallback)
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.CARD_BOX, "SaleViewStatus"));

            InitCompleteButton(completeCallback);
            InitClearButton(clearCallback);
            AddCardsView();
            AddGold();
            AddReverseCoin();
        }

        private void AddCardsView()
        {
            mCards_mc = new CardBoxFooterStatusCardsView();
            mAsset_mc.addChild(mCards_mc);
            mCards_mc.x = 180;
            mCards_mc.y = 127;
        }

        private void AddGold()
        {
            mGold_txt = NumberDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD100, Align.RIGHT, 1.1f);
            mGold_txt.Size = 44;
            mAsset_mc.addChild(mGold_txt);
            mGold_txt.x = 960;
            mGold_txt.y = 24;

            mGold_txt.Num = 0;
        }

        private void AddReverseCoin()
        {
            mReverseCoin_txt = NumberDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.EMERALD100, Align.RIGHT, 1.1f);
            mReverseCoin_txt.Size = 44;
            mAsset_mc.addChild(mReverseCoin_txt);
            mReverseCoin_txt.x = 960;
            mReverseCoin_txt.y = 62;

            mReverseCoin_txt.Num = 0;
        }

        private void InitCompleteButton(Action<SaleViewStatus> callback)
        {
            var asset = AsMovieClip(mAsset_mc, "complete_btn");
            mCompleteButton = new UIShiftDownButton(asset, (sender) =>
            {
                callback(this);
            });
        }

        private void InitClearButton(Action<SaleViewStatus> callback)
        {
            var asset = AsMovieClip(mAsset_mc, "clear_btn");
            mClearButton = new UIShiftDownButton(asset, (sender) =>
            {
                callback(this);
            });
        }

        /// <summary>
        /// Recounts from scratch rather than adding or subtracting per card, so the totals always
        /// match the current selection. Sums are kept in long. Each entry's Value.Card gives the
        /// unit sale price and reverse coin.
        /// </summary>
        private void Update()
        {
            var sumGold = 0L;
            var sumReverseCoin = 0L;
            foreach (var card in mCards_mc.Cards)
            {
                sumGold += card.Value.Card.SalePrice;
                sumReverseCoin += card.Value.Card.SaleReverseCoin;
            }
            mGold_txt.String = sumGold + string.Empty;
            mReverseCoin_txt.String = sumReverseCoin + string.Empty;
        }

        private UIButton mCompleteButton;
        private UIButton mClearButton;
        private CardBoxFooterStatusCardsView mCards_mc;
        private NumberDisplay mGold_txt;
        private NumberDisplay mReverseCoin_txt;
    }
}
