/*
 * Camera dolly phases: ready, field-of-view change and dolly zoom. The enum is internal to its
 * assembly.
 */
namespace BraleZo.ReversiD.Battles.Presentations {
	enum DollyStatus {
		READY,
		FOV_CHANGE,
		DOLLY_ZOOM,
	}
}
