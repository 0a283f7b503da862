using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// ランキング閾値
	/// </summary>
	public class ImmutableRankingThresholdModel : AppModel
	{
		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="from">閾値下限</param>
		/// <param name="node">JSONNode</param>
		public ImmutableRankingThresholdModel (long from, JSONNode node)
		{
			this.From = from;
			this.Parse (node);
		}

		/// <summary>
		/// タイトルID
		/// </summary>
		/// <value>The identifier of the title.</value>
		public CupTitleId TitleId { get; private set; }

		/// <summary>
		/// 閾値
		/// </summary>
		/// <value>The threshold.</value>
		public long Threshold { get; private set; }

		/// <summary>
		/// 閾値下限（初期化時引数fromに渡された値）
		/// </summary>
		/// <value>The from.</value>
		public long From { get; private set; }

		/// <summary>
		/// 閾値上限
		/// </summary>
		/// <value>The to.</value>
		public long To { get; private set; }

		/// <summary>
		/// 閾値が設定されていない最下位のランクであるか
		/// </summary>
		/// <value><c>true</c> if this instance is last; otherwise, <c>false</c>.</value>
		public bool IsLast { get; private set; }

		/// <summary>
		/// 文字列生成
		/// </summary>
		/// <returns>The string.</returns>
		public override string ToString ()
		{
			return string.Format (@"[ImmutableRankingThresholdModel: TitleId={0}, Threshold={1}, From={2}, To={3}]", this.TitleId, this.Threshold, this.From, this.To);
		}

		/// <summary>
		/// 解釈
		/// </summary>
		/// <param name="node">JSONNode</param>
		private void Parse (JSONNode node)
		{
			this.TitleId = ParseEnum<CupTitleId> (node, "title_id", CupTitleId.UNKNOWN);
			this.Threshold = ParseJSONValue<long> (node, "threshold", 0);
			// 閾値上限は閾値、最下位ランクは上限なし
			this.To = this.Threshold;
			// AMATEUR is treated as the lowest title and gets no upper bound, so To becomes
			// long.MaxValue regardless of the parsed threshold.
			this.IsLast = (this.TitleId == CupTitleId.AMATEUR);
			if (this.IsLast) {
				this.To = long.MaxValue;
			}
		}
	}
}
