/*
 * Describes a top banner: its type, an image source given as a URL or as a bundle and asset name,
 * and the transition type and URL it leads to.
 */
using System;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Models
{
	public interface ITopBanner
	{
		/// バナーの種類
		TopBannerType Type { get; }

		/// バナー画像のURL
		string BannerUrl { get; }

		/// バナーアセット格納Bundle名
		string BannerBundleName { get; }

		/// バナーアセット名
		string BannerAssetName { get; }

		/// 遷移先の種類
		TopBannerTransitionType TransitionType { get; }

		/// 遷移先のURL
		string ContentUrl { get; }
	}
}
