using System.Collections.Generic;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// クエストモデル
	/// </summary>
	public class QuestModel : AppModel
	{
		/// <summary>
		/// ボーナス一覧
		/// </summary>
		private ImmutableBonusListModel mBonusList;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="node">Node</param>
		public QuestModel (JSONNode node)
		{
			this.Parse (node);
		}

		/// <summary>
		/// 全モンスター討伐済みかどうか
		/// </summary>
		/// <value><c>true</c> if this instance is all stage cleared; otherwise, <c>false</c>.</value>
		public bool IsQuestAllCleared {
			get {
				// Uses <= so a cleared count that exceeds the max still reads as all cleared.
				return this.BattleAreaList.MaxAreaCount <= this.BattleAreaList.ClearedAreaCount;
			}
		}

		/// <summary>
		/// バトルエリアリスト
		/// </summary>
		/// <value>The battle area list.</value>
		public MutableBattleAreaListModel BattleAreaList { get; private set; }

		/// <summary>
		/// 表示モンスターエリアリスト
		/// </summary>
		/// <value>The display area list.</value>
		public List<BattleAreaModel> DisplayAreaList { get; private set; }

		/// <summary>
		/// 進行中のバトルエリア
		/// </summary>
		/// <value>The latest battle area.</value>
		public BattleAreaModel LatestBattleArea {
			get {
				// Throws if the list is empty; callers must ensure at least one area was parsed.
				return this.DisplayAreaList [0];
			}
		}

		/// <summary>
		/// 有効期間内のボーナスのリスト
		/// </summary>
		/// <value>The current bonus list.</value>
		public List<IBonus> CurrentBonusList {
			get {
				return this.mBonusList.List;
			}
		}

		/// <summary>
		/// 現在プレイしてるモンスターも含めた全モンスター数
		/// </summary>
		/// <value>The max area count.</value>
		public int MaxAreaCount {
			get {
				return this.BattleAreaList.MaxAreaCount;
			}
		}

		/// <summary>
		/// 討伐済み数
		/// </summary>
		/// <value>The cleared area count.</value>
		public int ClearedAreaCount {
			get {
				return this.BattleAreaList.ClearedAreaCount;
			}
		}

		/// <summary>
		/// バトルエリア
		/// </summary>
		/// <value>The progress area.</value>
		public BattleAreaModel ProgressArea {
			get {
				return this.BattleAreaList.ProgressArea;
			}
		}

		/// <summary>
		/// データ更新
		/// </summary>
		public void UpdateAll ()
		{
			foreach (BattleAreaModel battleArea in this.BattleAreaList) {
				battleArea.UpdateAll ();
			}

			// The bonus list is rebuilt against the current clock, but the areas still hold the
			// old list passed to SetBonusList during parsing.
			this.mBonusList = this.mBonusList.CreateNewList (APIClock.Instance.Now);
		}

		/// <summary>
		/// 解釈
		/// </summary>
		/// <param name="node">JSONNode</param>
		private void Parse (JSONNode node)
		{
			// A null node yields an empty bonus list rather than an error.
			this.mBonusList = new ImmutableBonusListModel (APIClock.Instance.Now, (node != null) ? node ["bonus"] : null);

			this.BattleAreaList = new MutableBattleAreaListModel (BattleAreaType.QUEST, node);

			this.DisplayAreaList = new List<BattleAreaModel> ();
			foreach (BattleAreaModel battleArea in this.BattleAreaList) {
				// The same area instances are shared between BattleAreaList and DisplayAreaList,
				// so updates to one are visible through the other.
				BattleAreaModel addArea = battleArea;
				addArea.SetBonusList (this.mBonusList);
				this.DisplayAreaList.Add (addArea);
			}
		}
	}
}
