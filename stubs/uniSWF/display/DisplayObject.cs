// Stand-in for uniSWF (pumpkin.display.DisplayObject): one node of the display list, with its
// placement, look and mouse flags. Nothing is drawn: colour, clip and blend mode are only kept.
using System;
using pumpkin.events;
using pumpkin.geom;
using UnityEngine;

namespace pumpkin.display
{
	public class DisplayObject : EventDispatcher
	{
		public string name;
		public float x;
		public float y;
		public float scaleX = 1;
		public float scaleY = 1;
		public float rotation;
		public float alpha = 1;
		public bool visible = true;
		public bool mouseEnabled = true;
		public bool mouseChildrenEnabled = true;
		public Color colorTransform = Color.white;
		public Rect clipRect;
		/// <summary>Whether clipRect applies.</summary>
		public bool hasClipRect;
		public int blendMode = BlendMode.NORMAL;
		public object userData;

		internal DisplayObjectContainer mParent;

		public DisplayObjectContainer parent
		{
			get { return mParent; }
			set { mParent = value; }
		}

		internal override EventDispatcher eventParent
		{
			get { return mParent; }
		}

		public Stage stage
		{
			get {
				DisplayObject o = this;
				while (o.mParent != null) {
					o = o.mParent;
				}
				return o as Stage;
			}
		}

		/// <summary>Width in the parent's space; setting it scales the object to that width.</summary>
		public virtual float width
		{
			get { return BoundsIn(Affine.Of(this)).width; }
			set {
				float w = BoundsIn(Affine.Identity).width;
				if (w != 0) {
					scaleX = value / w;
				}
			}
		}

		public virtual float height
		{
			get { return BoundsIn(Affine.Of(this)).height; }
			set {
				float h = BoundsIn(Affine.Identity).height;
				if (h != 0) {
					scaleY = value / h;
				}
			}
		}

		/// <summary>Adds what this object covers, in its own space carried by m, to box.</summary>
		internal virtual void AddBounds(Affine m, ref Box box)
		{
		}

		internal Rectangle BoundsIn(Affine m)
		{
			var box = new Box();
			AddBounds(m, ref box);
			return box.ToRectangle();
		}

		/// <summary>From this object's space to the top of its display list.</summary>
		internal Affine ToRoot()
		{
			var m = Affine.Identity;
			for (DisplayObject o = this; o != null && !(o is Stage); o = o.mParent) {
				m = m.Then(Affine.Of(o));
			}
			return m;
		}

		public Rectangle getBounds(DisplayObject targetCoordinateSpace)
		{
			var m = ToRoot();
			if (targetCoordinateSpace != null) {
				m = m.Then(targetCoordinateSpace.ToRoot().Inverse());
			}
			return BoundsIn(m);
		}

		public Vector2 localToGlobal(Vector2 point)
		{
			float gx, gy;
			ToRoot().Apply(point.x, point.y, out gx, out gy);
			return new Vector2(gx, gy);
		}

		public Vector2 globalToLocal(Vector2 point)
		{
			float lx, ly;
			ToRoot().Inverse().Apply(point.x, point.y, out lx, out ly);
			return new Vector2(lx, ly);
		}

		/// <summary>The mouse position in this object's space.</summary>
		public virtual float mouseX
		{
			get { return MouseHere().x; }
		}

		public virtual float mouseY
		{
			get { return MouseHere().y; }
		}

		Vector2 MouseHere()
		{
			var s = stage;
			return s == null ? Vector2.zero : globalToLocal(new Vector2(s.mouseX, s.mouseY));
		}

		/// <summary>
		/// The object follows the mouse each frame (its centre under it when lockCenter is true),
		/// kept inside bounds (in the parent's space), until stopDrag.
		/// </summary>
		public void startDrag(bool lockCenter, Rect bounds)
		{
			FrameDriver.Drag(this, lockCenter, bounds);
		}

		public void stopDrag()
		{
			FrameDriver.Drag(null, false, new Rect());
		}

		/// <summary>Whether the stage point (x, y) lies in this object's bounds.</summary>
		public bool hitTestPoint(float x, float y)
		{
			return getBounds(null).contains(x, y);
		}

		public bool hitTestMousePoint(bool shapeFlag)
		{
			var s = stage;
			return s != null && hitTestPoint(s.mouseX, s.mouseY);
		}

		/// <summary>A plain object has no children; containers look them up.</summary>
		public virtual T getChildByName<T>(string name) where T : DisplayObject
		{
			return null;
		}

		public virtual DisplayObject getChildAt(int index)
		{
			return null;
		}
	}

	/// <summary>A growing bounding box; empty until something is added.</summary>
	internal struct Box
	{
		public bool set;
		public float xMin, yMin, xMax, yMax;

		public void Add(Affine m, float x, float y, float w, float h)
		{
			Point(m, x, y);
			Point(m, x + w, y);
			Point(m, x, y + h);
			Point(m, x + w, y + h);
		}

		void Point(Affine m, float px, float py)
		{
			float gx, gy;
			m.Apply(px, py, out gx, out gy);
			if (!set) {
				xMin = xMax = gx;
				yMin = yMax = gy;
				set = true;
				return;
			}
			xMin = Math.Min(xMin, gx);
			yMin = Math.Min(yMin, gy);
			xMax = Math.Max(xMax, gx);
			yMax = Math.Max(yMax, gy);
		}

		public Rectangle ToRectangle()
		{
			return set ? new Rectangle(xMin, yMin, xMax - xMin, yMax - yMin) : new Rectangle();
		}
	}
}
