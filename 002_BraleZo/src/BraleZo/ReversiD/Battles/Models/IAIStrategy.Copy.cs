/*
 * One scoring call returns a float for a card, cell, region and depth.
 */
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Battles.Models
{
    internal interface IAIStrategy
    {

        float Calcuration(GameBoardModel gameBoard, ICard card, ICell cell, Region region, int depth);
    }
}
