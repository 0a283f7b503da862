using pumpkin.display;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD
{
	/// <summary>
	/// 表示オブジェクトの拡張 (mc.AsMovieClip("name") の形で呼ぶ)
	/// </summary>
	public static class DisplayObjectExtensions
	{
		/// <summary>
		/// 指定した子表示をMovieClipにキャストしてかえす. 子表示がない場合はnull
		/// </summary>
		public static MovieClip AsMovieClip(this DisplayObject target, string name)
		{
			return AppDisplayObjectContainer.AsMovieClip(target, name);
		}
	}
}
