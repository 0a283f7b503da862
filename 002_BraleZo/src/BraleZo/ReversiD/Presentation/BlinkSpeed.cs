/*
 * Shares one accumulating timer per step size. Create returns the cached instance for an exact
 * float key, and UpdateAll adds each cached instance's step to its Time once per call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BraleZo.ReversiD.Presentation
{
	public class BlinkSpeed
	{
		private static Dictionary<float, BlinkSpeed> cache = new Dictionary<float, BlinkSpeed>();

		private readonly float _durationPerFrame;

		public float Time { get; private set; }

		public BlinkSpeed(float durationPerFrame)
		{
			this._durationPerFrame = durationPerFrame;
			this.Time = 0f;
		}

		public static BlinkSpeed Create(float durationPerFrame)
		{
			if (BlinkSpeed.cache == null)
			{
				BlinkSpeed.Initialize();
			}
			if (BlinkSpeed.cache.Keys.Contains(durationPerFrame))
			{
				return BlinkSpeed.cache[durationPerFrame];
			}
			BlinkSpeed blinkSpeed = new BlinkSpeed(durationPerFrame);
			BlinkSpeed.cache[durationPerFrame] = blinkSpeed;
			return blinkSpeed;
		}

		public static void Initialize()
		{
			// Cleared instances keep their Time but stop advancing, because UpdateAll only walks
			// the cache.
			BlinkSpeed.cache.Clear();
		}

		public static void UpdateAll()
		{
			BlinkSpeed.cache.Values.ToList<BlinkSpeed>().ForEach(delegate(BlinkSpeed bs)
			{
				bs.Update();
			});
		}

		private void Update()
		{
			// After three UpdateAll calls, a step of 0.1 gives a Time of about 0.3.
			this.Time += this._durationPerFrame;
		}
	}
}
