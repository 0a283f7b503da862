namespace BraleZo.ReversiD.Main.Views
{
	/// <summary>
	/// Starts at one, so a default zero value is not a valid timer colour.
	/// </summary>
	public enum CountDownType
	{
		/// <summary>
		/// 青色のタイマー
		/// </summary>
		NORMAL = 1,

		/// <summary>
		/// 黄色のタイマー
		/// </summary>
		YELLOW,
	};
}
