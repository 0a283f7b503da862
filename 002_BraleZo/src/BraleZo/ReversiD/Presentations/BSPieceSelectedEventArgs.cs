/*
 * Event data that carries the unique ID string of the piece that was selected.
 */
using System;

namespace BraleZo.ReversiD.Presentations
{
	public class BSPieceSelectedEventArgs : EventArgs
	{
		public BSPieceSelectedEventArgs(string selectedPieceUqID)
		{
			this.SelectedPieceUqID = selectedPieceUqID;
		}

		public string SelectedPieceUqID { get; private set; }
	}
}
