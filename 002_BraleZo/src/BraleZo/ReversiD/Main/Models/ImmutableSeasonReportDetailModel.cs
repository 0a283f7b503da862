/*
 * Pairs a class match status read from the whole node with a battle record read from its
 * battle_record child. Both are parsed once in the constructor.
 */
namespace BraleZo.ReversiD.Main.Models {
	using SimpleJSON;
	using BraleZo.ReversiD.Models;

	public class ImmutableSeasonReportDetailModel : AppModel {
		public ImmutableSeasonReportDetailModel(JSONNode node) {
			this.Parse(node);
		}

		public ImmutableClassMatchStatusModel Status {
			get;
			private set;
		}

		public ImmutableBattleRecordModel BattleRecord {
			get;
			private set;
		}

		private void Parse(JSONNode node) {
			this.Status = new ImmutableClassMatchStatusModel(node);
			this.BattleRecord = new ImmutableBattleRecordModel(node["battle_record"]);
		}
	}
}
