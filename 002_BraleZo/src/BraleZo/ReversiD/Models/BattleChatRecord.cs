/*
 * Records one battle chat stamp: the sender as h (host) or g (guest), the stamp's enum name, and
 * its time.
 */
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Models
{
	public class BattleChatRecord
	{
		[JsonProperty("u")]
		public string User;
		
		[JsonProperty("stid")]
		public string StampId;
		
		[JsonProperty("ms")]
		public int Time;

		public BattleChatRecord(bool isHost, ChatActionType id, int time)
		{
			User = isHost ? "h" : "g";
			StampId = id.ToString();
			Time = time;
		}
	}
}
