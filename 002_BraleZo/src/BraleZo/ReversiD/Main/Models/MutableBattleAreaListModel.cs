using SimpleJSON;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// バトルエリアリスト（返信用）
	/// </summary>
	public class MutableBattleAreaListModel : ImmutableBattleAreaListModel
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="areaType">エリア種類</param>
		/// <param name="node">Node</param>
		public MutableBattleAreaListModel (BattleAreaType areaType, JSONNode node) : base (areaType, node)
		{
		}

		/// <summary>
		/// エリア情報更新
		/// </summary>
		/// <param name="battleArea">Battle area.</param>
		public void UpdateBattleArea (BattleAreaModel battleArea)
		{
			if (battleArea == null) {
				return;
			}

			// Every entry with a matching Id is replaced, not just the first; an area with an
			// unknown Id changes nothing.
			for (int i = 0; i < this.mAreas.Count; i++) {
				if (battleArea.Id == this.mAreas [i].Id) {
					this.mAreas [i] = battleArea;
				}
			}
		}
	}
}
