/*
 * Parses one schedule period: its term plus start and end times, which default to UNKNOWN and 0.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;


namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutableBattleScheduleModel : AppModel
	{
		public ImmutableBattleScheduleModel(JSONNode node)
		{
			Parse(node);
		}

		public BattleScheduleTerm Term
		{
			get;
			private set;
		}

		public double FromTime
		{
			get;
			private set;
		}

		public double ToTime
		{
			get;
			private set;
		}

		public bool InSession
		{
			get
			{
				// Checked against APIClock.Instance each time it is read, so the value changes as
				// the clock moves.
				return APIClock.Instance.IsInSession(FromTime, ToTime);
			}
		}

		public override string ToString()
		{
			return string.Format("[ImmutableBattleScheduleModel: Term={0}, FromTime={1}, ToTime={2}]", Term, FromTime, ToTime);
		}

		private void Parse(JSONNode node)
		{
			Term = ParseEnum<BattleScheduleTerm>(node, "term", BattleScheduleTerm.UNKNOWN);
			FromTime = ParseJSONValue<double>(node, "from_time", 0);
			ToTime = ParseJSONValue<double>(node, "to_time", 0);
		}
	}
}
