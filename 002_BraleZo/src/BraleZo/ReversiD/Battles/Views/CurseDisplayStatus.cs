/*
 * Curse display stages: none, new, staying or more; NONE is zero.
 */
namespace BraleZo.ReversiD.Battles.Views {
	public enum CurseDisplayStatus {
		NONE,
		NEW,
		STAY,
		MORE,
	}
}
