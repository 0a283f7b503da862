namespace BraleZo.ReversiD.Views
{
	/// <summary>
	/// 星表示の種類
	/// </summary>
	public enum RarityStarStyle
	{
		/// <summary>
		/// FillAmount により塗りつぶす。
		/// FillMethod を Radial360 にしている場合、指定数以上に表示できない。
		/// </summary>
		PLAIN,

		/// <summary>
		/// 無い星も抜きを行っている。
		/// </summary>
		EMBOSS,
	}
}
