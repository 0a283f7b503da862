/*
 * A class match ranking entry that keeps the base ranking parse. It then replaces Point with
 * class_point and reads class_rank_id, which stays null when absent.
 */
namespace BraleZo.ReversiD.Main.Models {
	using SimpleJSON;
	using BraleZo.ReversiD.Models;

	public class ImmutableClassMatchRankingModel : RankingModel, IClassmatchRanking {
		public ImmutableClassMatchRankingModel(JSONNode node) : base(node) {
		}

		public string ClassRankId {
			get;
			private set;
		}

		protected override void Parse(JSONNode node) {
			base.Parse(node);
			this.Point = ParseJSONValue<long>(node, "class_point", 0L);
			this.ClassRankId = ParseJSONValue<string>(node, "class_rank_id", null);
		}
	}
}
