/*
 * Maps an Easing value to one of the functions below. Each function takes a start, an end and a
 * progress t, and returns the eased value between them. A caller fetches a function once with
 * GetEasing and then calls it with a growing t.
 */
using System;

namespace BraleZo.ReversiD.Utils
{
	/// <summary>
	/// The easing functions named by Easing (http://easings.net/ja): each goes from "from" at t = 0
	/// to "to" at t = 1, by the curve that Easing notes for it.
	/// </summary>
	public static class EaseType
	{
		public static Func<float, float, float, float> GetEasing(Easing easing)
		{
			switch (easing)
			{
				case Easing.easeInQuad: return easeInQuad;
				case Easing.easeOutQuad: return easeOutQuad;
				case Easing.easeInOutQuad: return easeInOutQuad;
				case Easing.easeInExpo: return easeInExpo;
				case Easing.easeOutExpo: return easeOutExpo;
				case Easing.easeInOutExpo: return easeInOutExpo;
				case Easing.easeInBack: return easeInBack;
				case Easing.easeOutBack: return easeOutBack;
				case Easing.easeInOutBack: return easeInOutBack;
				case Easing.easeInOutCirc: return easeInOutCirc;
				case Easing.easeInSine: return easeInSine;
				case Easing.easeOutSine: return easeOutSine;
				case Easing.easeInOutSine: return easeInOutSine;
				case Easing.easeOutBounce: return easeOutBounce;
				// Any Easing value not listed here falls back to a straight line.
				default: return linear;
			}
		}

		/// <summary>
		/// Takes the curve value as a double so the Math-based curves need no cast of their own. t
		/// is never clamped, so linear from 0 to 10 with t 1.5 gives 15.
		/// </summary>
		private static float Lerp(float from, float to, double x)
		{
			return from + (to - from) * (float)x;
		}

		public static float linear(float from, float to, float t)
		{
			return Lerp(from, to, t);
		}

		public static float easeInQuad(float from, float to, float t)
		{
			return Lerp(from, to, t * t);
		}

		public static float easeOutQuad(float from, float to, float t)
		{
			// At t 0.5 this gives -0.5 × -1.5 = 0.75, three quarters of the way at half time.
			return Lerp(from, to, -t * (t - 2f));
		}

		public static float easeInOutQuad(float from, float to, float t)
		{
			// The two halves meet at t 0.5 with 0.5; at t 0.75 the second half gives 2.5 × 0.75 -
			// 1 = 0.875.
			return Lerp(from, to, t <= 0.5f ? 2f * t * t : (-2f * t + 4f) * t - 1f);
		}

		public static float easeInExpo(float from, float to, float t)
		{
			return Lerp(from, to, Math.Pow(2, 10 * t - 10));
		}

		public static float easeOutExpo(float from, float to, float t)
		{
			return Lerp(from, to, 1 - Math.Pow(2, -10 * t));
		}

		public static float easeInOutExpo(float from, float to, float t)
		{
			return Lerp(from, to, t <= 0.5f
				? Math.Sqrt(1 - (1 - 2 * t) * (1 - 2 * t)) / 2
				: Math.Sqrt(1 - (-2 * t + 2) * (-2 * t + 2)) / 2 + 0.5);
		}

		public static float easeInBack(float from, float to, float t)
		{
			// The curve first dips below from: at t 0.5 it is 0.3377 - 0.4254 ≈ -0.088. At t 1 it
			// is 2.70158 - 1.70158 = 1.
			return Lerp(from, to, 2.70158 * t * t * t - 1.70158 * t * t);
		}

		public static float easeOutBack(float from, float to, float t)
		{
			double x = t - 1;
			// x runs from -1 to 0, giving 0 at t 0. The curve passes beyond to on the way, about
			// 1.088 at t 0.5, and settles at 1 when x reaches 0.
			return Lerp(from, to, 1 + 2.70158 * x * x * x + 1.70158 * x * x);
		}

		public static float easeInOutBack(float from, float to, float t)
		{
			double x = 2 * t;
			return Lerp(from, to, t <= 0.5f
				? x * x * (3.5949095 * x - 2.5949095) / 2
				: ((x - 2) * (x - 2) * (3.5949095 * (x - 2) + 2.5949095) + 2) / 2);
		}

		public static float easeInOutCirc(float from, float to, float t)
		{
			return Lerp(from, to, t <= 0.5f
				? (1 - Math.Sqrt(1 - (2 * t) * (2 * t))) / 2
				: (Math.Sqrt(1 - (-2 * t + 2) * (-2 * t + 2)) + 1) / 2);
		}

		public static float easeInSine(float from, float to, float t)
		{
			return Lerp(from, to, 1 - Math.Cos(t * Math.PI / 2));
		}

		public static float easeOutSine(float from, float to, float t)
		{
			return Lerp(from, to, Math.Sin(t * Math.PI / 2));
		}

		public static float easeInOutSine(float from, float to, float t)
		{
			return Lerp(from, to, -(Math.Cos(Math.PI * t) - 1) / 2);
		}

		public static float easeOutBounce(float from, float to, float t)
		{
			// Four parabolas, each ending higher than the one before. At t 1 the last branch gives
			// x = 1 - 2.625/2.75 ≈ 0.0455, and 7.5625 × 0.00207 + 0.984375 = 1.
			const double n = 7.5625, d = 2.75;
			double x = t, y;
			if (x < 1 / d) {
				y = n * x * x;
			} else if (x < 2 / d) {
				x -= 1.5 / d;
				y = n * x * x + 0.75;
			} else if (x < 2.5 / d) {
				x -= 2.25 / d;
				y = n * x * x + 0.9375;
			} else {
				x -= 2.625 / d;
				y = n * x * x + 0.984375;
			}
			return Lerp(from, to, y);
		}
	}

	/// <summary>
	/// A pause in a serial run of tweens: Tween.TimeSlide(time) starts the next tween that much
	/// earlier (see SerialTweenRoutine). It animates nothing itself.
	/// </summary>
	public class TimeSlide : Tween
	{
		public TimeSlide(float time) : base(0f, 1f, time)
		{
		}
	}
}
