/*
 * Navigation bar with no behaviour of its own; it only forwards the selection callback to the
 * base.
 */
using BraleZo.ReversiD.Views;
using System;

namespace BraleZo.ReversiD.Main.Views {
  public class NavigationBarPvPBattle : NavigationBar {
    public NavigationBarPvPBattle(Action<NavigationBar> selectedCallback) : base(selectedCallback) {
    }
  }
}
