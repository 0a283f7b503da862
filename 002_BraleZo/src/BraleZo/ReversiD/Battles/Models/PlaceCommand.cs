/*
 * Records one card placement request: Place stores the column, row and card UqId and builds a JSON
 * payload with col, row and pieceID keys. HasCommand stays false until Place has been called, and
 * PlaceRsvCommand adds nothing to it.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using UnityEngine;
using SimpleJSON;

namespace BraleZo.ReversiD.Battles.Models
{
    public class PlaceCommand : IPlaceCommand
    {
        public PlaceCommand()
        {

        }

        public SimpleJSON.JSONClass PlaceInfo { get; private set; }
        public int Col { get; private set; }
        public int Row { get; private set; }
        public string UqId { get; private set; }

        public bool HasCommand
        {
            get { return PlaceInfo != null; }
        }

        public bool IsTimeout { get; set; }

        public void Place(int col, int row, string uqid)
        {
            Col = col;
            Row = row;
            UqId = uqid;

            var info = new SimpleJSON.JSONClass();
            info["col"].AsInt = col;
            info["row"].AsInt = row;
            info["pieceID"] = uqid;

            // PlaceInfo is assigned last, after the fields, and a later Place replaces the payload
            // entirely.
            PlaceInfo = info;
        }

        public override string ToString()
        {
            return string.Format("{0}<<{1}, {2}>>", UqId, Col, Row);
        }
    }

    public class PlaceRsvCommand : PlaceCommand
    {
        public PlaceRsvCommand() : base() { }
    }
}
