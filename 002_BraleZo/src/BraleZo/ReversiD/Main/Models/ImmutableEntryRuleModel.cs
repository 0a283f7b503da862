using BraleZo.ReversiD.Main.Helpers;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// 参加条件モデル
	/// </summary>
	public class ImmutableEntryRuleModel : AppModel, IBattleRule
	{
		/// <summary>
		/// 参加可能クラス下限
		/// </summary>
		/// <value>The need class identifier lower.</value>
		public ClassMatchId NeedClassIdLower { get; private set; }

		/// <summary>
		/// 参加可能クラス上限
		/// </summary>
		/// <value>The need class identifier upper.</value>
		public ClassMatchId NeedClassIdUpper { get; private set; }

		/// <summary>
		/// ランキング下限値
		/// </summary>
		/// <value>The need rank lower.</value>
		public int NeedRankLower { get; private set; }

		/// <summary>
		/// ランキング上限値
		/// </summary>
		/// <value>The need rank upper.</value>
		public int NeedRankUpper { get; private set; }

		/// <summary>
		/// 参加条件の種類
		/// </summary>
		/// <value>The entry rule.</value>
		public EntryRuleType EntryRule { get; private set; }

		/// <summary>
		/// 参加条件があるかどうか返す
		/// </summary>
		/// <value><c>true</c> if this instance has rule; otherwise, <c>false</c>.</value>
		public bool HasRule { get; private set; }

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="node">JSONNode</param>
		public ImmutableEntryRuleModel (JSONNode node)
		{
			this.Parse (node);
		}

		/// <summary>
		/// Parse the specified node.
		/// </summary>
		/// <param name="node">Node.</param>
		private void Parse (JSONNode node)
		{
			// Unknown or missing class ids become UNKNOWN, which the rule selection below treats
			// as "no class bound".
			this.NeedClassIdLower = ParseEnum<ClassMatchId> (node, "need_class_id_lower", ClassMatchId.UNKNOWN);
			this.NeedClassIdUpper = ParseEnum<ClassMatchId> (node, "need_class_id_upper", ClassMatchId.UNKNOWN);
			this.NeedRankLower = ParseJSONValue<int> (node, "need_rank_lower", 0);
			this.NeedRankUpper = ParseJSONValue<int> (node, "need_rank_upper", 0);

			// 条件の優先順位はクラス指定 > ランキング指定。それぞれ両方指定 > 下限 > 上限
			if (this.NeedClassIdLower != ClassMatchId.UNKNOWN && this.NeedClassIdUpper != ClassMatchId.UNKNOWN) {
				this.EntryRule = EntryRuleType.CLASS_BETWEEN;
			} else if (this.NeedClassIdLower != ClassMatchId.UNKNOWN) {
				this.EntryRule = EntryRuleType.CLASS_LOWER;
			} else if (this.NeedClassIdUpper != ClassMatchId.UNKNOWN) {
				this.EntryRule = EntryRuleType.CLASS_UPPER;
			} else if (this.NeedRankLower != 0 && this.NeedRankUpper != 0) {
				this.EntryRule = EntryRuleType.RANK_BETWEEN;
			} else if (this.NeedRankLower != 0) {
				this.EntryRule = EntryRuleType.RANK_LOWER;
			} else if (this.NeedRankUpper != 0) {
				this.EntryRule = EntryRuleType.RANK_UPPER;
			}

			// EntryRule keeps its default when no branch matched; HasRule relies on that default
			// being NONE.
			this.HasRule = this.EntryRule != EntryRuleType.NONE;
		}
	}
}
