/*
 * Shows the user's gold at the right of the bar, set once in the constructor and refreshed on each
 * user data update.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Models;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views {
  public class NavigationBarRightItemGold : NavigationBarRightItem {
    public NavigationBarRightItemGold() {
      AddAsset();

      AddIcon(LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "NavigationBarGold"));
      AddBitmapFontDisplay(NumberStyle.GOLD100);

      OnUpdateUserData(null, null);
    }

    #region evnet handler
    protected override void OnUpdateUserData(object sneder, UserDataUpdateEventArgs args) {
      // Concatenating with string.Empty turns the number into the displayed text.
      Text = UserManager.Instance.User.Gold + string.Empty;
    }
    #endregion
  }
}
