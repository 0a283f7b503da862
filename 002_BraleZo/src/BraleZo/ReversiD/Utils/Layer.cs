namespace BraleZo.ReversiD.Utils
{
	/// <summary>
	/// レイヤー
	/// </summary>
	public enum Layer
	{
		/// <summary>
		/// 背景
		/// </summary>
		BACKGROUND,

		/// <summary>
		/// 気合の並
		/// </summary>		
		CONTENT,

		/// <summary>
		/// 広域オーバーレイ
		/// </summary>		
		OVERLAY,

		/// <summary>
		/// 盤
		/// </summary>		
		STAGE,
	};
}
