/*
 * Shows a detail icon at the right of the bar that calls the given action when tapped, with no
 * text beside it.
 */
using BraleZo.ReversiD.Assets;
using System;

namespace BraleZo.ReversiD.Main.Views {
  public class NavigationBarRightItemDetail : NavigationBarRightItem {
    public NavigationBarRightItemDetail(Action callback) {
      AddAsset();

      AddIcon(LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_Detail"));
      mIcon_mc.visible = true;

      mIcon_mc.x = -(mIcon_mc.width - 16);
      mIcon_mc.y = -20;

      AddButton(callback);
    }
  }
}
