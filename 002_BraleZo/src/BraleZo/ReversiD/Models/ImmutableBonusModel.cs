using SimpleJSON;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Models
{
	/// <summary>
	/// ボーナス（不変）
	/// </summary>
	public class ImmutableBonusModel : AppModel, IBonus
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="node">JSONNode</param>
		public ImmutableBonusModel (JSONNode node)
		{
			this.Parse (node);
		}

		/// <summary>
		/// ボーナスID
		/// </summary>
		/// <value>The identifier.</value>
		public int Id { get; protected set; }

		/// <summary>
		/// ボーナス種類
		/// </summary>
		/// <value>The type.</value>
		public BonusType Type { get; protected set; }

		/// <summary>
		/// ボーナス案内用文言
		/// </summary>
		/// <value>The description.</value>
		public string Description { get; protected set; }

		/// <summary>
		/// 開始日時
		/// </summary>
		/// <value>The from time.</value>
		public double FromTime { get; protected set; }

		/// <summary>
		/// 終了日時
		/// </summary>
		/// <value>The to time.</value>
		public double ToTime { get; protected set; }

		/// <summary>
		/// 星のかけら半額ボーナスか
		/// </summary>
		/// <value><c>true</c> if this instance is half stamina bonus; otherwise, <c>false</c>.</value>
		public bool IsHalfStaminaBonus { get; protected set; }

		/// <summary>
		/// 有効期間中か取得
		/// </summary>
		/// <value><c>true</c> if in session; otherwise, <c>false</c>.</value>
		public bool InSession {
			get {
				// Evaluated against the clock at each access, so the value can change over the
				// object's lifetime.
				return APIClock.Instance.IsInSession (this.FromTime, this.ToTime);
			}
		}

		/// <summary>
		/// 文字列表現
		/// </summary>
		/// <returns>The string.</returns>
		public override string ToString ()
		{
			return string.Format ("[ImmutableBonusModel: Id={0}, Type={1}, Description={2}, FromTime={3}, ToTime={4}, IsHalfStaminaBonus={5}, InSession={6}]", this.Id, this.Type, this.Description, this.FromTime, this.ToTime, this.IsHalfStaminaBonus, this.InSession);
		}

		/// <summary>
		/// 解釈
		/// </summary>
		/// <param name="node">JSONNode</param>
		protected void Parse (JSONNode node)
		{
			this.Id = ParseJSONValue<int> (node, "bonus_id", 0);
			this.Type = ParseEnum<BonusType> (node, "bonus_type", BonusType.UNKNOWN);
			this.Description = ParseJSONValue<string> (node, "bonus_desc", string.Empty);
			this.FromTime = ParseJSONValue<double> (node, "from_time", 0);
			this.ToTime = ParseJSONValue<double> (node, "to_time", 0);

			// Only the SH bonus type counts as a half-stamina bonus.
			this.IsHalfStaminaBonus = (this.Type == BonusType.SH);
		}
	}
}
