/*
 * A panel that shows a strip of favourite cards with a decision button and a clear button. The
 * constructor builds the asset, both buttons and the slot strip, and lays them out. It then fills
 * the strip with each card from the given list, in list order. Adding, removing and clearing cards
 * are forwarded to the slot strip. Each button hands this view to its callback, so the caller can
 * act on the current selection.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
    public class FavoriteCardBoxStatusView : AppDisplayObjectContainer
    {
        CardBoxFooterSlotView mSlotCards_mc;

        UIButton mSelectButton;
        UIButton mClearButton;

        public FavoriteCardBoxStatusView(List<ImmutableCardModel> favoritesList,
                                         System.Action<FavoriteCardBoxStatusView> selectionCallback,
                                         System.Action<FavoriteCardBoxStatusView> clearCallback)
        {
            AddChildren(selectionCallback, clearCallback);
            Layout();

            // favoritesList must be non-null; an empty list leaves the strip empty.
            foreach (ImmutableCardModel card in favoritesList)
            {
                AddCard(card);
            }
        }

        public override void Destroy()
        {
            // The slots are emptied before the strip and the buttons are destroyed, and the base
            // class is torn down last.
            ClearAll();
            mSlotCards_mc.Destroy();
            mSelectButton.Destroy();
            mClearButton.Destroy();
            
            base.Destroy();
        }

        public void AddCard(ImmutableCardModel card)
        {
            mSlotCards_mc.AddCard(card);
        }

        public void RemoveCard(ImmutableCardModel card)
        {
            mSlotCards_mc.RemoveCard(card);
        }

        public void ClearAll()
        {
            mSlotCards_mc.ClearAll();
        }

        void AddChildren(System.Action<FavoriteCardBoxStatusView> selectCallback,
                         System.Action<FavoriteCardBoxStatusView> clearCallback)
        {
            // The asset is added first because both buttons are looked up inside mAsset_mc and the
            // slot strip is placed on it.
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.FAVORITE_SELECTION, "FavoriteSelection"));
            mSelectButton = CreateButton("decision_btn", selectCallback);
            mClearButton = CreateButton("clear_btn", clearCallback);
            AddCardsView();
        }

        void AddCardsView()
        {
            mSlotCards_mc = new CardBoxFooterSlotView(CardSlotStyle.FAVORITE_SLOT);
            mAsset_mc.addChild(mSlotCards_mc);
            // Fixed position of the slot strip inside the asset.
            mSlotCards_mc.x = 155;
            mSlotCards_mc.y = 10;
        }

        UIButton CreateButton(string buttonName, System.Action<FavoriteCardBoxStatusView> callback)
        {
            return new UIShiftDownButton(AsMovieClip(mAsset_mc, buttonName), sender =>
            {
                // The callback is called without a null check, so both callbacks given to the
                // constructor must be non-null.
                callback(this);
            });
        }
    }
}
