/*
 * Shows the user's battle coin count at the right of the bar, reading it once in the constructor
 * and again on each user data update.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Views {
  public class NavigationBarRightItemBattleCoin : NavigationBarRightItem {
    public NavigationBarRightItemBattleCoin() {
      AddAsset();

      AddIcon(IconFactory.BattleCoin_Circle());
      AddBitmapFontDisplay(NumberStyle.BATTLE_COIN100);

      OnUpdateUserData(null, null);
    }

    #region evnet handler
    protected override void OnUpdateUserData(object sneder, UserDataUpdateEventArgs args) {
      Text = UserManager.Instance.User.BattleCoin + string.Empty;
    }
    #endregion
  }
}
