/*
 * Update requirement of none, forced or manual; NONE is the zero default.
 */
namespace BraleZo.ReversiD.Common {
	public enum ApplicationUpdateStatus {
		NONE,
		FORCE_UPDATE,
		MANUAL_UPDATE
	}
}
