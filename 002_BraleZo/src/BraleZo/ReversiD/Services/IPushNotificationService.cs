#region Usage

using System;
using System.Collections;
// Facebookの方にもIDictionaryがあるので
using IDictionary = System.Collections.IDictionary;

#endregion

namespace BraleZo.ReversiD.Services
{
	/// <summary>
	/// Push registration reports the token or an error through callbacks; BadgeCount can be written
	/// to update the app badge.
	/// </summary>
	public interface IPushNotificationService
	{
		int BadgeCount { get; set; }
		void Destroy();

		/// <summary>
		/// プッシュ機能支援プラグインへ登録を要求する
		/// また登録が完了次第、サーバーへプッシュトークンの登録を要求する
		/// </summary>
		void Register(Action<string> token, Action<string> error);

		void UnRegister();

		/// <summary>
		/// 　すべて破棄
		/// </summary>
		void RemoveAll();

		/// <summary>
		/// The callback receives the payload and a flag for the receive context.
		/// </summary>
		void SetReceivedCallback(Action<IDictionary, bool> callback);

		/// <summary>
		/// 設定アプリ内のプッシュ通知許可設定状態
		/// </summary>
		bool AllowedBySettingApp { get; }
		
		/// <summary>
		/// プッシュトークン
		/// </summary>
		string PushToken { get; }
		
		/// <summary>
		/// プッシュ通知のアラートをユーザが許可しなかった場合、ダイアログを出して設定を促す
		/// </summary>
		void CheckDenyPermissionInAlertByUser();
	}
}
