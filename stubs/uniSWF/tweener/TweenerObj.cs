// Stand-in for uniSWF (pumpkin.tweener.TweenerObj): one running tween, with its callbacks.
using System;
using System.Collections.Generic;
using System.Reflection;
using pumpkin.display;
using pumpkin.utils;
using UnityEngine;

namespace pumpkin.tweener
{
	public class TweenerObj
	{
		public delegate void Callback();
		public delegate void CallbackWithTarget(DisplayObject target);

		public readonly DisplayObject target;
		public float time;
		public float delay;
		public string transition = "easeOutExpo";

		readonly Dictionary<string, object> mTo = new Dictionary<string, object>();
		readonly Dictionary<string, object> mFrom = new Dictionary<string, object>();
		Func<float, float> mEase;
		float mElapsed;
		bool mStarted;
		Callback mOnStart, mOnUpdate, mOnComplete;
		CallbackWithTarget mOnStartWithTarget, mOnCompleteWithTarget;

		internal TweenerObj(DisplayObject target, GenericCollection data)
		{
			this.target = target;
			foreach (var kv in data) {
				switch (kv.Key) {
				case "time": time = Convert.ToSingle(kv.Value); break;
				case "delay": delay = Convert.ToSingle(kv.Value); break;
				case "transition": transition = Convert.ToString(kv.Value); break;
				default: mTo[kv.Key] = kv.Value; break;
				}
			}
			mEase = Easing.Get(transition);
		}

		public TweenerObj OnStart(Callback callback)
		{
			mOnStart += callback;
			return this;
		}

		public TweenerObj OnUpdate(Callback callback)
		{
			mOnUpdate += callback;
			return this;
		}

		public TweenerObj OnComplete(Callback callback)
		{
			mOnComplete += callback;
			return this;
		}

		public TweenerObj OnStartWithTarget(CallbackWithTarget callback)
		{
			mOnStartWithTarget += callback;
			return this;
		}

		public TweenerObj OnCompleteWithTarget(CallbackWithTarget callback)
		{
			mOnCompleteWithTarget += callback;
			return this;
		}

		/// <summary>Moves the tween on by dt seconds; true once it has finished.</summary>
		internal bool Step(float dt)
		{
			mElapsed += dt;
			if (mElapsed < delay) {
				return false;
			}
			if (!mStarted) {
				mStarted = true;
				if (mOnStart != null) {
					mOnStart();
				}
				if (mOnStartWithTarget != null) {
					mOnStartWithTarget(target);
				}
				foreach (var key in mTo.Keys) {
					mFrom[key] = Get(key);
				}
			}
			float t = time <= 0 ? 1 : Math.Min(1, (mElapsed - delay) / time);
			float e = t >= 1 ? 1 : mEase(t);
			foreach (var kv in mTo) {
				Set(kv.Key, Lerp(mFrom[kv.Key], kv.Value, e));
			}
			if (mOnUpdate != null) {
				mOnUpdate();
			}
			if (t < 1) {
				return false;
			}
			if (mOnComplete != null) {
				mOnComplete();
			}
			if (mOnCompleteWithTarget != null) {
				mOnCompleteWithTarget(target);
			}
			return true;
		}

		static object Lerp(object from, object to, float e)
		{
			if (from is Color) {
				var a = (Color)from;
				var b = (Color)to;
				return new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);
			}
			float f = Convert.ToSingle(from);
			return f + (Convert.ToSingle(to) - f) * e;
		}

		object Get(string name)
		{
			var t = target.GetType();
			var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
			if (p != null) {
				return p.GetValue(target, null);
			}
			var f = t.GetField(name, BindingFlags.Public | BindingFlags.Instance);
			return f != null ? f.GetValue(target) : 0f;
		}

		void Set(string name, object value)
		{
			var t = target.GetType();
			var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
			if (p != null && p.CanWrite) {
				p.SetValue(target, value is float && p.PropertyType != typeof(float) ? Convert.ChangeType(value, p.PropertyType) : value, null);
				return;
			}
			var f = t.GetField(name, BindingFlags.Public | BindingFlags.Instance);
			if (f != null) {
				f.SetValue(target, value is float && f.FieldType != typeof(float) ? Convert.ChangeType(value, f.FieldType) : value);
			}
		}
	}
}
