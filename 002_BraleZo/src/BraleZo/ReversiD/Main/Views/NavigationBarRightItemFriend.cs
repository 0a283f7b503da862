/*
 * Shows the user's friend count against its maximum, set once in the constructor and refreshed on
 * each user data update.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Models;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views {
  public class NavigationBarRightItemFriend : NavigationBarRightItem {
    public NavigationBarRightItemFriend() {
      AddAsset();

      AddIcon(LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "NavigationBarFriend"));
      AddBitmapFontDisplay(NumberStyle.SILVER100);

      OnUpdateUserData(null, null);
    }

    #region evnet handler
    protected override void OnUpdateUserData(object sneder, UserDataUpdateEventArgs args) {
      // Formatted as current/max; for example, 12 and 50 give 12/50.
      Text = UserManager.Instance.User.CurrentFriend + "/" + UserManager.Instance.User.MaxFriend;
    }
    #endregion
  }
}
