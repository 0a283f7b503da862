// Stand-in for uniSWF (pumpkin.tweener.Tweener): moves a display object's values over the frames of
// the Unity stand-in's loop (by Time.deltaTime) and calls the tween's callbacks.
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.utils;

namespace pumpkin.tweener
{
	public static class Tweener
	{
		static readonly List<TweenerObj> sTweens = new List<TweenerObj>();

		public static TweenerObj addTween(DisplayObject target, GenericCollection data)
		{
			var tween = new TweenerObj(target, data);
			sTweens.Add(tween);
			FrameDriver.Ensure();
			return tween;
		}

		public static void removeTweens(DisplayObject target)
		{
			sTweens.RemoveAll(t => t.target == target);
		}

		internal static void Clear()
		{
			sTweens.Clear();
		}

		internal static void Update(float dt)
		{
			foreach (var t in sTweens.ToArray()) {
				if (sTweens.Contains(t) && t.Step(dt)) {
					sTweens.Remove(t);
				}
			}
		}
	}
}
