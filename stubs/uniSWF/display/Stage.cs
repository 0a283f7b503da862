// Stand-in for uniSWF (pumpkin.display.Stage): the top of a display list. The camera behaviour
// (MovieClipOverlayCameraBehaviour) gives one; its size is the screen's, and the mouse is read from
// the Unity stand-in's Input (stage y runs down from the top).
using pumpkin.events;
using UnityEngine;

namespace pumpkin.display
{
	public class Stage : DisplayObjectContainer
	{
		DisplayObject mFocus;

		/// <summary>Moving it sends FOCUS_OUT to the object that had it and FOCUS_IN to the new one.</summary>
		public DisplayObject focus
		{
			get { return mFocus; }
			set {
				if (value == mFocus) {
					return;
				}
				var old = mFocus;
				mFocus = value;
				if (old != null) {
					old.dispatchEvent(new FocusEvent(FocusEvent.FOCUS_OUT));
				}
				if (value != null) {
					value.dispatchEvent(new FocusEvent(FocusEvent.FOCUS_IN));
				}
			}
		}

		public Stage()
		{
			FrameDriver.AddStage(this);
		}

		public float screenWidth
		{
			get { return Screen.width; }
		}

		public float screenHeight
		{
			get { return Screen.height; }
		}

		public float stageWidth
		{
			get { return Screen.width; }
		}

		public float stageHeight
		{
			get { return Screen.height; }
		}

		public override float mouseX
		{
			get { return Input.mousePosition.x; }
		}

		public override float mouseY
		{
			get { return Screen.height - Input.mousePosition.y; }
		}
	}
}
