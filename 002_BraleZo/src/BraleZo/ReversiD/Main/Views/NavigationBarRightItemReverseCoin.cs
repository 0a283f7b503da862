/*
 * Shows the user's reverse coin count at the right of the bar, set once in the constructor and
 * refreshed on each user data update.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Views {
  public class NavigationBarRightItemReverseCoin : NavigationBarRightItem {
    public NavigationBarRightItemReverseCoin() {
      AddAsset();

      AddIcon(LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "ReverseCoin_S"));
      AddBitmapFontDisplay(NumberStyle.EMERALD100);

      OnUpdateUserData(null, null);
    }

    #region evnet handler
    protected override void OnUpdateUserData(object sneder, UserDataUpdateEventArgs args) {
      // Concatenating with string.Empty turns the number into the displayed text.
      Text = UserManager.Instance.User.ReverseCoin + string.Empty;
    }
    #endregion
  }
}
