/*
 * Carries the cells to refresh when a game board announces that it was initialized.
 */
using System;

namespace BraleZo.ReversiD.Models
{
    public class GameBoardInitEventArgs : EventArgs
    {
        public GameBoardInitEventArgs(FlipLineList changed)
        {
            this.ChangedCells = changed;
        }

        public FlipLineList ChangedCells { get; private set; }
    }
}
