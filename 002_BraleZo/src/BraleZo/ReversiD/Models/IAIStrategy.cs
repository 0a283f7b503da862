/*
 * Internal contract that scores a card on a cell for a region at a given search depth.
 */
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Models
{
    interface IAIStrategy
    {
        float Calcuration(GameBoardModel gameBoard, ICard card, ICell cell, Region region, int depth);
    }
}
