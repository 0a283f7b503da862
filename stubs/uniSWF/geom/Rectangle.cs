// Stand-in for uniSWF (pumpkin.geom.Rectangle): the rectangle that getBounds gives.
using UnityEngine;

namespace pumpkin.geom
{
	public class Rectangle
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rectangle(float x = 0, float y = 0, float width = 0, float height = 0)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public Rect rect
		{
			get { return new Rect(x, y, width, height); }
		}

		public bool contains(float px, float py)
		{
			return px >= x && px < x + width && py >= y && py < y + height;
		}
	}
}
