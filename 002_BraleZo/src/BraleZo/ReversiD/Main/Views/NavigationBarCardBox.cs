/*
 * Navigation bar with a gold right item: SetRightItem(null) falls back to the
 * CreateDefaultRightBarItem override and places it at y 12.
 */
using BraleZo.ReversiD.Views;
using System;

namespace BraleZo.ReversiD.Main.Views {
  public class NavigationBarCardBox : NavigationBar {
    public NavigationBarCardBox(Action<NavigationBar> selectedCallback) : base(selectedCallback) {
    }

    protected override void AddChildren() {
      base.AddChildren();

      SetRightItem(null, 12F);
    }

    protected override NavigationBarRightItem CreateDefaultRightBarItem() {
      return new NavigationBarRightItemGold();
    }
  }
}
