/*
 * Records one flipped cell: its position and the card that sat there before the piece was put.
 */
using System;
using System.Linq;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Models
{
	public class BattleTurnOverRecord
	{
		[JsonProperty("ci")]
		public string Chara;
		
		[JsonProperty("x")]
		public int X;
		
		[JsonProperty("y")]
		public int Y;

		public BattleTurnOverRecord(ICell cell, ModelVisitor modelVisitor, BattleDeckRecord deck)
		{
			ICard card = null;
			// The card is found in the pre-put cells by matching location. Its index is looked up
			// with the opposite turn flag, and when no card is found Chara stays null and is left
			// out of JSON.
			var beforeFilledCell = modelVisitor.FilledCell_BeforePutPiece.FirstOrDefault( (ICell c) => { return c.Location.Equals(cell.Location); } );
			if (beforeFilledCell != null)
			{
				card = beforeFilledCell.Card;
			}
			
			if (card != null)
			{
				Chara = deck.GetCardIndex(card.UqId, !modelVisitor.IsPlayersTurn);
			}
			else
			{
				Chara = null;
			}
			
			X = cell.Location.Col;
			Y = cell.Location.Row;
		}

		//
		// Json
		//
		public bool ShouldSerializeChara() { return Chara != null; }
	}
}
