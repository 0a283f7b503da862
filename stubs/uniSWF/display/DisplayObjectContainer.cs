// Stand-in for uniSWF (pumpkin.display.DisplayObjectContainer): the children of a display list
// node. ADDED_TO_STAGE and REMOVED_FROM_STAGE go to each object of a subtree that joins or leaves
// a stage. A container that stands for art which isn't here (a clip made from a symbol) answers a
// look-up by name with a blank child of the asked type, kept for the next look-up.
using System;
using System.Collections.Generic;
using pumpkin.events;

namespace pumpkin.display
{
	public class DisplayObjectContainer : DisplayObject
	{
		internal readonly List<DisplayObject> mChildren = new List<DisplayObject>();

		/// <summary>Set on a clip made from a symbol and on the blank children made for it.</summary>
		internal bool mFromArt;

		/// <summary>The size of the content before this object's own scale.</summary>
		public float srcWidth
		{
			get { return BoundsIn(Affine.Identity).width; }
		}

		public float srcHeight
		{
			get { return BoundsIn(Affine.Identity).height; }
		}

		public int numChildren
		{
			get { return mChildren.Count; }
		}

		public DisplayObject addChild(DisplayObject child)
		{
			// A null child adds nothing (the download bar adds its audio notice, null outside the opening).
			if (child == null) {
				return null;
			}
			return addChildAt(child, child.mParent == this ? mChildren.Count - 1 : mChildren.Count);
		}

		public DisplayObject addChildAt(DisplayObject child, int index)
		{
			if (child == null) {
				throw new ArgumentNullException("child");
			}
			var old = child.mParent;
			bool wasOnStage = child.stage != null;
			if (old != null) {
				old.mChildren.Remove(child);
			}
			index = Math.Max(0, Math.Min(index, mChildren.Count));
			mChildren.Insert(index, child);
			child.mParent = this;
			bool onStage = stage != null;
			if (wasOnStage && !onStage) {
				Broadcast(child, CEvent.REMOVED_FROM_STAGE);
			} else if (!wasOnStage && onStage) {
				Broadcast(child, CEvent.ADDED_TO_STAGE);
			}
			return child;
		}

		public DisplayObject removeChild(DisplayObject child)
		{
			if (child == null || child.mParent != this) {
				return child;
			}
			return removeChildAt(mChildren.IndexOf(child));
		}

		public DisplayObject removeChildAt(int index)
		{
			if (index < 0 || index >= mChildren.Count) {
				return null;
			}
			var child = mChildren[index];
			bool wasOnStage = child.stage != null;
			mChildren.RemoveAt(index);
			child.mParent = null;
			if (wasOnStage) {
				Broadcast(child, CEvent.REMOVED_FROM_STAGE);
			}
			return child;
		}

		public void removeAllChildren()
		{
			while (mChildren.Count > 0) {
				removeChildAt(mChildren.Count - 1);
			}
		}

		public override DisplayObject getChildAt(int index)
		{
			return index >= 0 && index < mChildren.Count ? mChildren[index] : null;
		}

		public T getChildAt<T>(int index) where T : DisplayObject
		{
			while (mFromArt && index >= mChildren.Count && Blank<T>() is T blank) {
				addChild(blank);
			}
			return getChildAt(index) as T;
		}

		public int getChildIndex(DisplayObject child)
		{
			return mChildren.IndexOf(child);
		}

		public void setChildIndex(DisplayObject child, int index)
		{
			if (child == null || child.mParent != this) {
				return;
			}
			mChildren.Remove(child);
			mChildren.Insert(Math.Max(0, Math.Min(index, mChildren.Count)), child);
		}

		public bool contains(DisplayObject child)
		{
			for (var o = child; o != null; o = o.mParent) {
				if (o == this) {
					return true;
				}
			}
			return false;
		}

		public DisplayObject getChildByName(string name)
		{
			return getChildByName<DisplayObject>(name);
		}

		public override T getChildByName<T>(string name)
		{
			foreach (var c in mChildren) {
				if (c.name == name && c is T) {
					return (T)c;
				}
			}
			if (!mFromArt) {
				return null;
			}
			var blank = Blank<T>();
			if (blank == null) {
				return null;
			}
			blank.name = name;
			addChild(blank);
			return blank;
		}

		/// <summary>Every child of type T, in order.</summary>
		public List<T> getAllChildren<T>() where T : DisplayObject
		{
			var result = new List<T>();
			foreach (var c in mChildren) {
				if (c is T) {
					result.Add((T)c);
				}
			}
			return result;
		}

		/// <summary>A blank object of the asked type, standing for art that isn't here.</summary>
		static T Blank<T>() where T : DisplayObject
		{
			DisplayObject o;
			var t = typeof(T);
			if (t.IsAssignableFrom(typeof(MovieClip))) {
				o = new MovieClip();
			} else if (t.IsAssignableFrom(typeof(pumpkin.swf.UnityTTFBitmapTextField))) {
				o = new pumpkin.swf.UnityTTFBitmapTextField();
			} else if (!t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null) {
				o = (DisplayObject)Activator.CreateInstance(t);
			} else {
				return null;
			}
			var container = o as DisplayObjectContainer;
			if (container != null) {
				container.mFromArt = true;
			}
			return (T)o;
		}

		internal override void AddBounds(Affine m, ref Box box)
		{
			foreach (var c in mChildren) {
				c.AddBounds(Affine.Of(c).Then(m), ref box);
			}
		}

		static void Broadcast(DisplayObject o, string type)
		{
			o.dispatchEvent(new CEvent(type));
			var container = o as DisplayObjectContainer;
			if (container != null) {
				foreach (var c in container.mChildren.ToArray()) {
					if (c.mParent == container) {
						Broadcast(c, type);
					}
				}
			}
		}
	}
}
