/*
 * Drives cosine blinking of display objects from one hidden MonoBehaviour. StartBlink lazily
 * creates the engine and registers one BlinkInfo per target. Each frame, Update advances every
 * shared BlinkSpeed phase once, maps each target's phase into its Min to Max range, and passes the
 * value to its Exec callback. When no targets remain, the engine destroys itself and clears the
 * target list and the speed cache.
 */
using UnityEngine;
using pumpkin.display;
using Action = System.Action;
using UniLinq;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Presentations
{
	public class BlinkSpeed
	{
		private readonly float _durationPerFrame;
		public BlinkSpeed(float durationPerFrame, float startTime)
		{
			_durationPerFrame = durationPerFrame;
			this.Time = startTime;
		}
		/// <summary>
		/// Keyed by the per-frame phase step, so targets with the same cycle time share one phase
		/// and blink together. A later Create with an existing step returns that instance, and its
		/// startTime is not used.
		/// </summary>
		private static Dictionary<float, BlinkSpeed> cache = new Dictionary<float, BlinkSpeed>();

		public static BlinkSpeed Create(float durationPerFrame, float startTime)
		{
			if (cache == null) Initialize();
			if (cache.Keys.Contains(durationPerFrame))
				return cache[durationPerFrame];

			var speed = new BlinkSpeed(durationPerFrame, startTime);
			cache[durationPerFrame] = speed;
			return speed;
		}

		public static void Initialize()
		{
			cache.Clear();
		}

		public static void UpdateAll()
		{
			foreach (var bs in cache.Values)
			{
				bs.Update();
			}
		}

		public float Time { get; private set; }
		private void Update()
		{
			Time += _durationPerFrame;
		}
	}
	public class BlinkInfo
	{
		private BlinkType Type;
		internal float time = 0;
		internal System.Action<DisplayObject, float> Exec;
		public BlinkInfo(DisplayObject target, float cycleTime, float min, float max, System.Action<DisplayObject, float> exec = null, BlinkType type = BlinkType.SOFT, float startTime = 0.0f)
		{
			Target = target;
			Min = min;
			Max = max;
			Type = type;
			Exec = exec ?? DefaultExec;
			var durationPerFrame = cycleTime * Application.targetFrameRate;
			// cycleTime times targetFrameRate gives frames per cycle, and 2π divided by that is
			// the phase step per frame. For example, 1 s at 30 fps gives 30 frames and about 0.209
			// radians per frame.
			Speed = BlinkSpeed.Create(Mathf.PI * 2 / durationPerFrame, startTime);
		}
		public DisplayObject Target { get; set; }
		public BlinkSpeed Speed { get; set; }
		public float Min { get; set; }
		public float Max { get; set; }
		private void DefaultExec(DisplayObject disp, float value)
		{
			if (disp == null) return;
			disp.alpha = value;
			disp.visible = value != 0.0f;
		}
		internal float Time { 
			get
			{
				time = Speed.Time;

				// HARD wraps the phase into 0 to π, so the value falls from Max to Min and then
				// jumps back to Max instead of easing back up.
				if (Type == BlinkType.HARD)
				{
					time %= Mathf.PI;
				}
				return time;
			}
		}
	}
	public class Blink : MonoBehaviour
	{
		private static Blink engine;

		private static List<BlinkInfo> targets;

		public static void StartBlink(DisplayObject target, float cycleTime, float min, float max, System.Action<DisplayObject, float> exec = null, BlinkType type = BlinkType.SOFT, float startTime = 0.0f)
		{
			if (engine == null) CreateEngine();
			if (targets == null) targets = new List<BlinkInfo>();
			// A target that is already blinking is left as it is, and the new settings are
			// ignored.
			if (targets.Any((bInfo) => { return bInfo.Target == target; })) return;
			targets.Add(new BlinkInfo(target, cycleTime, min, max, exec, type, startTime));
		}

		public static void StopBlink(DisplayObject target)
		{
			if (targets == null) return;
			var info = targets.FirstOrDefault((BlinkInfo info_) => { return info_.Target == target; });

			if (info == null) return;
			targets.Remove(info);
		}

		public static void DestroyEngine()
		{
			if (engine == null) return;
			Destroy(engine.gameObject);
			Destroy(engine);
			engine = null;
			targets = null;
			BlinkSpeed.Initialize();
		}

		private static void CreateEngine()
		{
			GameObject go = new GameObject("_blink_engine_");
			engine = go.AddComponent<Blink>();
		}

		float diff, v;
		private void Update()
		{
			if (targets == null || targets.Count == 0)
			{
				DestroyEngine();
				return;
			}
			BlinkSpeed.UpdateAll();
			for (int i = 0, j = targets.Count; i < j; i++)
			{
				var info = targets[i];
				if (info == null) continue;
				diff = info.Max - info.Min;
				// Maps the cosine into 0..1 and then into Min..Max. With Min 0.2, Max 1 and phase
				// π/2, v is 0.5 and Exec receives 0.6.
				v = (Mathf.Cos(info.Time) + 1f) * 0.5f;
				info.Exec(info.Target, v * diff + info.Min);
			}
		}
	}
}
