/*
 * Supplies two reusable animations for display objects, each a serial Routine2 of two eased
 * tweens. ZoomUp scales an object past a peak and back to a resting scale. Bound shifts it along y
 * by an offset and then back.
 */
using System;
using System.Collections;
using BraleZo.ReversiD.Utils;
using pumpkin.display;

namespace BraleZo.ReversiD.Presentation
{
	public static class BasicAnimation
	{
		public static Routine2 ZoomUp(DisplayObject d, float begin, float end = 1f, float zoom = 1.2f, float time1 = 0.3f, float time2 = 0.4f)
		{
			if (d == null)
			{
				return Routine2.Empty();
			}
			// With default arguments and begin 0, the scale climbs to 1.2 over 0.3 s, then settles
			// to 1 over 0.4 s; X and Y always change together.
			return Routine2.Serial(new IEnumerator[]
			{
				Tween.Create(begin, zoom, time1, 0f, new Func<float, float, float, float, float>(Easing.easeInExpo)).OnUpdate(delegate(float v)
				{
					DisplayObject target = d;
					float scale = v;
					d.scaleY = scale;
					target.scaleX = scale;
				}).ToRoutine(),
				Tween.Create(zoom, end, time2, 0f, new Func<float, float, float, float, float>(Easing.easeOutExpo)).OnUpdate(delegate(float v)
				{
					DisplayObject target = d;
					float scale = v;
					d.scaleY = scale;
					target.scaleX = scale;
				}).ToRoutine()
			});
		}

		public static Routine2 Bound(DisplayObject d, float height, float time1 = 0.3f, float time2 = 0.5f, Action callback = null)
		{
			// The start y is read when Bound is called, not when the routine runs, so the object
			// returns to that value even if moved in between; d must not be null.
			float startY = d.y;
			float topY = d.y + height;
			return Routine2.Serial(new IEnumerator[]
			{
				Tween.Create(startY, topY, time1, 0f, new Func<float, float, float, float, float>(Easing.easeInExpo)).OnUpdate(delegate(float v)
				{
					d.y = v;
				}).ToRoutine(),
				Tween.Create(topY, startY, time2, 0f, new Func<float, float, float, float, float>(Easing.easeOutExpo)).OnUpdate(delegate(float v)
				{
					d.y = v;
				}).OnComplete(delegate
				{
					if (callback != null)
					{
						callback();
					}
				}).ToRoutine()
			});
		}
	}
}
