using System;

namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// バナーモデル
	/// </summary>
	public class BannerModel : IBanner
	{
		/// <summary>
		/// バナーインデックス(同一インスタンス内で重複してはいけない)
		/// </summary>
		public int Index { get; set; }

		/// <summary>
		/// バナーイメージのURL
		/// </summary>
		public string BannerUrl { get; set; }

		/// <summary>
		/// バナータイプ
		/// </summary>
		public BannerType Type { get; set; }

		/// <summary>
		/// ボタン配置フラグ
		/// </summary>
		public bool ButtonEnabled { get; set; }

		/// <summary>
		/// 表示期間_開始日時
		/// </summary>
		public double FromTime { get; set; }

		/// <summary>
		/// 表示期間_終了日時
		/// </summary>
		public double ToTime { get; set; }

		/// <summary>
		/// 説明テキスト
		/// </summary>
		public string Description { get; set;}

		/// <summary>
		/// ウェブビューURL
		/// </summary>
		public string WebUrl { get; set; }

		/// <summary>
		/// Duration(表示期間)を持っているか
		/// </summary>
		public bool HasDuration {
			// A ToTime of zero or less means the banner has no display period, whatever FromTime
			// holds.
			get {
				return ToTime > 0d;
			}
		}
	}
}
