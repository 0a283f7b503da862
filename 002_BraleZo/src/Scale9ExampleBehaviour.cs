using UnityEngine;
using pumpkin.display;

public class Scale9ExampleBehaviour : MonoBehaviour
{
	private Scale9MovieClip scale9Mc;
	private MovieClip timelineScale9Mc;
	
	public float x = 220;
	public float y = 350;
	
	public float scaleX = 1;
	public float scaleY = 1;
	
	// Use this for initialization
	void Start ()
	{
		scale9Mc = new Scale9MovieClip("uniSWF/Examples/Extra examples/Custom Scale9/swf/scale9Example.swf:MyButton");
		MovieClipOverlayCameraBehaviour.instance.stage.addChild(scale9Mc);
		// this will make uniSWF use Scale9MovieClip for the linkage rather than the normal MovieClip class
		pumpkin.swf.MovieClipPlayer.registerGlobalLinkage("ButtonSliceExample1", typeof(Scale9MovieClip));
		
		// Created after registerGlobalLinkage, so any ButtonSliceExample1 symbol it builds becomes
		// a Scale9MovieClip.
		timelineScale9Mc = new MovieClip("uniSWF/Examples/Extra examples/Custom Scale9/swf/scale9Example.swf:TimelineUseCaseExample");
		MovieClipOverlayCameraBehaviour.instance.stage.addChild(timelineScale9Mc);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Set through the Scale9MovieClip-typed field, so the hiding setters relayout every frame.
		scale9Mc.scaleX = scaleX;
		scale9Mc.scaleY = scaleY;
		scale9Mc.x = x;
		scale9Mc.y = y;
	}
}
