using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// ＣＰＵ戦モデル
	/// </summary>
	public class VsCpuModel : VsModel
	{
		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="node">JSONNode</param>
		public VsCpuModel (JSONNode node) : base (node)
		{
		}

		/// <summary>
		/// クエストタブと共有しているボーナス
		/// </summary>
		/// <value>The quest bonus list.</value>
		public ImmutableBonusListModel QuestBonusList { get; private set; }

		/// <summary>
		/// 解釈
		/// </summary>
		/// <param name="node">JSONNode</param>
		protected override void Parse (JSONNode node)
		{
			base.Parse (node);

			// Event areas are stored in the base-class field so that VsModel.UpdateAll and
			// GetEventListInSession can see them.
			this.mAllEventList = new MutableBattleAreaListModel (BattleAreaType.EVENT, (node != null) ? node : null);

			// Assumes a "quest" object exists when node is non-null; its bonus list is timed
			// against the clock at parse time.
			this.QuestBonusList = new ImmutableBonusListModel (APIClock.Instance.Now, (node != null) ? node ["quest"] ["bonus"] : null);
		}
	}
}
