using BraleZo.ReversiD.Skills.Effects;

namespace BraleZo.ReversiD.Skills
{
	/// <summary>
	/// PIECE 効果先(MC)が盤面上にある
	/// CHARA 効果先(MC)が盤面上に無い、または存在を問わない (スキル保有者の自分を含む)
	/// </summary>
	public enum AssetType
	{
		/// <summary>
		/// PIECE means the target is on the board; CHARA means it is not, or it does not matter.
		/// </summary>
		PIECE,
		CHARA
	}
}
