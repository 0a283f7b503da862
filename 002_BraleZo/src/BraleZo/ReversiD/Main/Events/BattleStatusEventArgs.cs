/*
 * Carries one TransitionStatus, set in the constructor and read-only to everyone else.
 */
using BraleZo.ReversiD.Bridge;

namespace BraleZo.ReversiD.Main.Events {
  public class BattleStatusEventArgs : System.EventArgs{
    /// <summary>
    /// 対戦の状態
    /// </summary>
    public TransitionStatus Status { get; private set; }

    public BattleStatusEventArgs(TransitionStatus status) {
      this.Status = status;
    }
  }
}
