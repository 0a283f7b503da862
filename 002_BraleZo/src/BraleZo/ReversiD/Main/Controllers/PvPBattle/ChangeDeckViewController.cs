/*
 * Reuses the deck-selection screen to change decks before a PvP battle. The constructor fills in
 * the base controller's deck list, the active deck number, swipe history behaviour and content
 * area. ValidatePvPReady is overridden so that it always passes and shows no error.
 */
using System;
using BraleZo.ReversiD.Main.Controllers.Battle;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using pumpkin.events;

namespace BraleZo.ReversiD.Main.Controllers.PvPBattle {
  /* ---------------------------
   * PvPデッキ変更ビューコントローラ
   * ***************************/

  public class ChangeDeckViewController : SelectDeckViewController {
    public ChangeDeckViewController(DisplayObjectContainer container, bool selectable, MutableCardDeckListModel deckList, ImmutableCardDeckModel selectedDeck,
        Action<ImmutableCardDeckModel> selectDeckCallback, Action<ImmutableCardDeckModel> swipetDeckCallback = null)
      : base(container, selectable, null, selectDeckCallback, swipetDeckCallback) {
      mSelectable = selectable;
      mDeckList = deckList;
      mActiveDeckNo = selectedDeck.No;
      // Swipe history is saved only when the screen is not selectable.
      mSaveHistoryOnSwipe = !mSelectable;
      mDiposeSWFOnDestroy = false;
      // The content area sits between the navigation bar and the PvP-ready footer.
      mMaxContentRect = LayoutUtils.CalculateContentRect(LayoutUtils.NAV_BAR_H, LayoutUtils.PVP_READY_FOOTER_H);
    }

    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
      base.Appear(animated, destinationContent);
    }

    public override void Disappear(bool animated) {
      base.Disappear(animated);
    }

    public override void Destroy() {
      base.Destroy();
    }

    protected override bool ValidatePvPReady() {
      // ここではエラーを出さない
      return true;
    }
  }
}
