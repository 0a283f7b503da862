/*
 * Carries the list of changed cells that GameBoardModel passes to its GameBoardInitHandler
 * subscribers.
 */
namespace BraleZo.ReversiD.Battles.Models
{
    using System;
    using BraleZo.ReversiD.Common;

    public class GameBoardInitEventArgs : EventArgs
    {
        public GameBoardInitEventArgs(FlipLineList changed)
        {
            this.ChangedCells = changed;
        }

        public FlipLineList ChangedCells { get; private set; }
    }
}
