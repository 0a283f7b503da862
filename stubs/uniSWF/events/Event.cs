// Stand-in for uniSWF (pumpkin.events.Event): the Flash name of the base event. Named by the files, not called.
namespace pumpkin.events
{
	public class Event : CEvent
	{
		public Event(string type, bool bubbles = false) : base(type, bubbles)
		{
		}
	}
}
