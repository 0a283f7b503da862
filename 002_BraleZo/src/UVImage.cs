/*
 * Holds a material, a UV source rectangle and a pixel size taken from a draw op. cropLocal maps a
 * pixel region to the matching UV sub-rectangle, and applyToSprite draws that region.
 */
using UnityEngine;
using pumpkin.display;
using Sprite = pumpkin.display.Sprite;
using pumpkin.events;

public class UVImage
{
	private Material material;
	private Rect uvRect;
	private Vector2 size;
	
	public UVImage()
	{
	}
	
	public UVImage(GraphicsDrawOP op)
	{
		material = op.material;
		uvRect = op.srcRect;
		size = new Vector2(op.drawWidth, op.drawHeight);
	}
	
	public UVImage cropLocal(Rect rect)
	{
		UVImage newImage = new UVImage();
		// UV units per draw pixel. For example, a UV width of 0.5 over 200 pixels gives 0.0025, so
		// a 40-pixel crop offset adds 0.1 to the UV x.
		float uvScaleX = uvRect.width / size.x;
		float uvScaleY = uvRect.height / size.y;
		
		newImage.size = new Vector2(rect.width, rect.height);
		newImage.uvRect = new Rect(uvRect.x + rect.x * uvScaleX, uvRect.y + rect.y * uvScaleY, rect.width * uvScaleX, rect.height * uvScaleY);
		newImage.material = material;
		return newImage;
	}
	
	public void applyToSprite(Sprite sprite)
	{
		sprite.graphics.drawRectUV(this.material, this.uvRect, new Rect(0,0,this.size.x,this.size.y));
	}
}
