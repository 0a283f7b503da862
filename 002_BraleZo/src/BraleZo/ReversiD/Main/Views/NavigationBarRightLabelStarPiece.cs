/*
 * Shows the user's VC value with a star piece icon, set once in the constructor and refreshed on
 * each user data update.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Views {
  public class NavigationBarRightLabelStarPiece : NavigationBarRightItem {
    public NavigationBarRightLabelStarPiece() {
      AddAsset();

      AddIcon(LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "NavigationBarStarPiece"));
      AddBitmapFontDisplay(NumberStyle.SKYBLUE100);

      OnUpdateUserData(null, null);
    }

    #region evnet handler
    protected override void OnUpdateUserData(object sneder, UserDataUpdateEventArgs args) {
      // Concatenating with string.Empty turns the number into the displayed text.
      Text = UserManager.Instance.User.VC + string.Empty;
    }
    #endregion
  }
}
