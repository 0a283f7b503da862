// Stand-in for uniSWF (pumpkin.events.FocusEvent): sent when the stage's focus moves to or from an object.
namespace pumpkin.events
{
	public class FocusEvent : CEvent
	{
		public const string FOCUS_IN = "focusIn";
		public const string FOCUS_OUT = "focusOut";

		public FocusEvent(string type) : base(type, true)
		{
		}
	}
}
