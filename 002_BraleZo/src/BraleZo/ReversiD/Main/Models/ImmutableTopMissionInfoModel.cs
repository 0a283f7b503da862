/*
 * Holds the mission state for the top screen. is_new, is_open and is_notification are integer
 * flags that read as true only when they equal 1, and badge keeps its number.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutableTopMissionInfoModel :AppModel
	{
		public ImmutableTopMissionInfoModel(JSONNode node){
			Parse (node);
		}

		public bool IsNew { get; protected set; }
		public bool IsOpen { get; protected set; }
		public int Badge { get; protected set; }
		public bool IsNotification { get; protected set; }

		private void Parse(JSONNode node){
			IsNew = ParseJSONValue<int> (node, "is_new", 0) == 1;
			IsOpen = ParseJSONValue<int> (node, "is_open", 0) == 1;
			Badge = ParseJSONValue<int> (node, "badge", 0);
			IsNotification = ParseJSONValue<int>(node, "is_notification", 0) == 1;
		}
	}
}
