using UnityEngine;
using pumpkin.display;
using Sprite = pumpkin.display.Sprite;
using pumpkin.events;

/// <summary>
/// Splits the first child sprite into nine tiles that are laid out again whenever the scale
/// changes, so the corners keep their drawn size.
/// </summary>
public class Scale9MovieClip : MovieClip
{
	private Sprite topLeftSprite;
	private Sprite topMiddleSprite;
	private Sprite topRightSprite;
	private Sprite middleLeftSprite;
	private Sprite middleMiddleSprite;
	private Sprite middleRightSprite;
	private Sprite bottomLeftSprite;
	private Sprite bottomMiddleSprite;
	private Sprite bottomRightSprite;
	private Rect offsetScale9Grid;
	
	// coz the sprite drawing is offset by its own position
	// and the scale9Grid is a global rect not local :)
	// will convert it the local rect of the sprite
	// height and width will remain same though
	
	private Vector2 drawSize;
	
	private DisplayObjectContainer container;
	
	public Scale9MovieClip()
	{
		// Setup waits until the clip is on stage, and it expects child 0 to be a Sprite with at
		// least one draw op.
		addEventListener(CEvent.ADDED_TO_STAGE, init );
	}
	
	public Scale9MovieClip(string linkage) : base(linkage)
	{
		addEventListener(CEvent.ADDED_TO_STAGE, init );
	}
	
	private void init(CEvent e)
	{		
		// first we need to grab the generated sprite
		// may be better to think of other way to accomplish this
		
		Sprite tempSprite = getChildAt<Sprite>(0);
		
		// we need to make sure all the individual sprite quad scale well
		// but also moving the quad's position around does not affect the scaling, that is set by Scale9MovieClip
	
		container = new DisplayObjectContainer();
		// The container takes over the sprite's offset, so the tiles are laid out from 0,0.
		container.x = tempSprite.x;
		container.y = tempSprite.y;
		addChildAt(container, 0);
		removeChild(tempSprite);
		
		// get ops from this sprite
		GraphicsDrawOP op = tempSprite.graphics.drawOPs[0];
	
		// For example, with the sprite at (10,5) and the grid at (30,20), the local grid starts at
		// (20,15).
		offsetScale9Grid = new Rect(scale9Grid.x - tempSprite.x, scale9Grid.y - tempSprite.y, scale9Grid.width, scale9Grid.height);
		
		drawSize.x = op.drawWidth;
		drawSize.y = op.drawHeight;
	
		// then we need to create sprites from the quads
		topLeftSprite = createRectTile(op, new Rect(0, 0, offsetScale9Grid.x, offsetScale9Grid.y));
		topMiddleSprite = createRectTile(op, new Rect(offsetScale9Grid.x, 0, offsetScale9Grid.xMax-offsetScale9Grid.x, offsetScale9Grid.y));
		topRightSprite  = createRectTile(op, new Rect(offsetScale9Grid.xMax, 0, op.drawWidth-offsetScale9Grid.xMax, offsetScale9Grid.y));
		
		middleLeftSprite = createRectTile(op, new Rect(0, offsetScale9Grid.y, offsetScale9Grid.x, offsetScale9Grid.yMax - offsetScale9Grid.y));
		middleMiddleSprite = createRectTile(op, new Rect(offsetScale9Grid.x, offsetScale9Grid.y, offsetScale9Grid.xMax - offsetScale9Grid.x, offsetScale9Grid.yMax - offsetScale9Grid.y));
		middleRightSprite  = createRectTile(op, new Rect(offsetScale9Grid.xMax, offsetScale9Grid.y, op.drawWidth - offsetScale9Grid.xMax, offsetScale9Grid.yMax - offsetScale9Grid.y));	
	
	    bottomLeftSprite = createRectTile(op, new Rect(0, offsetScale9Grid.yMax, offsetScale9Grid.x, op.drawHeight-offsetScale9Grid.yMax));
		bottomMiddleSprite = createRectTile(op, new Rect(offsetScale9Grid.x, offsetScale9Grid.yMax, offsetScale9Grid.xMax-offsetScale9Grid.x, op.drawHeight-offsetScale9Grid.yMax));
		bottomRightSprite  = createRectTile(op, new Rect(offsetScale9Grid.xMax, offsetScale9Grid.yMax, op.drawWidth-offsetScale9Grid.xMax, op.drawHeight-offsetScale9Grid.yMax));
	
		// Needs all nine tiles. The scale setters and updateFrame also call this, so they must not
		// run before init.
		layoutScale9();
	}
	
	private Sprite createRectTile(GraphicsDrawOP op, Rect localScale9Grid)
	{
		// we also need to keep its uv part, its suppose to be the same uv space
		Sprite testSprite =  new Sprite();
		UVImage topLeftImage = new UVImage(op);
		topLeftImage = topLeftImage.cropLocal(localScale9Grid);
		topLeftImage.applyToSprite(testSprite);
		container.addChild(testSprite);
		return testSprite;
	}
	
	/// <summary>
	/// `new` hides the base property: only writes through a Scale9MovieClip reference relayout at
	/// once. Writes through a MovieClip reference wait for updateFrame.
	/// </summary>
	public new float scaleX
	{
		get{return base.scaleX;}
		set
		{
			base.scaleX = value;
			layoutScale9();
		}
	}
	
	public new float scaleY
	{
		get{return base.scaleY;}
		set
		{
			base.scaleY = value;
			layoutScale9();
			
		}
	}
	
	public override void updateFrame(CEvent e)
	{
		// because the animiation might change the scaling :)
		layoutScale9();
		// Relayout happens before the base frame update.
		base.updateFrame(e);
	}

	
	// some trouble shooting may be required for these magic caluation :)
	private void layoutScale9()
	{
		// Both scales must be non-zero, because every layout value divides by them.
		float sX = scaleX;
		float sY = scaleY;
		
		float scaledContentWidth = (drawSize.x - topRightSprite.width * sX);
		float scaledContentHeight = (drawSize.y - bottomRightSprite.height * sY);
		
		// Divided by the scale so the middle column starts at the same on-screen offset. For
		// example, a grid x of 20 with sX 2 gives 10 locally, which shows as 20.
		float localGridX = offsetScale9Grid.x * (1/sX)  ;
		float localGridY = offsetScale9Grid.y * (1/sY);
		
		topLeftSprite.x = 0;
		topLeftSprite.y = 0;
		// A corner scale of 1/s cancels the clip's scale s. For example, sX 2 gives 0.5, which is
		// a net scale of 1.
		topLeftSprite.scaleX = 1/sX;
		topLeftSprite.scaleY = 1/sY;
	
		topMiddleSprite.x = localGridX;
		// Middle tiles are stretched by width or height instead of being counter-scaled.
		topMiddleSprite.width = scaledContentWidth - topLeftSprite.width * sX;
		topMiddleSprite.scaleY = 1/sY;
	
		topRightSprite.x = scaledContentWidth;
		topRightSprite.scaleX = 1/sX;
		topRightSprite.scaleY = 1/sY;
		
		middleLeftSprite.x = 0;
		middleLeftSprite.y = localGridY;
		middleLeftSprite.scaleX = 1/sX;
		middleLeftSprite.height = scaledContentHeight - topLeftSprite.height * sY ;
		
		middleMiddleSprite.x = localGridX;
		middleMiddleSprite.y = localGridY;
		middleMiddleSprite.width = scaledContentWidth - topLeftSprite.width * sX ;
		middleMiddleSprite.height = scaledContentHeight - topLeftSprite.height * sY;
		
	
		middleRightSprite.x = scaledContentWidth;
		middleRightSprite.y = localGridY;
		middleRightSprite.scaleX = 1/sX;
		middleRightSprite.height = scaledContentHeight - topLeftSprite.height * sY ;
		
		
		bottomLeftSprite.x = 0;
		bottomLeftSprite.y = scaledContentHeight;
		bottomLeftSprite.scaleX = 1/sX;
		bottomLeftSprite.scaleY = 1/sY;
	
		bottomMiddleSprite.x = localGridX;
		bottomMiddleSprite.y = scaledContentHeight;
		bottomMiddleSprite.width = scaledContentWidth - topLeftSprite.width * sX;
		bottomMiddleSprite.scaleY = 1/sY;
	
		bottomRightSprite.x = scaledContentWidth;
		bottomRightSprite.y = scaledContentHeight;
		bottomRightSprite.scaleX = 1/sX;
		bottomRightSprite.scaleY = 1/sY;
	}
}
