// Stand-in for uniSWF (pumpkin.events.CEvent): the base event of the display list. No drawing.
namespace pumpkin.events
{
	public class CEvent
	{
		public const string ENTER_FRAME = "enterFrame";
		public const string ADDED_TO_STAGE = "addedToStage";
		public const string REMOVED_FROM_STAGE = "removedFromStage";
		public const string ADDED = "added";
		public const string REMOVED = "removed";
		public const string COMPLETE = "complete";
		public const string CHANGE = "change";

		public string type;
		public bool bubbles;
		public object target;
		public object currentTarget;

		internal bool mCancelled;

		public CEvent(string type, bool bubbles = false)
		{
			this.type = type;
			this.bubbles = bubbles;
		}

		/// <summary>Stops the event: no further listener on the way gets it.</summary>
		public void cancel()
		{
			mCancelled = true;
		}
	}
}
