/*
 * Holds one placement: the column, row and unique ID given to Place, plus JSON placement info and
 * a settable timeout flag.
 */
using BraleZo.ReversiD.Common;
using SimpleJSON;

namespace BraleZo.ReversiD.Battles.Models {
	public interface IPlaceCommand {
		bool HasCommand { get;}
		bool IsTimeout { get; set;}
		JSONClass PlaceInfo { get;}
		int Col { get;}
		int Row { get;}
		string UqId { get;}

		void Place(int col, int row, string uqid);
	}
}
