using UnityEngine;

namespace BraleZo.ReversiD.Assets
{
	/// <summary>
	/// アセットには公開予定日時が設定されており、
	/// この日時期間前後にアセットをダウンロードすると
	/// ゲームが起動しなくなるという仕様（運営要望）。
	/// その公開予定日時を決めるデータクラス。
	/// </summary>
	[CreateAssetMenu]	// テストのためにメニューから生成できるようにしておく
	public class ExpirationSetting : ScriptableObject
	{
		/// <summary>
		/// 公開予定日時の数値。
		/// </summary>
		public int dates;
		/// <summary>
		/// Starts as an empty array, not null, so it can be looped over without a check.
		/// </summary>
		public string[] directoryRequirements = new string[0];
	}
}
