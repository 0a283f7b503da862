/*
 * Navigation bar with a friend count right item: SetRightItem(null) falls back to the
 * CreateDefaultRightBarItem override and places it at y 12.
 */
using BraleZo.ReversiD.Views;
using System;

namespace BraleZo.ReversiD.Main.Views {
  public class NavigationBarMenu : NavigationBar {
    public NavigationBarMenu(Action<NavigationBar> selectedCallback) : base(selectedCallback) {
    }

    protected override void AddChildren() {
      base.AddChildren();

      SetRightItem(null, 12F);
    }

    protected override NavigationBarRightItem CreateDefaultRightBarItem() {
      return new NavigationBarRightItemFriend();
    }
  }
}
