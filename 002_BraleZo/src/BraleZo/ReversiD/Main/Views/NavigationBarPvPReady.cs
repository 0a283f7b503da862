/*
 * Navigation bar whose back button is hidden after construction, which through HiddenBackButton
 * also locks the bar.
 */
using BraleZo.ReversiD.Views;
using System;

namespace BraleZo.ReversiD.Main.Views {
  public class NavigationBarPvPReady : NavigationBar {
    public NavigationBarPvPReady(Action<NavigationBar> selectedCallback) : base(selectedCallback) {
      HiddenBackButton = true;
    }
  }
}
