/*
 * Stands in for a board position that has no real cell. It keeps only its column and row, reports
 * an UNKNOWN region, matches no cell kind and refuses to hold a card.
 */
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Battles.Models
{
    public class NullGameBoardCellModel : GameBoardCellModel
    {
        public NullGameBoardCellModel(int col, int row) : base(Region.UNKNOWN, col, row, Tribe.UNKNOWN, null, false, SpecialCellType.UNKNOWN, Region.BOTH, 0) {}

        [JsonConstructor]
        public NullGameBoardCellModel(ILocation location)
            : base(Region.UNKNOWN, location.Col, location.Row, Tribe.UNKNOWN, null, false, SpecialCellType.UNKNOWN, Region.BOTH, 0)
        {
            Location = location;
        }

        public override string ToString()
        {
            return "NullGameBoardCellModel";
        }

        public override GameBoardCellModel Clone()
        {
            // The copy keeps only the coordinates, since there is no other state to carry over.
            return new NullGameBoardCellModel(Col, Row);
        }

        public override string ToDebugString2()
        {
            return "-";
        }

        public override string ToDebugString()
        {
            return "-";
        }

        /// <summary>
        /// Always reports UNKNOWN, whatever region the base constructor was given.
        /// </summary>
        public override Region Region
        {
            get { return Region.UNKNOWN; }
        }

        public override void RegisterCard(ICard card)
        {
            // Any attempt to place a card on this cell fails with an exception.
            throw new Exception("NullGameBoardCellModel can't RegisterCard");
        }

        public override bool IsMatch(CellKind kind, Region skillRegion)
        {
            return false;
        }
    }
}
