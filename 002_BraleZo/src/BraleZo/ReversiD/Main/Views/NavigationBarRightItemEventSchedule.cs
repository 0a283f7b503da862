/*
 * Shows a schedule icon that calls the given action when tapped, with a new badge while the user's
 * news event flag is set at construction.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Models;
using System;

namespace BraleZo.ReversiD.Main.Views {
  public class NavigationBarRightItemEventSchedule : NavigationBarRightItem {

    public NavigationBarRightItemEventSchedule(Action callback) {
      AddAsset();

      AddIcon(LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_Schedule"));
      mIcon_mc.visible = true;

      mIcon_mc.x = -(mIcon_mc.width - 6);
      mIcon_mc.y = -24;

      var newEvent = UserManager.Instance.User.Summary.NewsEventUpdate;
      AddNewIconIfRequired(newEvent);

      if (mNewIcon != null) {
        mNewIcon.x -= 10;
      }

      // The button is added after the icon is placed, so the hit area uses the icon's final x.
      AddButton(callback);
    }

    #region evnet handler
    protected override void OnUpdateUserData(object sneder, UserDataUpdateEventArgs args) {
      var newEvent = UserManager.Instance.User.Summary.NewsEventUpdate;
      // Only removes the badge; a flag that turns true later does not add it back.
      if (!newEvent) {
        RemoveNewIcon();
      }
    }
    #endregion
  }
}
