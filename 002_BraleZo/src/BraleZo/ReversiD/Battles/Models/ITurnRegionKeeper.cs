/*
 * Read-only view of the player's, the opponent's and the current turn's regions.
 */
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Battles.Models {
	public interface ITurnRegionKeeper {
		Region PlayersRegion {get;}
		Region OpponentsRegion {get;}
		Region CurrentRegion {get;}
	}
}
