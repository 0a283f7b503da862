/*
 * Read-only source of the current turn count.
 */
namespace BraleZo.ReversiD.Battles.Models {
	public interface ITurnCountKeeper {
		int TurnCount {get;}
	}
}
