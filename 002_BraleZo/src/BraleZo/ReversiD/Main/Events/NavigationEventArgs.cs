/*
 * Carries the destination Content for navigation; only this class or a subclass can change it
 * after construction.
 */
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Events {
  public class NavigationEventArgs : System.EventArgs {
    public NavigationEventArgs(Content content) {
      this.Content = content;
    }

    public Content Content { get; protected set; }
  }
}
