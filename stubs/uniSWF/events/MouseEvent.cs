// Stand-in for uniSWF (pumpkin.events.MouseEvent): mouse and touch events; they bubble up the display list.
namespace pumpkin.events
{
	public class MouseEvent : CEvent
	{
		public const string CLICK = "click";
		public const string MOUSE_DOWN = "mouseDown";
		public const string MOUSE_UP = "mouseUp";
		public const string MOUSE_MOVE = "mouseMove";

		public float stageX;
		public float stageY;

		public MouseEvent(string type, bool bubbles = true) : base(type, bubbles)
		{
		}
	}
}
