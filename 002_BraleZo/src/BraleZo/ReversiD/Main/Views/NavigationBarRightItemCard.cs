/*
 * Shows card holdings in a CardPossessionView as normal and reinforce counts against the box size.
 * The view is refreshed once in the constructor and again on each user data update.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Views {
  public class NavigationBarRightItemCard : NavigationBarRightItem {
    private CardPossessionView mCardPossssion_mc;

    public NavigationBarRightItemCard() {
      AddChildren();

      OnUpdateUserData(null, null);
    }

    #region override
    public override void Destroy() {
      // The view is destroyed before the base tears down the asset.
      RemovePossision();

      base.Destroy();
    }
    #endregion

    #region evnet handelr
    protected override void OnUpdateUserData(object sneder, UserDataUpdateEventArgs args) {
      var size = UserManager.Instance.User.MaxBoxSlot;
      var normal = UserManager.Instance.User.CurrentNormalCard;
      var reinforce = UserManager.Instance.User.CurrentReinforceCard;

      mCardPossssion_mc.Update(normal, reinforce, size);

      // After each Update the view is right-aligned by its current width, so its right edge stays
      // at the asset origin.
      mCardPossssion_mc.x = -mCardPossssion_mc.width;
      mCardPossssion_mc.y = -24;
    }
    #endregion

    #region add
    private void AddChildren() {
      AddAsset();

      mCardPossssion_mc = new CardPossessionView();
      mAsset_mc.addChild(mCardPossssion_mc);
    }
    #endregion

    #region remove
    private void RemovePossision() {
      if (mCardPossssion_mc != null) {
        mCardPossssion_mc.Destroy();
        removeChild(mCardPossssion_mc);
        mCardPossssion_mc = null;
      }
    }
    #endregion
  }
}
