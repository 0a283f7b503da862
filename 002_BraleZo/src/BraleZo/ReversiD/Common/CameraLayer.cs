/*
 * Camera layer indices. DEFAULT is 0 and RESERVED_1 to RESERVED_7 take 1 to 7, so MAIN_2D_FRONT is
 * 8 and MAIN_2D_FOREGROUND is 18. Inserting a member shifts every later index.
 */
namespace BraleZo.ReversiD.Common {
	public enum CameraLayer {
		DEFAULT,
		RESERVED_1,
		RESERVED_2,
		RESERVED_3,
		RESERVED_4,
		RESERVED_5,
		RESERVED_6,
		RESERVED_7,
		MAIN_2D_FRONT,
		MAIN_2D_BACK,
		MAIN_3D_FRONT,
		MAIN_3D_BACK,
		APPLICATION_MAIN_2D,
		LANDSCAPE_PARTICLE,
		AVOID_DARKNESS,
		CHARA,
		OVL_PARTICLES,
		HIDDEN,
		MAIN_2D_FOREGROUND
	}
}
