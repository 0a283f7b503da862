/*
 * Holds one piece placement: Place stores column, row and piece id and builds the matching JSON
 * payload with keys col, row and pieceID. HasCommand turns true after the first Place, and
 * IsTimeout is set independently.
 */
using SimpleJSON;

public class PlaceCommand : IPlaceCommand {

	public PlaceCommand(){}

	public JSONClass PlaceInfo{
		get ;
		private set ;
	}

	public int Col{
		get ;
		private set ;
	}

	public int Row{
		get ;
		private set ;
	}

	public string UqId{
		get ;
		private set ;
	}

	public bool HasCommand{
		get{
			return PlaceInfo != null;
		}
	}

	public bool IsTimeout{
		get;set;
	}

	public void Place(int col, int row, string uqid){
		Col = col;
		Row = row;
		UqId = uqid;
		JSONClass placeInfo = new JSONClass();
		placeInfo["col"].AsInt = col;
		placeInfo["row"].AsInt = row;
		placeInfo["pieceID"] = uqid;

		PlaceInfo = placeInfo ;
	}

	public override string ToString() {
		return string.Format ("{0}<<{1}, {2}>>", UqId, Col, Row);
	}

}
/// <summary>
/// Adds nothing to PlaceCommand.
/// </summary>
public class PlaceRsvCommand: PlaceCommand {
	public PlaceRsvCommand(){}
}
