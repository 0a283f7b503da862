/*
 * Carries the previous and current tab of a tab-bar change. Note that the constructor takes the
 * previous tab first and the current tab second.
 */
namespace BraleZo.ReversiD.Main.Events {
  public class TabBarEventArgs : System.EventArgs {
    public TabBarEventArgs(TabContent prev, TabContent current) {
      this.PreviousTab = prev;
      this.CurrentTab = current;
    }

    public TabContent CurrentTab { get; protected set; }
    public TabContent PreviousTab { get; protected set; }
  }
}
