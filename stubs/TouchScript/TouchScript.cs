// Stand-in for TouchScript, the touch-gesture library: gestures and the fullscreen touch layer are components
// (UnityEngine stand-in MonoBehaviours) that keep their state and raise their events. There is no touch input
// here, so code or a test drives them: SetState moves a gesture on (a tap, press or long press is recognized
// when it ends; a pan is raised while it begins and changes), and FullscreenLayer.BeginTouch starts a touch.
// A disabled gesture or layer does nothing.
using System;
using UnityEngine;

namespace TouchScript.Gestures
{
	public class GestureStateChangeEventArgs : EventArgs
	{
		public GestureStateChangeEventArgs(Gesture.GestureState state)
		{
			State = state;
		}

		public Gesture.GestureState State { get; private set; }
	}

	public abstract class Gesture : MonoBehaviour
	{
		public enum GestureState
		{
			Possible,
			Began,
			Changed,
			Ended,
			Cancelled,
			Failed,
		}

		public GestureState State { get; private set; }

		public event EventHandler<GestureStateChangeEventArgs> StateChanged;

		// Where the touch is on the screen.
		public Vector2 ScreenPosition { get; set; }

		public void SetState(GestureState state)
		{
			if (!enabled) return;
			State = state;
			if (StateChanged != null) StateChanged(this, new GestureStateChangeEventArgs(state));
			OnStateSet(state);
		}

		protected virtual void OnStateSet(GestureState state)
		{
		}

		protected void Raise(EventHandler<EventArgs> handler)
		{
			if (handler != null) handler(this, EventArgs.Empty);
		}
	}

	public class TapGesture : Gesture
	{
		public event EventHandler<EventArgs> Tapped;

		protected override void OnStateSet(GestureState state)
		{
			if (state == GestureState.Ended) Raise(Tapped);
		}
	}

	public class PressGesture : Gesture
	{
		public event EventHandler<EventArgs> Pressed;

		protected override void OnStateSet(GestureState state)
		{
			if (state == GestureState.Ended) Raise(Pressed);
		}
	}

	public class LongPressGesture : Gesture
	{
		public event EventHandler<EventArgs> LongPressed;

		protected override void OnStateSet(GestureState state)
		{
			if (state == GestureState.Ended) Raise(LongPressed);
		}
	}

	// Reports each touch; TouchEnded when one lifts.
	public class MetaGesture : Gesture
	{
		public event EventHandler<EventArgs> TouchEnded;

		protected override void OnStateSet(GestureState state)
		{
			if (state == GestureState.Ended) Raise(TouchEnded);
		}
	}

	public class PanGesture : Gesture
	{
		public event EventHandler<EventArgs> Panned;

		protected override void OnStateSet(GestureState state)
		{
			if (state == GestureState.Began || state == GestureState.Changed) Raise(Panned);
		}
	}
}

namespace TouchScript.Gestures.Simple
{
	public class SimplePanGesture : Gesture
	{
		// How far the touch moved since the last change, in the object's space and in the world.
		public Vector3 LocalDeltaPosition { get; set; }

		public Vector3 WorldDeltaPosition { get; set; }
	}
}

namespace TouchScript.Layers
{
	// Takes every touch on the screen that no other layer took.
	public class FullscreenLayer : MonoBehaviour
	{
		public event EventHandler<EventArgs> TouchBegan;

		public void BeginTouch()
		{
			if (enabled && TouchBegan != null) TouchBegan(this, EventArgs.Empty);
		}
	}
}
