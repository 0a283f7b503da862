/*
 * Simulator lifecycle of ready, working, finished or error; READY is the zero default.
 */
namespace BraleZo.ReversiD.Battles.Models {
	public enum SimulatorState {
		READY,
		WORKING,
		FINISH,
		ERROR,
	}
}
