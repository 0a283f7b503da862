using SimpleJSON;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Models
{
	/// <summary>
	/// ボーナス（不変カード箱）
	/// </summary>
	public class ImmutableCardBoxBonusModel : AppModel
	{
		/// <summary>
		/// パワーアップボーナスリスト
		/// </summary>
		/// <value>The power up bonus list.</value>
		public ImmutableBonusListModel PowerUpBonusList { get; protected set; }

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="node">JSONNode.</param>
		public ImmutableCardBoxBonusModel (JSONNode node)
		{
			this.Parse (node);
		}

		/// <summary>
		/// 解釈
		/// </summary>
		/// <param name="node">JSONNode</param>
		void Parse (JSONNode node)
		{
			// The bonus list is timed against the clock at construction;
			// MutableCardBoxBonusModel.Update refreshes it.
			this.PowerUpBonusList = new Models.ImmutableBonusListModel (APIClock.Instance.Now, (node != null) ? node ["powerup_bonus"] : null);
		}
	}
}
