/*
 * Gesture kinds numbered 0 to 7; as bits they overlap, e.g. SWIPE_TO_LEFT (3) equals TOUCH_BEGAN |
 * TOUCH_END, so compare with ==.
 */
using System;

namespace BraleZo.ReversiD.Main.Utils
{
	[Flags]
	public enum GestureType
	{
		UNKNOWN		= 0,
		TOUCH_BEGAN	= 1,
		TOUCH_END	= 2,
		SWIPE_TO_LEFT	= 3,	// 左方向にSwipe
		SWIPE_TO_RIGHT	= 4,	// 右方向にSwipe
		SWIPE_TO_UP		= 5,
		SWIPE_TO_DOWN	= 6,
		MOVING_FINGER	= 7,	// Touch中に指が動く(moved状態になっているとき)
	}
}
