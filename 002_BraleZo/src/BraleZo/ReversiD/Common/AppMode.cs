/*
 * App connection modes; UNKNOWN is zero and comes before the account-free, development and
 * production modes.
 */
using UnityEngine;

namespace BraleZo.ReversiD.Common {
	public enum AppMode {
		UNKNOWN,
		/// <summary>アカウント連携、課金(アプリストア決済)、ダウンロードコンテンツを一切使わない</summary>
		WITHOUT_ACCOUNT,
		/// <summary>開発サーバ接続版</summary>
		DEVELOPMENT,
		/// <summary>本番サーバ接続版</summary>
		PRODUCT
	}
}
