/*
 * Carries the TransitionStatus that BattleTransitionHelper raises through StatusEvent after each
 * status check; the private setter keeps the status fixed once constructed.
 */
using System;

using BraleZo.ReversiD.Bridge;

namespace BraleZo.ReversiD.Main.Events
{
    /// <summary>
    /// バトルトランジションイベント引数クラス.
    /// </summary>
    public class BattleTransitionEventArgs : EventArgs
    {
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="status">バトルトランジションの状態.</param>
        public BattleTransitionEventArgs( TransitionStatus status )
        {
            Status = status;
        }

        public TransitionStatus Status { get; private set; }
    }
}
