/*
 * Represents a purchasable event read from one JSON entry. The base parse supplies goods id,
 * price, time window, remaining count and sales, and this class then adds the close time, the area
 * details and the duration. Clone makes a shallow copy through MemberwiseClone, so the copy shares
 * the sale list and the cached sale with the original.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutableShopItemEventModel : AbstractShopItemModel
	{
		public double CloseTime { get; protected set; }	// イベントの販売終了時刻

		// エリアについての情報
		public int AreaNO { get; private set; }
		public string AreaID { get; private set; }
		public string AreaName { get; private set; }
		public int StageCount { get; private set; }
		public int Duration { get; private set; }

		public ImmutableShopItemEventModel(JSONNode node){
			Parse (node);
		}

		private void Parse(JSONNode node) {
			ParseReverseCoinInfo(node);
			// -1 is passed as the default for close_time, so an event with no close time compares
			// as already closed against the clock.
			CloseTime = ParseJSONValue<double>(node, "close_time", -1);
			AreaNO = ParseJSONValue<int>(node, "area_no", 0);
			AreaID = ParseJSONValue<string>(node, "area_id", string.Empty);
			AreaName = ParseJSONValue<string>(node, "area_name", string.Empty);
			StageCount = ParseJSONValue<int>(node, "stage_count", 0);
			Duration = ParseJSONValue<int>(node, "duration", 0);
		}

		public ImmutableShopItemEventModel Clone(){
			return (ImmutableShopItemEventModel)MemberwiseClone ();
		}

		public override string ToString () {
			return string.Format("[ImmutableShopItemEventModel: CloseTime={0}, AreaNO={1}, AreaID={2}, AreaName={3}, StageCount={4}, Duration={5}, {6}]", CloseTime, AreaNO, AreaID, AreaName, StageCount, Duration, base.ToString());
		}
	}
}
