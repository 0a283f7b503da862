// Stand-in for uniSWF (pumpkin.display.Graphics, GraphicsDrawOP): the draw operations of a
// Sprite. Nothing is drawn; each operation is kept, with its rectangle, so bounds and the code that
// reads the operations back work.
using System.Collections.Generic;
using UnityEngine;

namespace pumpkin.display
{
	public class Graphics
	{
		public readonly List<GraphicsDrawOP> drawOPs = new List<GraphicsDrawOP>();

		public void clear()
		{
			drawOPs.Clear();
		}

		/// <summary>Draws the srcRect part (in UV units) of the material's texture into drawRect.</summary>
		public void drawRectUV(Material material, Rect srcRect, Rect drawRect)
		{
			drawOPs.Add(new GraphicsDrawOP {
				material = material, srcRect = srcRect,
				drawX = drawRect.x, drawY = drawRect.y, drawWidth = drawRect.width, drawHeight = drawRect.height
			});
		}

		public void drawSolidRectangle(Color color, float x, float y, float width, float height)
		{
			drawOPs.Add(new GraphicsDrawOP {
				color = color, srcRect = new Rect(0, 0, 1, 1),
				drawX = x, drawY = y, drawWidth = width, drawHeight = height
			});
		}
	}

	public class GraphicsDrawOP
	{
		public Material material;
		public Rect srcRect;
		public Color color = Color.white;
		public float drawX;
		public float drawY;
		public float drawWidth;
		public float drawHeight;
	}
}
