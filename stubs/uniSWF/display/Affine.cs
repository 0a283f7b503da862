// Stand-in for uniSWF: the 2D transform (position, rotation in degrees, scale) behind
// localToGlobal, globalToLocal and getBounds. Not a uniSWF type; internal to the stand-in.
using System;

namespace pumpkin.display
{
	internal struct Affine
	{
		public float a, b, c, d, tx, ty;

		public static readonly Affine Identity = new Affine { a = 1, d = 1 };

		public static Affine Of(DisplayObject o)
		{
			double r = o.rotation * Math.PI / 180.0;
			float cos = (float)Math.Cos(r), sin = (float)Math.Sin(r);
			return new Affine {
				a = cos * o.scaleX, b = sin * o.scaleX,
				c = -sin * o.scaleY, d = cos * o.scaleY,
				tx = o.x, ty = o.y
			};
		}

		/// <summary>First this, then m.</summary>
		public Affine Then(Affine m)
		{
			return new Affine {
				a = a * m.a + b * m.c, b = a * m.b + b * m.d,
				c = c * m.a + d * m.c, d = c * m.b + d * m.d,
				tx = tx * m.a + ty * m.c + m.tx, ty = tx * m.b + ty * m.d + m.ty
			};
		}

		public Affine Inverse()
		{
			float det = a * d - b * c;
			if (det == 0) {
				return new Affine { a = 1, d = 1, tx = -tx, ty = -ty };
			}
			return new Affine {
				a = d / det, b = -b / det, c = -c / det, d = a / det,
				tx = (c * ty - d * tx) / det, ty = (b * tx - a * ty) / det
			};
		}

		public void Apply(float x, float y, out float ox, out float oy)
		{
			ox = a * x + c * y + tx;
			oy = b * x + d * y + ty;
		}
	}
}
