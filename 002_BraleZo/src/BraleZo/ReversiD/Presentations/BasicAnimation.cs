/*
 * Builds two-step tween routines for display objects, each returned as one serial Routine2. ZoomUp
 * overshoots a scale and settles, and Bound moves vertically by an offset and returns.
 */
using BraleZo.ReversiD.Utils;
using UnityEngine;
using pumpkin.display;
using ActionType = System.Action;

namespace BraleZo.ReversiD.Presentations
{
	public static class BasicAnimation
	{
		/// <summary>
		/// Scale goes from begin to zoom in time1 with ease-in, then from zoom to end in time2 with
		/// ease-out. A null d yields an empty routine.
		/// </summary>
		public static Routine2 ZoomUp(DisplayObject d, float begin, float end = 1.0f, float zoom = 1.2f, float time1 = 0.3f, float time2 = 0.4f)
		{
			if (d == null) return Routine2.Empty();
			return Routine2.Serial(
				Tween.Create(begin, zoom, time1, 0f, Easing.easeInExpo)
					.OnUpdate((float v) =>
					{
						d.scaleX = d.scaleY = v;
					})
					.ToRoutine(),
				Tween.Create(zoom, end, time2, 0f, Easing.easeOutExpo)
					.OnUpdate((float v) =>
					{
						d.scaleX = d.scaleY = v;
					})
					.ToRoutine()
			);
		}

		public static Routine2 Bound(DisplayObject d, float height, float time1 = 0.3f, float time2 = 0.5f, ActionType callback = null)
		{
			// The start y is read when the routine is built, not when it plays, so d must be
			// non-null here. The callback fires after the return tween completes.
			var from = d.y;
			var to = from + height;
			return Routine2.Serial(
				Tween.Create(from, to, time1, 0f, Easing.easeInExpo)
					.OnUpdate((float v) =>
					{
						d.y = v;
					})
					.ToRoutine(),
				Tween.Create(to, from, time2, 0f, Easing.easeOutExpo)
					.OnUpdate((float v) =>
					{
						d.y = v;
					})
					.OnComplete(() =>
					{
						if (callback != null) callback();
					})
					.ToRoutine()
			);
		}
	}
}
