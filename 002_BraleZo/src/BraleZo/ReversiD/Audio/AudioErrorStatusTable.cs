/*
 * Maps an audio initialization error status to the message shown for it; any status not listed
 * falls back to the generic initialization failure text.
 */
using UnityEngine;

namespace BraleZo.ReversiD.Audio {
	/// <summary>
	/// オーディオのエラーステータス.
	/// </summary>
	public static class AudioErrorStatusTable {
		public static string GetMessage( AudioErrorStatus status ) {
			var message = "オーディオの初期化に失敗しました。";
			switch ( status ) {
			case AudioErrorStatus.ERROR_ASSETS_JSON://サーバーから設定
				message = "バージョン設定の取得に失敗しました。ネットワーク接続を確認してください。";
				break;
			case AudioErrorStatus.ERROR_DEAL_SETTING_JSON:
				message = "オーディオ設定データの取得に失敗しました。ネットワーク接続を確認してください。";
				break;
			case AudioErrorStatus.ERROR_DEAL_INITIALIZE:
				message = "オーディオの初期化に失敗しました。";
				break;
			}
			return message;
		}
	}
}
