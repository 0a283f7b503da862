// Stand-in for uniSWF (pumpkin.events.EventDispatcher): listeners by event type, with the
// capture, target and bubble phases through the display list's parents.
using System.Collections.Generic;

namespace pumpkin.events
{
	public class EventDispatcher
	{
		public delegate void EventCallback(CEvent e);

		class Listener
		{
			public EventCallback callback;
			public bool useCapture;
		}

		Dictionary<string, List<Listener>> mListeners;

		/// <summary>The next dispatcher up the display list (DisplayObject gives its parent).</summary>
		internal virtual EventDispatcher eventParent
		{
			get { return null; }
		}

		public void addEventListener(string type, EventCallback callback, bool useCapture = false)
		{
			if (callback == null) {
				return;
			}
			if (mListeners == null) {
				mListeners = new Dictionary<string, List<Listener>>();
			}
			List<Listener> list;
			if (!mListeners.TryGetValue(type, out list)) {
				list = new List<Listener>();
				mListeners[type] = list;
			}
			foreach (var l in list) {
				if (l.useCapture == useCapture && l.callback.Equals(callback)) {
					return;
				}
			}
			list.Add(new Listener { callback = callback, useCapture = useCapture });
			if (type == CEvent.ENTER_FRAME) {
				FrameDriver.Watch(this);
			}
		}

		public void removeEventListener(string type, EventCallback callback, bool useCapture = false)
		{
			List<Listener> list;
			if (mListeners == null || callback == null || !mListeners.TryGetValue(type, out list)) {
				return;
			}
			list.RemoveAll(l => l.useCapture == useCapture && l.callback.Equals(callback));
		}

		public void removeAllEventListeners(string type)
		{
			if (mListeners != null) {
				mListeners.Remove(type);
			}
		}

		public void removeAllEventListeners()
		{
			mListeners = null;
		}

		public bool hasEventListener(string type)
		{
			List<Listener> list;
			return mListeners != null && mListeners.TryGetValue(type, out list) && list.Count > 0;
		}

		/// <summary>
		/// Capture phase from the top down to the parent, then the target, then (for a bubbling
		/// event) back up; cancel() lets the listeners of the object it is at finish and stops it
		/// there. Returns false when it was cancelled.
		/// </summary>
		public bool dispatchEvent(CEvent e)
		{
			e.target = this;
			e.mCancelled = false;
			var path = new List<EventDispatcher>();
			for (var p = eventParent; p != null; p = p.eventParent) {
				path.Add(p);
			}
			for (int i = path.Count - 1; i >= 0 && !e.mCancelled; i--) {
				path[i].Call(e, true);
			}
			if (!e.mCancelled) {
				Call(e, false);
			}
			if (e.bubbles) {
				for (int i = 0; i < path.Count && !e.mCancelled; i++) {
					path[i].Call(e, false);
				}
			}
			return !e.mCancelled;
		}

		/// <summary>Gives the event to this object's own listeners only (ENTER_FRAME).</summary>
		internal void DispatchHere(CEvent e)
		{
			e.target = this;
			e.mCancelled = false;
			Call(e, false);
		}

		void Call(CEvent e, bool capture)
		{
			List<Listener> list;
			if (mListeners == null || !mListeners.TryGetValue(e.type, out list)) {
				return;
			}
			e.currentTarget = this;
			foreach (var l in list.ToArray()) {
				if (l.useCapture != capture || !list.Contains(l)) {
					continue;
				}
				l.callback(e);
			}
		}
	}
}
