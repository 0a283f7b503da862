/*
 * A thumbnail for the beginner pack. Its only content is the "BeginnerPackThumbnail" movie clip
 * from the beginner pack SWF, which the constructor attaches as its asset, and Destroy adds
 * nothing beyond the base cleanup.
 */
using BraleZo.ReversiD.UIControls;
using UnityEngine;
using pumpkin.display;
using pumpkin.text;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Models;	
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Views
{
	/// <summary>
	/// 初心者で使用するサムネイルクラス.
	/// </summary>
	public class BeginnerPackThumbnail : Thumbnail
	{
		/// <summary>
		/// コンストラクタ.
		/// <para>ファクトリメソッドを使用すること。</para>
		/// </summary>
		public BeginnerPackThumbnail()
		{
			AddChildren();
		}

		/// <summary>
		/// 削除メソッド.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// 子Viewを追加.
		/// </summary>
		protected void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.BEGINNER_PACK, "BeginnerPackThumbnail"));
		}
	}
}
