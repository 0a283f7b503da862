/*
 * Describes an event area that can be bought in the shop. Besides the shared shop fields, it reads
 * close time, area number, id, name, stage count and duration from the same JSON node.
 */
using SimpleJSON;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutablePurchasableEventModel : AbstractReverseCoinShopItemModel
	{
		public ImmutablePurchasableEventModel(JSONNode node)
		{
			Parse(node);
		}

		public double CloseTime {
			get;
			protected set;
		}

		public int AreaNO {
			get;
			private set;
		}

		public string AreaID {
			get;
			private set;
		}

		public string AreaName {
			get;
			private set;
		}

		public int StageCount {
			get;
			private set;
		}

		public int Duration {
			get;
			private set;
		}

		private void Parse(JSONNode node)
		{
			ParseReverseCoinInfo(node);
			// close_time falls back to -1 when absent.
			CloseTime = ParseJSONValue<double>(node, "close_time", -1);
			AreaNO = ParseJSONValue<int>(node, "area_no", 0);
			AreaID = ParseJSONValue<string>(node, "area_id", string.Empty);
			AreaName = ParseJSONValue<string>(node, "area_name", string.Empty);
			StageCount = ParseJSONValue<int>(node, "stage_count", 0);
			Duration = ParseJSONValue<int>(node, "duration", 0);
		}

		public ImmutablePurchasableEventModel Clone()
		{
			// MemberwiseClone makes a shallow copy: value and string fields are copied, while the
			// sale list object is shared with the original.
			return (ImmutablePurchasableEventModel)this.MemberwiseClone();
		}

		public override string ToString()
		{
			return string.Format("[ImmutablePurchasableEventModel: CloseTime={0}, AreaNO={1}, AreaID={2}, AreaName={3}, StageCount={4}, Duration={5}, {6}]", CloseTime, AreaNO, AreaID, AreaName, StageCount, Duration, base.ToString());
		}
	}
}
