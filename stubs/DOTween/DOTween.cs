// Stand-in for DOTween (DG.Tweening), the tweening engine that the gacha scenes animate with.
// Written from its callers: tweens of a value (a float, a colour's alpha, a Transform's position or rotation)
// and sequences of them, run over the frames of the Unity stand-in, eased, looped, and calling OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public delegate T DOGetter<out T>();

	public delegate void DOSetter<in T>(T pNewValue);

	public enum Ease
	{
		Linear,
		InQuad,
		InQuart,
		OutQuart,
		InExpo,
		OutExpo,
		OutBounce,
	}

	public abstract class Tween
	{
		internal float mDuration;
		internal float mDelay;
		/// <summary>
		/// New tweens here start as Linear, unlike DOTween, whose default ease is OutQuad. The Ease
		/// enum here also holds only a handful of DOTween's eases.
		/// </summary>
		internal Ease mEase = Ease.Linear;
		internal int mLoops = 1;
		internal bool mIndependentUpdate;
		internal bool mRelative;
		internal TweenCallback mOnComplete;
		internal Sequence mParent;
		internal bool mStarted;
		internal bool mCompleted;
		internal bool mKilled;
		float mElapsed;

		protected Tween()
		{
			DOTween.Add(this);
		}

		public void Kill(bool complete = false)
		{
			if (mKilled) return;
			if (complete && !mCompleted) Finish();
			mKilled = true;
		}

		// Starts the tween the first time it runs: reads the values it moves from.
		internal virtual void Startup()
		{
			mStarted = true;
		}

		// Puts the tween at a time within one loop.
		internal abstract void Apply(float time);

		internal float Eased(float time)
		{
			return mDuration <= 0f ? 1f : DOTween.Evaluate(mEase, Mathf.Clamp01(time / mDuration));
		}

		internal void Advance(float delta)
		{
			if (mKilled || mCompleted) return;
			if (mDelay > 0f)
			{
				mDelay -= delta;
				if (mDelay > 0f) return;
				delta = -mDelay;
			}
			if (!mStarted) Startup();
			mElapsed += delta;
			// In DOTween, SetLoops(-1) means endless loops, but Math.Max turns it into a single
			// run here, so such a tween finishes after one duration.
			int loops = Math.Max(1, mLoops);
			if (mDuration <= 0f || mElapsed >= mDuration * loops)
			{
				Finish();
				return;
			}
			Apply(mElapsed % mDuration);
		}

		internal void Finish()
		{
			if (!mStarted) Startup();
			Apply(mDuration);
			mCompleted = true;
			if (mOnComplete != null) mOnComplete();
		}
	}

	public class Tweener : Tween
	{
		readonly Action<float> mApply;
		readonly Action mCapture;
		bool mFrom;

		// capture reads the start; apply sets the value for an eased fraction between start and end.
		internal Tweener(float duration, Action capture, Action<float> apply, Action from)
		{
			mDuration = duration;
			mCapture = capture;
			mApply = apply;
			mSwap = from;
		}

		readonly Action mSwap;
		internal void SetFrom()
		{
			mFrom = true;
		}

		internal override void Startup()
		{
			base.Startup();
			mCapture();
			// From: the value jumps to the given end and moves back to where it was.
			if (mFrom && mSwap != null) mSwap();
			Apply(0f);
		}

		internal override void Apply(float time)
		{
			mApply(Eased(time));
		}
	}

	public sealed class Sequence : Tween
	{
		class Entry
		{
			public float Start;
			public Tween Tween;
		}

		readonly List<Entry> mEntries = new List<Entry>();
		float mLastStart;

		internal Sequence()
		{
		}

		internal void Insert(float start, Tween tween)
		{
			tween.mParent = this;
			mEntries.Add(new Entry { Start = start, Tween = tween });
			mLastStart = start;
			mDuration = Math.Max(mDuration, start + tween.mDuration * Math.Max(1, tween.mLoops));
		}

		internal float End { get { return mDuration; } }

		internal float LastStart { get { return mLastStart; } }

		internal void Extend(float interval)
		{
			mLastStart = mDuration;
			mDuration += interval;
		}

		internal override void Apply(float time)
		{
			float t = Eased(time) * mDuration;
			foreach (var entry in mEntries)
			{
				var tween = entry.Tween;
				if (t < entry.Start || tween.mKilled) continue;
				if (!tween.mStarted) tween.Startup();
				float local = t - entry.Start;
				float length = tween.mDuration * Math.Max(1, tween.mLoops);
				if (local >= length)
				{
					if (!tween.mCompleted) tween.Finish();
				}
				else
				{
					tween.mCompleted = false;
					tween.Apply(tween.mDuration <= 0f ? 0f : local % tween.mDuration);
				}
			}
		}
	}

	public static class DOTween
	{
		static readonly List<Tween> sTweens = new List<Tween>();
		static Runner sRunner;

		class Runner : MonoBehaviour
		{
			void Update()
			{
				foreach (var tween in sTweens.ToArray())
				{
					if (tween.mParent == null)
						tween.Advance(tween.mIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
					if (tween.mKilled || tween.mCompleted || (tween.mParent != null && (tween.mParent.mKilled || tween.mParent.mCompleted)))
						sTweens.Remove(tween);
				}
			}
		}

		internal static void Add(Tween tween)
		{
			if (sRunner == null)
			{
				var go = new GameObject("[DOTween]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				sRunner = go.AddComponent<Runner>();
			}
			sTweens.Add(tween);
		}

		public static Sequence Sequence()
		{
			return new Sequence();
		}

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			float start = 0f, end = endValue;
			Tweener t = null;
			t = new Tweener(duration,
				() => { start = getter(); if (t.mRelative) end = start + endValue; },
				f => setter(start + (end - start) * f),
				() => { var s = start; start = end; end = s; });
			return t;
		}

		public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
		{
			float start = 0f, end = endValue;
			Tweener t = null;
			t = new Tweener(duration,
				() => { start = getter().a; if (t.mRelative) end = start + endValue; },
				f => { var c = getter(); c.a = start + (end - start) * f; setter(c); },
				() => { var s = start; start = end; end = s; });
			return t;
		}

		internal static Tweener ToVector3(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			Vector3 start = Vector3.zero, end = endValue;
			Tweener t = null;
			t = new Tweener(duration,
				() => { start = getter(); if (t.mRelative) end = start + endValue; },
				f => setter(start + (end - start) * f),
				() => { var s = start; start = end; end = s; });
			return t;
		}

		// Ends every tween that is running; with complete, each first jumps to its end and calls OnComplete.
		public static int KillAll(bool complete = false)
		{
			int count = 0;
			foreach (var tween in sTweens.ToArray())
			{
				if (tween.mParent != null || tween.mKilled) continue;
				tween.Kill(complete);
				count++;
			}
			return count;
		}

		internal static float Evaluate(Ease ease, float x)
		{
			switch (ease)
			{
				case Ease.InQuad: return x * x;
				case Ease.InQuart: return x * x * x * x;
				case Ease.OutQuart: return 1f - Mathf.Pow(1f - x, 4f);
				case Ease.InExpo: return x <= 0f ? 0f : Mathf.Pow(2f, 10f * x - 10f);
				case Ease.OutExpo: return x >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * x);
				case Ease.OutBounce:
					const float n = 7.5625f, d = 2.75f;
					if (x < 1f / d) return n * x * x;
					if (x < 2f / d) { x -= 1.5f / d; return n * x * x + 0.75f; }
					if (x < 2.5f / d) { x -= 2.25f / d; return n * x * x + 0.9375f; }
					x -= 2.625f / d;
					return n * x * x + 0.984375f;
				default: return x;
			}
		}
	}

	public static class TweenSettingsExtensions
	{
		// isIndependentUpdate: the tween runs on real time, not on Time.timeScale.
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
		{
			t.mIndependentUpdate = isIndependentUpdate;
			return t;
		}

		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.mEase = ease;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.mDelay = delay;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			t.mLoops = loops;
			return t;
		}

		public static T SetRelative<T>(this T t, bool isRelative) where T : Tween
		{
			t.mRelative = isRelative;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.mOnComplete = action;
			return t;
		}

		public static Tweener From(this Tweener t)
		{
			t.SetFrom();
			return t;
		}

		public static Sequence Append(this Sequence s, Tween t)
		{
			s.Insert(s.End, t);
			return s;
		}

		public static Sequence Join(this Sequence s, Tween t)
		{
			s.Insert(s.LastStart, t);
			return s;
		}

		public static Sequence AppendInterval(this Sequence s, float interval)
		{
			s.Extend(interval);
			return s;
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.ToVector3(() => target.position, v => target.position = v, endValue, duration);
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration)
		{
			return DOTween.To(() => target.position.y, y => { var p = target.position; p.y = y; target.position = p; }, endValue, duration);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
		{
			return DOTween.To(() => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration);
		}

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
		{
			// Each Euler angle moves in a straight line from start to end. DOTween's default
			// RotateMode.Fast instead takes the shortest way round and never turns more than 360°.
			return DOTween.ToVector3(() => target.eulerAngles, v => target.eulerAngles = v, endValue, duration);
		}

		// Shakes the position about where it was, by up to strength, vibrato times a second, and ends there.
		public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato, float randomness, bool snapping, bool fadeOut)
		{
			Vector3 origin = Vector3.zero;
			var random = new System.Random();
			return new Tweener(duration,
				() => origin = target.position,
				f =>
				{
					if (f >= 1f) { target.position = origin; return; }
					float scale = fadeOut ? 1f - f : 1f;
					// The shake swings back and forth along strength only, with randomness just
					// scaling each step's size; DOTween's shake moves in random directions.
					float wave = Mathf.Sin(f * duration * vibrato * Mathf.PI * 2f);
					float jitter = 1f + (float)(random.NextDouble() * 2.0 - 1.0) * randomness / 180f;
					var offset = strength * (wave * jitter * scale);
					if (snapping) offset = new Vector3(Mathf.Round(offset.x), Mathf.Round(offset.y), Mathf.Round(offset.z));
					target.position = origin + offset;
				},
				null);
		}
	}
}
