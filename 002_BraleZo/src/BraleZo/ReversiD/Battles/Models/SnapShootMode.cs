/*
 * Snapshot mode, either record or recovery, with UNKNOWN as the zero default.
 */
namespace BraleZo.ReversiD.Battles.Models {
	public enum SnapShootMode {
		UNKNOWN,
		RECORD,
		RECOVERY,
	}
}
