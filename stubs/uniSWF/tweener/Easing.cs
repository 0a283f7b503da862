// Stand-in for uniSWF's tweener: the easing curves by name, each taking the time fraction 0..1 to the
// value fraction. An unknown name is linear. Not a uniSWF type; internal to the stand-in.
using System;
using System.Collections.Generic;

namespace pumpkin.tweener
{
	internal static class Easing
	{
		static readonly Dictionary<string, Func<float, float>> sIn = new Dictionary<string, Func<float, float>> {
			{ "Quad", t => t * t },
			{ "Cubic", t => t * t * t },
			{ "Quart", t => t * t * t * t },
			{ "Quint", t => t * t * t * t * t },
			{ "Sine", t => 1 - (float)Math.Cos(t * Math.PI / 2) },
			{ "Expo", t => t == 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1)) },
			{ "Circ", t => 1 - (float)Math.Sqrt(1 - t * t) },
			{ "Back", t => t * t * (2.70158f * t - 1.70158f) },
			{ "Bounce", t => 1 - OutBounce(1 - t) },
			{ "Elastic", t => t == 0 || t == 1 ? t : -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1.075) * 2 * Math.PI / 0.3)) },
		};

		static float OutBounce(float t)
		{
			if (t < 1 / 2.75f) {
				return 7.5625f * t * t;
			}
			if (t < 2 / 2.75f) {
				t -= 1.5f / 2.75f;
				return 7.5625f * t * t + 0.75f;
			}
			if (t < 2.5f / 2.75f) {
				t -= 2.25f / 2.75f;
				return 7.5625f * t * t + 0.9375f;
			}
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}

		/// <summary>"easeIn"/"easeOut"/"easeInOut"/"easeOutIn" + curve, or "linear".</summary>
		public static Func<float, float> Get(string name)
		{
			Func<float, float> f;
			if (name == null) {
				return t => t;
			}
			if (name.StartsWith("easeInOut") && sIn.TryGetValue(name.Substring(9), out f)) {
				return t => t < 0.5f ? f(t * 2) / 2 : 1 - f((1 - t) * 2) / 2;
			}
			if (name.StartsWith("easeOutIn") && sIn.TryGetValue(name.Substring(9), out f)) {
				return t => t < 0.5f ? (1 - f(1 - t * 2)) / 2 : 0.5f + f(t * 2 - 1) / 2;
			}
			if (name.StartsWith("easeIn") && sIn.TryGetValue(name.Substring(6), out f)) {
				return f;
			}
			if (name.StartsWith("easeOut") && sIn.TryGetValue(name.Substring(7), out f)) {
				return t => 1 - f(1 - t);
			}
			return t => t;
		}
	}
}
