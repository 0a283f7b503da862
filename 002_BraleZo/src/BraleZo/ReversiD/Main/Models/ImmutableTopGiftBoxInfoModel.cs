/*
 * Holds the gift box state for the top screen. is_new counts as true only when it equals 1, badge
 * holds a count, and closest_gift_expire_time gets -1 as its default.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutableTopGiftBoxInfoModel :AppModel
	{
		public ImmutableTopGiftBoxInfoModel(JSONNode node){
			Parse (node);
		}

		public bool IsNew { get; protected set; }
		public int Badge { get; protected set; }
		public double ClosestExpireTime { get; protected set; }

		private void Parse(JSONNode node){
			IsNew = ParseJSONValue<int> (node, "is_new", 0) == 1;
			Badge = ParseJSONValue<int> (node, "badge", 0);
			ClosestExpireTime = ParseJSONValue<double> (node, "closest_gift_expire_time", -1);
		}
	}
}
