// Stand-in for uniSWF: what the player does once a frame. A hidden MonoBehaviour of the Unity
// stand-in runs it in its Update: playing clips move on (updateFrame goes to each clip on a stage
// and each playing clip), tweens move on, then ENTER_FRAME goes to every listener. Not a uniSWF type.
using System;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.events;
using pumpkin.tweener;
using UnityEngine;

namespace pumpkin
{
	internal static class FrameDriver
	{
		static readonly List<WeakReference<Stage>> sStages = new List<WeakReference<Stage>>();
		static readonly List<MovieClip> sPlaying = new List<MovieClip>();
		static readonly List<EventDispatcher> sEnterFrame = new List<EventDispatcher>();
		static FrameDriverBehaviour sBehaviour;
		static DisplayObject sDragged;
		static Rect sDragBounds;
		static Vector2 sDragOffset;

		internal static void AddStage(Stage stage)
		{
			sStages.Add(new WeakReference<Stage>(stage));
			Ensure();
		}

		internal static void Playing(MovieClip clip)
		{
			if (!sPlaying.Contains(clip)) {
				sPlaying.Add(clip);
			}
			Ensure();
		}

		internal static void Watch(EventDispatcher dispatcher)
		{
			if (!sEnterFrame.Contains(dispatcher)) {
				sEnterFrame.Add(dispatcher);
			}
			Ensure();
		}

		internal static void Drag(DisplayObject target, bool lockCenter, Rect bounds)
		{
			sDragged = target;
			sDragBounds = bounds;
			if (target != null && target.parent != null) {
				var b = target.getBounds(target.parent);
				sDragOffset = lockCenter
					? new Vector2(target.x - (b.x + b.width / 2), target.y - (b.y + b.height / 2))
					: new Vector2(target.x - target.parent.mouseX, target.y - target.parent.mouseY);
			}
			Ensure();
		}

		/// <summary>Makes the hidden behaviour that runs Tick, if there is none (or it was destroyed).</summary>
		internal static void Ensure()
		{
			if (sBehaviour == null) {
				var go = new GameObject("_pumpkin_");
				UnityEngine.Object.DontDestroyOnLoad(go);
				sBehaviour = go.AddComponent<FrameDriverBehaviour>();
			}
		}

		internal static void Clear()
		{
			sStages.Clear();
			sPlaying.Clear();
			sEnterFrame.Clear();
			sDragged = null;
			Tweener.Clear();
		}

		internal static void Tick()
		{
			var clips = new List<MovieClip>();
			var seen = new HashSet<MovieClip>();
			foreach (var weak in sStages.ToArray()) {
				Stage stage;
				if (weak.TryGetTarget(out stage)) {
					Collect(stage, clips, seen);
				} else {
					sStages.Remove(weak);
				}
			}
			sPlaying.RemoveAll(c => !c.isPlaying);
			foreach (var c in sPlaying) {
				if (seen.Add(c)) {
					clips.Add(c);
				}
			}
			if (sDragged != null && sDragged.parent != null) {
				var p = sDragged.parent;
				sDragged.x = Mathf.Clamp(p.mouseX + sDragOffset.x, sDragBounds.xMin, sDragBounds.xMax);
				sDragged.y = Mathf.Clamp(p.mouseY + sDragOffset.y, sDragBounds.yMin, sDragBounds.yMax);
			}

			var frame = new CEvent(CEvent.ENTER_FRAME);
			foreach (var c in clips) {
				c.updateFrame(frame);
			}

			Tweener.Update(Time.deltaTime);

			foreach (var d in sEnterFrame.ToArray()) {
				if (d.hasEventListener(CEvent.ENTER_FRAME)) {
					d.DispatchHere(new CEvent(CEvent.ENTER_FRAME));
				} else {
					sEnterFrame.Remove(d);
				}
			}
		}

		static void Collect(DisplayObjectContainer container, List<MovieClip> clips, HashSet<MovieClip> seen)
		{
			foreach (var c in container.mChildren) {
				var mc = c as MovieClip;
				if (mc != null && seen.Add(mc)) {
					clips.Add(mc);
				}
				var sub = c as DisplayObjectContainer;
				if (sub != null) {
					Collect(sub, clips, seen);
				}
			}
		}
	}

	internal class FrameDriverBehaviour : MonoBehaviour
	{
		void Update()
		{
			FrameDriver.Tick();
		}

		/// <summary>The player goes with its object (FrameLoop.Reset destroys every object).</summary>
		void OnDestroy()
		{
			FrameDriver.Clear();
		}
	}
}
