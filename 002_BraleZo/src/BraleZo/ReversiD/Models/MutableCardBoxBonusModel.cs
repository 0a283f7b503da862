using SimpleJSON;

namespace BraleZo.ReversiD.Models
{
	/// <summary>
	/// ボーナス（可変カード箱）
	/// </summary>
	public class MutableCardBoxBonusModel : ImmutableCardBoxBonusModel
	{
		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="node">JSONNode.</param>
		public MutableCardBoxBonusModel (JSONNode node) : base (node)
		{
		}

		/// <summary>
		/// ボーナスを更新する
		/// </summary>
		public void Update ()
		{
			// This replaces the list reference, so anyone holding the previous list keeps the old
			// in-session set.
			this.PowerUpBonusList = this.PowerUpBonusList.CreateNewList (APIClock.Instance.Now);
		}
	}
}
