/*
 * Battle area kind, either quest or event, with UNKNOWN as zero.
 */
namespace BraleZo.ReversiD.Common {
	public enum BattleAreaType{
		UNKNOWN,
		QUEST,
		EVENT
	}
}
