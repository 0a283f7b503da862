/*
 * Builds and shows the game's modal alerts from a static class with no instances. Most methods
 * look up title, message and button text by AlertDefinition enum through the ToTitle, ToLabel and
 * ToMessage helpers, fill any format placeholders, and pass the result to Alert.Create or
 * LawAlert.Create. The remaining methods construct a specialised alert and call ShowAt on it
 * themselves. Every factory hands back the alert it built, so the caller can keep a reference to
 * it. Server errors go through CreateAPIError, which may switch to a debug variant, and then
 * OnAPIErrorAlertClosed decides on close whether to quit the app or call the caller's callback.
 * Some methods also read the StaticData, UserManager, APIClock and ApplicationMain singletons, so
 * those must exist before such alerts are built.
 */
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Logger;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Prefs;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using System;

namespace BraleZo.ReversiD.Alerts
{
	/// <summary>
	/// アラートの作成を行うクラス.
	/// </summary>
	public static class AlertsFactory
	{
		#region デバッグ用

		/// <summary>
		/// デバッグ用のエラーレポート
		/// </summary>
		private static Action<IAlert, int> s_debugAlertsCallback;

		/// <summary>
		/// デバッグ用のアラート
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="message"></param>
		/// <param name="mailBody"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateErrorReport(DisplayObjectContainer parent_mc, string message, string mailBody, Action<IAlert, int> callback = null)
		{
			// The EXCEPTION title is fixed, and the caller's message fills placeholder {0} of the
			// DEBUG_CONFIRM template. The two-button overload is used here: the positive button is
			// labelled DEBUG_MAIL and the negative one CLOSE. The Alert receives the inline lambda
			// below as its selection handler, and the lambda captures mailBody so the text is
			// still available when a button is pressed later.
			return Alert.Create(parent_mc, AlertDefinition.EnumToTitle(AlertDefinition.Title.EXCEPTION), string.Format(AlertDefinition.EnumToMessage(AlertDefinition.Message.DEBUG_CONFIRM), message), AlertDefinition.EnumToLabel(AlertDefinition.Label.DEBUG_MAIL), AlertDefinition.EnumToLabel(AlertDefinition.Label.CLOSE), (IAlert sender, int res) =>
			{
				// Only the positive button, the one labelled DEBUG_MAIL, does anything on close.
				// Pressing CLOSE just dismisses the alert.
				if (sender.IsSelectPositive)
				{
					// The mail body is the exact string the caller passed in. It is not
					// reformatted here.
					ApplicationUtils.OpenDebugMail(mailBody);
				}
			}, "sfx_sys005");
		}
		#endregion

		/// <summary>
		/// アプリ終了アラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="title"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateConfirmAppQuit(DisplayObjectContainer parent_mc, string title, Action<IAlert, int> callback = null)
		{
			// The caller supplies the title. Both button labels are passed as null, so the button
			// text is whatever Alert.Create uses for null labels. The caller's callback tells the
			// two choices apart through the alert and index it receives.
			return Alert.Create(parent_mc, title, ToMessage(AlertDefinition.Message.CONFIRM_APP_QUIT), null, null, callback, "sfx_sys005");
		}

		/// <summary>
		/// DeALSDK初期化エラーアラートを作成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="errorMessage"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateDeALInitializeError(DisplayObjectContainer parent_mc, string errorMessage, Action<IAlert, int> callback = null)
		{
			// This uses the single-button overload, whose argument order differs from the
			// two-button one: the callback comes before the label. The only button is labelled
			// QUIT. The initialisation error text is shown exactly as given, with no template
			// around it.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.ERROR), errorMessage, callback, ToLabel(AlertDefinition.Label.QUIT), "sfx_sys005");
		}

		/// <summary>
		/// プッシュ通知
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="message"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateReceivedPushNotification(DisplayObjectContainer parent_mc, string message, Action<IAlert, int> callback = null)
		{
			// The close label is the literal "閉じる" rather than a ToLabel lookup. Many methods
			// below do the same while others use ToLabel(CLOSE), so changing the CLOSE definition
			// does not change these buttons.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.PUSH_NOTIFICATION), message, callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// スターピースが足りない時のアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateShortStarPiece(DisplayObjectContainer parent_mc, int shortCount, Action<IAlert, int> callback = null)
		{
			// The ApplicationUtils.EnanbledPurchaseStarPiece flag chooses between a purchase
			// prompt and a plain notice. Both branches format shortCount into their own template's
			// {0}.
			if (ApplicationUtils.EnanbledPurchaseStarPiece)
			{
				// When purchase is enabled, this builds the two-button form with BUY as the
				// positive label and null as the negative label. For example, shortCount 30 puts
				// 30 into {0} of SHORT_STAR_PIECE. The caller's callback must check
				// IsSelectPositive to start a purchase.
				return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.STAR_PIECE), string.Format(ToMessage(AlertDefinition.Message.SHORT_STAR_PIECE), shortCount), ToLabel(AlertDefinition.Label.BUY), null, callback, "sfx_sys005");
			}
			else
			{
				// When purchase is disabled, the same count goes into the
				// SHORT_STAR_PIECE_DISABLED template. The alert has a single "閉じる" button, so the
				// callback only learns that the alert closed.
				return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.STAR_PIECE), string.Format(ToMessage(AlertDefinition.Message.SHORT_STAR_PIECE_DISABLED), shortCount), callback, "閉じる", "sfx_sys005");
			}
		}

		/// <summary>
		/// スタミナ回復時に、既にスタミナが最大の時に表示するアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateAlreadyMaxStamina(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// This is a notice with a single close button. It takes no count, because only the
			// RECOVERY_STAMINA title and the ALREADY_MAX_STAMINA message are shown.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.RECOVERY_STAMINA), ToMessage(AlertDefinition.Message.ALREADY_MAX_STAMINA), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// リンク切れ時のアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="title"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateNotFoundWebPage(DisplayObjectContainer parent_mc, string title, Action<IAlert, int> callback = null)
		{
			// The caller passes the title, which is usually the name of the page that failed. The
			// body is the fixed NOT_FOUND message.
			return Alert.Create(parent_mc, title, ToMessage(AlertDefinition.Message.NOT_FOUND), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// クリップボードコピー時のアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateClipboardCopy(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// This only confirms that a copy happened; the clipboard itself is not touched here.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CLIPBOARD_COPY), ToMessage(AlertDefinition.Message.CLIPBOARD_COPY), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// サーバー側のアセットが更新された場合に表示するアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <returns></returns>
		public static Alert CreateAssetModified(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// The single button is labelled DOWNLOAD. The callback decides what a press does, so
			// no download starts from inside this factory.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.ASSET_MODIFIED), ToMessage(AlertDefinition.Message.ASSET_MODIFIED), callback, ToLabel(AlertDefinition.Label.DOWNLOAD), "sfx_sys005");
		}

		/// <summary>
		/// メールアプリ起動確認アラートを作成
		/// </summary>
		/// <returns></returns>
		public static Alert CreateConfirmMailApp(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// The title is null, so only the message is shown. YES and NO are passed explicitly as
			// the positive and negative labels.
			return Alert.Create(parent_mc, null, ToMessage(AlertDefinition.Message.CONFIRM_MAIL_APP), ToLabel(AlertDefinition.Label.YES), ToLabel(AlertDefinition.Label.NO), callback, "sfx_sys005");
		}

		/// <summary>
		/// 画像アセットを表示するアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="assetPath"></param>
		/// <param name="assetName"></param>
		/// <param name="assetSizeW"></param>
		/// <param name="assetSizeH"></param>
		/// <param name="closeButtonOffset"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static AssetDisplayAlert CreateAssetDisplay(DisplayObjectContainer parent_mc, string assetPath, string assetName, float assetSizeW, float assetSizeH, float closeButtonOffset = 0f, Action<IAlert, int> callback = null)
		{
			// A specialised alert is built first, with the asset location, the display size in
			// width and height, the close-button offset and the callback.
			var alert = new AssetDisplayAlert(assetPath, assetName, assetSizeW, assetSizeH, closeButtonOffset, callback);
			// ShowAt attaches the alert to the parent container. It must run after construction,
			// or the alert never appears.
			alert.ShowAt(parent_mc, "sfx_sys005");
			// The returned alert has already been shown.
			return alert;
		}

		/// <summary>
		/// プッシュトークン処理失敗時
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreatePushTokenFailure(DisplayObjectContainer parent_mc, string reason, Action<IAlert, int> callback = null)
		{
			// The failure reason from the push token handling is shown word for word as the
			// message.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.PUSH_TOKEN), reason, callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// カードボックスが足りない時
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateShortStorage(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// This is a single-button notice under the SHORT_STORAGE title and message.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SHORT_STORAGE), ToMessage(AlertDefinition.Message.SHORT_STORAGE), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// SakashoErrorからアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="sakashoError"></param>
		/// <param name="callback"></param>
		/// <param name="closeLabel"></param>
		/// <returns></returns>
		public static Alert CreateSakashoError(DisplayObjectContainer parent_mc, SakashoError sakashoError, Action<IAlert, int> callback = null, string closeLabel = "閉じる")
		{
			// A SakashoError is first wrapped in an APIError. That way both error sources share
			// the debug branch, the status switch and the quit-or-callback decision in
			// OnAPIErrorAlertClosed.
			var apiError = new APIError(sakashoError);
			// The closeLabel default of "閉じる" flows through unchanged unless the caller overrides
			// it.
			return CreateAPIError(parent_mc, apiError, callback, closeLabel);
		}

		/// <summary>
		/// APIからのエラーレスポンスを表示するアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="apiError"></param>
		/// <param name="callback"></param>
		/// <param name="closeLabel"></param>
		/// <returns></returns>
		public static Alert CreateAPIError(DisplayObjectContainer parent_mc, APIError apiError, Action<IAlert, int> callback = null, string closeLabel = "閉じる")
		{
			// The debug flag is checked before anything else. With debug mode on, every status
			// gets the debug layout, which has an extra mail button.
			if (StaticData.Instance.EnabledDebugMode)
			{
				return CreateAPIError_Debug(parent_mc, apiError, callback, closeLabel);
			}

			// The result starts as null and is set by exactly one switch branch before it is
			// returned.
			Alert result = null;
			// The switch keys on the API status. The WEB_EXCEPTION branch and the default branch
			// build the same single-button alert, so adding a status-specific layout means editing
			// the relevant case.
			switch (apiError.Status)
			{
				// WEB_EXCEPTION marks a call that could not reach the server.
				case APIStatus.WEB_EXCEPTION:
					//サーバーに接続できない状態時。
					result = Alert.Create(parent_mc, null, apiError.Message, (IAlert alert, int index) =>
					{
						// The lambda captures apiError and the caller's callback. When the alert
						// closes, OnAPIErrorAlertClosed can then decide between quitting and
						// forwarding the choice.
						OnAPIErrorAlertClosed(apiError, alert, index, callback);
					}, closeLabel, "sfx_sys005");
					// The break keeps the default branch from replacing the alert already built.
					break;

				default:
					// This covers every other status. The title is null, apiError.Message is the
					// body, and closeLabel labels the only button.
					result = Alert.Create(parent_mc, null, apiError.Message, (IAlert alert, int index) =>
					{
						// The handler is the same one used in the branch above, so system errors
						// still quit the app.
						OnAPIErrorAlertClosed(apiError, alert, index, callback);
					}, closeLabel, "sfx_sys005");
					// The break ends the switch; result now holds the alert that was shown.
					break;
			}
			// The alert returned is the one already built and shown by Alert.Create.
			return result;
		}

		/// <summary>
		/// デバッグ用のアラートを作成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="apiError"></param>
		/// <param name="callback"></param>
		/// <param name="closeLabel"></param>
		/// <returns></returns>
		private static Alert CreateAPIError_Debug(DisplayObjectContainer parent_mc, APIError apiError, Action<IAlert, int> callback = null, string closeLabel = "閉じる")
		{
			// The debug variant follows the same structure but builds two-button alerts. The
			// positive button is DEBUG_MAIL and the negative one is the caller's closeLabel.
			Alert result = null;
			// Again both the WEB_EXCEPTION branch and the default branch produce the same layout.
			switch (apiError.Status)
			{
				case APIStatus.WEB_EXCEPTION:
					//サーバーに接続できない状態時。
					result = Alert.Create(parent_mc, null, apiError.Message, ToLabel(AlertDefinition.Label.DEBUG_MAIL), closeLabel, (IAlert alert, int index) =>
					{
						// Pressing DEBUG_MAIL sets IsSelectPositive. OnAPIErrorAlertClosed reads
						// that flag, together with the debug flag, to decide whether to open the
						// mail.
						OnAPIErrorAlertClosed(apiError, alert, index, callback);
					}, "sfx_sys005");
					break;

				default:
					result = Alert.Create(parent_mc, null, apiError.Message, ToLabel(AlertDefinition.Label.DEBUG_MAIL), closeLabel, (IAlert alert, int index) =>
					{
						// The same close handler is used in both debug branches, so the quit rules
						// below apply in debug mode too.
						OnAPIErrorAlertClosed(apiError, alert, index, callback);
					}, "sfx_sys005");
					break;
			}
			// The result is never null here, because both switch paths assign it.
			return result;
		}

		/// <summary>
		/// APIからのエラーレスポンスを表示したアラートが閉じた時の処理
		/// </summary>
		/// <param name="apiError"></param>
		/// <param name="alert"></param>
		/// <param name="selectedIndex"></param>
		/// <param name="callback"></param>
		private static void OnAPIErrorAlertClosed(APIError apiError, IAlert alert, int selectedIndex, Action<IAlert, int> callback)
		{
			//デバッグを有効にしているとき、メール発送ボタンが押されている場合メールを作成
			if (StaticData.Instance.EnabledDebugMode && alert.IsSelectPositive)
			{
				//デバッグメール作成
				ApplicationUtils.OpenDebugMail(apiError.ToString());
			}
			// The debug mail, if the user asked for it, was already opened above. A system error
			// can therefore both open a mail and quit. For system errors the caller's callback is
			// never invoked, so callers cannot intercept the quit.
			if (APIStatusHelper.IsSystemError(apiError.Status))
			{
				//致命的なエラー. ERRORS_CREATEUUID_ALREADYEXISTUSERIDの時はローカルのデータも削除する。
				if (apiError.Status == APIStatus.ERRORS_CREATEUUID_ALREADYEXISTUSERID)
				{
					// Only the ERRORS_CREATEUUID_ALREADYEXISTUSERID status wipes every stored
					// preference, and it does so before the app quits. Other system errors quit
					// with local data left in place.
					UserPrefs.DeleteAll();
				}
				// If no ApplicationMain instance exists, nothing happens after a system error. The
				// caller's callback is still skipped.
				if (ApplicationMain.Instance != null)
				{
					// The app quits right after the alert closes.
					ApplicationMain.Instance.Quit();
				}
			}
			else
			{
				// For non-system errors the caller's callback is optional. A null callback simply
				// means nothing happens after close.
				if (callback != null)
				{
					// The caller receives the same alert and button index that the Alert reported.
					callback(alert, selectedIndex);
				}
			}
		}

		/// <summary>
		/// BAN若しくはメンテナンスにするためのアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="apiError"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateAccountBan(DisplayObjectContainer parent_mc, APIError apiError, Action<IAlert, int> callback = null)
		{
			// The server's message is shown under the ACCOUNT_BAN title. INQUIRE is the positive
			// button and QUIT the negative one. The callback decides what each does, because this
			// factory performs no quit itself.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.ACCOUNT_BAN), apiError.Message, ToLabel(AlertDefinition.Label.INQUIRE), ToLabel(AlertDefinition.Label.QUIT), callback, "sfx_sys005");
		}

		/// <summary>
		/// メンテナンスのためにアプリが起動できないことを通知するアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="apiError"></param>
		/// <returns></returns>
		public static Alert CreateMaintenance(DisplayObjectContainer parent_mc, APIError apiError, Action<IAlert, int> callback = null)
		{
			// This is a single-button alert labelled QUIT that shows the server's maintenance
			// message. Any exit happens in the callback.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.MAINTENANCE), apiError.Message, callback, ToLabel(AlertDefinition.Label.QUIT), "sfx_sys005");
		}

		/// <summary>
		/// セッションが無効であることをアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="apiError"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateSessionInvalid(DisplayObjectContainer parent_mc, APIError apiError, Action<IAlert, int> callback = null)
		{
			// The SESSION title is shared with CreateSessionExistOther. This version offers only
			// QUIT.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SESSION), apiError.Message, callback, ToLabel(AlertDefinition.Label.QUIT), "sfx_sys005");
		}

		/// <summary>
		/// 他で使用済みのセッションが存在することのアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="apiError"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateSessionExistOther(DisplayObjectContainer parent_mc, APIError apiError, Action<IAlert, int> callback = null)
		{
			// This shows the same SESSION title with two buttons, CONTINUE as positive and QUIT as
			// negative, so the caller can let the user take over the session or leave.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SESSION), apiError.Message, ToLabel(AlertDefinition.Label.CONTINUE), ToLabel(AlertDefinition.Label.QUIT), callback, "sfx_sys005");
		}

		/// <summary>
		/// オーディオバンクの取得でエラーが起きたときの処理
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="errorBankName"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateAudioBankStatusError(DisplayObjectContainer parent_mc, string errorBankName, Action<IAlert, int> callback = null)
		{
			// The error code shown to the user is the enum's numeric value for the failed bank
			// name, or -1 when the name cannot be parsed.
			int errorCode;
			try
			{
				// Enum.Parse matches names case-sensitively. It also accepts a numeric string, so
				// "3" parses to 3 even if no member has that value.
				var bankType = (AudioBankType)Enum.Parse(typeof(AudioBankType), errorBankName);
				// The numeric value of the parsed member becomes the displayed code.
				errorCode = (int)bankType;
			}
			catch
			{
				// Any parse failure is caught here, whether from a null, empty or unknown name.
				// The code then becomes -1, so an unknown bank produces "[エラーコード:-1]".
				errorCode = -1;
			}
			// The code is appended on a new line after the generic ASSET_DOWNLOAD_ERROR text. For
			// example, a bank whose enum value is 2 produces the message followed by
			// "\n[エラーコード:2]".
			string message = ToMessage(AlertDefinition.Message.ASSET_DOWNLOAD_ERROR) + "\n[エラーコード:" + errorCode + "]";
			// This single-button alert offers RETRY, and the retry logic itself lives in the
			// callback.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DOWNLOAD_ERROR), message, callback, ToLabel(AlertDefinition.Label.RETRY), "sfx_sys005");
		}

		/// <summary>
		/// アセットバンドルの取得でエラーが起きた場合の処理.リトライ回数に応じて変化を起こす
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="retryLevel"></param>
		/// <param name="progress"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateAssetBundleError(DisplayObjectContainer parent_mc, int retryLevel = 0, int progress = 0, Action<IAlert, int> callback = null)
		{
			// The message grows more specific as retryLevel rises. The initial value here is only
			// a fallback, because the switch assigns every case.
			AlertDefinition.Message message = AlertDefinition.Message.ASSET_DOWNLOAD_ERROR;
			switch (retryLevel)
			{
				// Level 0 keeps the generic download error.
				case 0:
					message = AlertDefinition.Message.ASSET_DOWNLOAD_ERROR;
					break;
				// Levels 1 to 3 each pick their own ASSET_DOWNLOAD_UNAUTH_ACCESS_ERROR message.
				case 1:
					message = AlertDefinition.Message.ASSET_DOWNLOAD_UNAUTH_ACCESS_ERROR1;
					break;
				case 2:
					message = AlertDefinition.Message.ASSET_DOWNLOAD_UNAUTH_ACCESS_ERROR2;
					break;
				case 3:
					message = AlertDefinition.Message.ASSET_DOWNLOAD_UNAUTH_ACCESS_ERROR3;
					break;
				// Every other value goes to ERROR4, both 4 and above and any negative level. A
				// retryLevel of -1 therefore shows ERROR4 text but, being below 4, still gets the
				// RETRY button.
				default:
					message = AlertDefinition.Message.ASSET_DOWNLOAD_UNAUTH_ACCESS_ERROR4;
					break;
			}
			// Resolving the chosen message to text here lets the progress suffix be appended to
			// it.
			string errCodeInfo = ToMessage(message);
			// The progress code is added only when progress is strictly between 0 and 100. For
			// example, 45 appends "\n[エラーコード:45]", while 0 and 100 add nothing.
			if ((0 < progress) && (progress < 100))
			{
				//プログレスの中途の場合はエラーコードを出す。
				errCodeInfo += "\n[エラーコード:" + progress + "]";
			}
			// Below level 4 the user can retry with one RETRY button. At level 4 and above the
			// alert switches to INQUIRE and QUIT.
			if (retryLevel < 4)
			{
				return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DOWNLOAD_ERROR), errCodeInfo, callback, ToLabel(AlertDefinition.Label.RETRY), "sfx_sys005");
			}
			// At this stage the callback must handle both the inquiry and the quit, because no
			// retry option remains.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DOWNLOAD_ERROR), errCodeInfo, ToLabel(AlertDefinition.Label.INQUIRE), ToLabel(AlertDefinition.Label.QUIT), callback, "sfx_sys005");
		}

		/// <summary>
		/// アプリバージョンが古く、強制アップデートするアラートを生成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="isFirstOfficialUpdate">個人アプリから公式アプリへのアップデート</param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateAppUpdateForce(DisplayObjectContainer parent_mc, bool isFirstOfficialUpdate, Action<IAlert, int> callback = null)
		{
			// A forced update fills the message with AppAPI.AppRequiredVersion and offers only
			// UPDATE, so the user cannot dismiss it without the update choice.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.APP_UPDATE), GetAppUpdateMessage(isFirstOfficialUpdate, AppAPI.AppRequiredVersion), callback, ToLabel(AlertDefinition.Label.UPDATE), "sfx_sys005");
		}

		/// <summary>
		/// アプリバージョンが古く、非強制アップデートするアラートを生成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="isFirstOfficialUpdate">個人アプリから公式アプリへのアップデート</param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateAppUpdateManual(DisplayObjectContainer parent_mc, bool isFirstOfficialUpdate, Action<IAlert, int> callback = null)
		{
			// A manual update uses AppAPI.AppLatestVersion instead and adds a LATER button as the
			// negative choice.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.APP_UPDATE), GetAppUpdateMessage(isFirstOfficialUpdate, AppAPI.AppLatestVersion), ToLabel(AlertDefinition.Label.UPDATE), ToLabel(AlertDefinition.Label.LATER), callback, "sfx_sys005");
		}

		/// <summary>
		/// アップデートアラートメッセージを生成
		/// </summary>
		/// <param name="isFirstOfficialUpdate"></param>
		/// <param name="newVersion"></param>
		/// <returns></returns>
		private static string GetAppUpdateMessage(bool isFirstOfficialUpdate, string newVersion)
		{
			// The text depends on which kind of update is being shown. The newVersion argument is
			// used only in the ordinary update branch.
			string message = null;
			// The first-official-update message formats only {0}, the app name, and ignores
			// newVersion.
			if (isFirstOfficialUpdate)
			{
				//公式アプリへのアップデートの場合
				message = String.Format(ToMessage(AlertDefinition.Message.APP_FIRST_OFFICIAL_UPDATE), "逆転オセロニア");
			}
			else
			{
				// The current version is a literal in this method rather than a value passed in.
				var currentVersion = "2.3.1";
				// Placeholders are filled in order: {0} is the app name, {1} is the target
				// version, and {2} is the current version.
				message = String.Format(ToMessage(AlertDefinition.Message.APP_UPDATE), "逆転オセロニア", newVersion, currentVersion);
			}
			// The message is never null on return, because one of the two branches always assigns
			// it.
			return message;
		}

		/// <summary>
		/// サーバー内UUID変更済みエラー時のアラートを作成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="apiError"></param>
		/// <returns></returns>
		public static Alert CreateMismatchPlayerId(DisplayObjectContainer parent_mc, APIError apiError)
		{
			// The message comes from the server and there is no title. INQUIRE is the positive
			// button and QUIT the negative one. No caller callback is accepted, because the
			// outcome is fixed inside the lambda.
			return Alert.Create(parent_mc, null, apiError.Message, ToLabel(AlertDefinition.Label.INQUIRE), ToLabel(AlertDefinition.Label.QUIT), (IAlert alert, int index) =>
			{
				// Pressing INQUIRE opens the contact mail with the current session's user id. The
				// negative button skips this step.
				if (alert.IsSelectPositive)
				{
					ApplicationUtils.OpenMailAppForContact(UserManager.Instance.Session.UserId, null);
				}
				// The app quits whichever button was pressed, after any mail has been opened. This
				// requires ApplicationMain.Instance to exist at close time.
				ApplicationMain.Instance.Quit();
			}, "sfx_sys005");
		}

		/// <summary>
		/// ゴールドが足りない時のアラートを生成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <returns></returns>
		public static Alert CreateShortGold(DisplayObjectContainer parent_mc, long shortGold, Action<IAlert, int> callback = null)
		{
			// The shortfall is a long and fills {0}. SELL is the positive button, pointing the
			// user at selling to raise gold, and CLOSE is the negative one.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SHORT_GOLD), string.Format(ToMessage(AlertDefinition.Message.SHORT_GOLD), shortGold),
				ToLabel(AlertDefinition.Label.SELL),
				ToLabel(AlertDefinition.Label.CLOSE), callback, "sfx_sys005");
		}

		/// <summary>
		/// 限界スロット数を取得したことのアラートを生成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static MaxBoxSlotAlert CreateMaxBoxSlot(DisplayObjectContainer parent_mc, int currentNormalCard, int currentReinforceCard, int maxBoxSlot, Action<IAlert, int> callback = null)
		{
			MaxBoxSlotAlert alert = null;
			// The specialised alert receives the normal and reinforce card counts plus the slot
			// limit, and lays them out itself.
			alert = new MaxBoxSlotAlert(currentNormalCard, currentReinforceCard, maxBoxSlot, callback);
			// It is shown on the parent immediately after construction, as with the other custom
			// alerts.
			alert.ShowAt(parent_mc, "sfx_sys005");
			return alert;
		}

		/// <summary>
		/// 機体変更中のフロー中にエラーが起きたときのアラートを表示.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateChangeDeviceFlowError(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// A generic ERROR title is paired with the CHANGE_DEVICE_FLOW_ERROR message and one
			// close button.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.ERROR), ToMessage(AlertDefinition.Message.CHANGE_DEVICE_FLOW_ERROR), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 機体変更の残回数を表示するアラートを作成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="restCount"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateChangeDeviceRestInfo(DisplayObjectContainer parent_mc, int restCount, Action<IAlert, int> callback = null)
		{
			// The count is read in three ranges. Any negative value means there is no limit, zero
			// means the limit has been reached, and a positive value shows how many changes
			// remain.
			string message = null;
			if (0 <= restCount)
			{
				// For example, restCount 3 formats 3 into CHANGE_DEVICE_REST, while restCount 0
				// shows CHANGE_DEVICE_MAX with no number.
				message = (restCount != 0) ? string.Format(ToMessage(AlertDefinition.Message.CHANGE_DEVICE_REST), restCount) : ToMessage(AlertDefinition.Message.CHANGE_DEVICE_MAX);
			}
			else
			{
				// A value such as -1 shows CHANGE_DEVICE_NO_LIMIT.
				message = ToMessage(AlertDefinition.Message.CHANGE_DEVICE_NO_LIMIT);
			}
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CHANGE_DEVICE), message, callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// ポイント系アラートを作成。基本はコミュニティ前提.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="title"></param>
		/// <param name="message"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static PointAlert CreatePoint(DisplayObjectContainer parent_mc, string title, string message, int currentPoint, int maxPoint, Action<IAlert, int> callback = null)
		{
			// This overload passes current and maximum points, so PointAlert shows a point tally.
			var alert = new PointAlert(title, message, currentPoint, maxPoint, callback);
			alert.ShowAt(parent_mc, "sfx_sys005");
			return alert;
		}

		/// <summary>
		/// ポイント系アラートを作成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="title"></param>
		/// <param name="message"></param>
		/// <param name="subMessage"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static PointAlert CreatePoint(DisplayObjectContainer parent_mc, string title, string message, string subMessage, Action<IAlert, int> callback = null)
		{
			// This overload passes a free-text sub-message instead of point numbers. Which one the
			// alert shows depends on the constructor chosen.
			var alert = new PointAlert(title, message, subMessage, callback);
			alert.ShowAt(parent_mc, "sfx_sys005");
			return alert;
		}

		/// <summary>
		/// 購入復元の確認アラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateRecoveryPurchaseConfirm(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// This shows the RECOVERY_PURCHASE_CONFIRM message with a single OK button and no
			// title. Any restore starts from the callback.
			return Alert.Create(parent_mc, null, ToMessage(AlertDefinition.Message.RECOVERY_PURCHASE_CONFIRM), callback, ToLabel(AlertDefinition.Label.OK), "sfx_sys005");
		}

		/// <summary>
		/// 前回の購入処理が正常に終了しなかったので、処理終了を促す警告アラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <returns></returns>
		public static Alert CreateUncompletePurchaseSync(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// This is the same OK-only layout as the restore confirmation, but for an unfinished
			// purchase sync.
			return Alert.Create(parent_mc, null, ToMessage(AlertDefinition.Message.UNCOMPLETE_PURCHASE_SYNC), callback, ToLabel(AlertDefinition.Label.OK), "sfx_sys005");
		}

		/// <summary>
		/// 問題報告の成功アラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateProblemReportSuccess(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// The close button is a literal, and the callback only learns that the success notice
			// closed.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.PROBLEM_REPORT), ToMessage(AlertDefinition.Message.PROBLEM_REPORT_SUCCESS), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 与えられたメッセージからアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="message"></param>
		/// <param name="selectCallback"></param>
		/// <returns></returns>
		public static AbstractAlert CreateMessage(DisplayObjectContainer parent_mc, ImmutableMessageModel message, Action<IAlert, int> selectCallback = null)
		{
			// The model picks the alert type. Either way the alert is constructed directly, not
			// through Alert.Create, and shown at the end.
			AbstractAlert alert = null;
			// A message with an image link gets an alert that shows the image, an action button
			// with the model's ButtonText, and a "閉じる" button.
			if (message.HasImageLink)
			{
				alert = new ImageLinkAlert(null, message.Text, message.ImageUrl, message.LinkUrl, message.ButtonText, (IAlert sender, int index) =>
				{
					// On the action button, the link is resolved, logged and opened in the browser
					// before the caller is told.
					if (sender.IsSelectPositive)
					{
						// The model's link URL, the "{$session}" token and the current session
						// value all go to UrlUtils.Replace. This needs UserManager to hold a
						// session when the button is pressed, not when the alert is built.
						var link = UrlUtils.Replace(message.LinkUrl, "{$session}", UserManager.Instance.Session.Session);
						// The final link is passed to WebPageViewLogger under the "message" key
						// before the browser opens.
						WebPageViewLogger.SendIfPossible("message", link);
						Application.OpenURL(link);
					}
					// The caller's selectCallback runs after any link handling, for both buttons,
					// and only if it is non-null.
					if (selectCallback != null)
					{
						selectCallback(sender, index);
					}
				}, "閉じる");
			}
			else
			{
				// A plain message has no title and one "閉じる" button. Here selectCallback is handed
				// over unchanged.
				alert = new Alert(null, message.Text, selectCallback, "閉じる");
			}
			// Both kinds are shown on CameraHelper.AlertLayer; the parent_mc argument is not used
			// for display here.
			alert.ShowAt(CameraHelper.AlertLayer, "sfx_sys005");
			return alert;
		}

		/// <summary>
		/// コロシアム制覇済みのアラートを生成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateAlreadyClearColosseum(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// This tells the user the colosseum is already cleared, using one close button.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CLEAR_COLOSSEUM), ToMessage(AlertDefinition.Message.CLEAR_COLOSSEUM), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 条件となっているクラスが足りないアラートを作成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreateShortClassId(DisplayObjectContainer parent_mc, string needClassName, Action<IAlert, int> callback = null)
		{
			// A PositiveEmphasisAlert is built directly. The required class name fills {0},
			// TO_CLASS_MATCH is the positive label and CLOSE the negative one.
			var alert = new PositiveEmphasisAlert(ToTitle(AlertDefinition.Title.CLASS_LIMTED_EVENT), string.Format(ToMessage(AlertDefinition.Message.SHORT_CLASS_ID), needClassName),
				ToLabel(AlertDefinition.Label.TO_CLASS_MATCH), ToLabel(AlertDefinition.Label.CLOSE), callback);
			// It is shown on the parent right after construction and returned as IAlert.
			alert.ShowAt(parent_mc, "sfx_sys005");
			return alert;
		}

		/// <summary>
		/// 非アクティブなイベントに飛ぼうとした時のアラート
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateDeactiveEvent(DisplayObjectContainer parent_mc, string areaName = null, Action<IAlert, int> callback = null)
		{
			// When areaName is null, the literal "指定されたイベント" fills the same {0}, so the template
			// always receives a value.
			string message = (areaName != null) ? String.Format(ToMessage(AlertDefinition.Message.DEACTIVE_EVENT), areaName) : String.Format(ToMessage(AlertDefinition.Message.DEACTIVE_EVENT), "指定されたイベント");
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DEACTIVE_EVENT), message, callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 開催期間外.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="battleName"></param>
		/// <param name="term"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateOutOfBattleScheduleTerm(DisplayObjectContainer parent_mc, string battleName, BattleScheduleTerm term, string toTime, Action<IAlert, int> callback = null)
		{
			// A call during the BATTLE term only logs an error and carries on. BATTLE has no case
			// below, so it gets the default message.
			if (term == BattleScheduleTerm.BATTLE)
			{
				Debug.LogError("開催中にこのアラート呼び出してはいけない.");
			}
			// The message starts empty and every switch branch replaces it.
			string message = String.Empty;
			switch (term)
			{
				// The truce and result terms append toTime followed by "まで" on a second line. For
				// example, a toTime of T gives "...\nTまで".
				case BattleScheduleTerm.TRUCE:
					message = "休戦期間中のためバトルできません。\n" + toTime + "まで";
					break;
				// The totalization term ends with the result announcement time followed by "！".
				case BattleScheduleTerm.TOTALIZATION:
					message = "対戦期間は終了しました。結果発表は\n" + toTime + "！";
					break;
				case BattleScheduleTerm.RESULT:
					message = "結果掲載期間中のためバトルできません。\n" + toTime + "まで";
					break;
				// Any other term, including BATTLE, shows a fixed line and does not use toTime.
				default:
					message = "バトルの開催期間中ではありません。";
					break;
			}
			// The battle name is used as the title.
			return Alert.Create(parent_mc, battleName, message, callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 休戦期間中を表すアラートを生成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="battleName"></param>
		/// <param name="nextScheduleTime"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateBattleScheduleTermTrunc(DisplayObjectContainer parent_mc, string battleName, string nextScheduleTime, Action<IAlert, int> callback = null)
		{
			// The first line is fixed. The next start time is added only when it is known.
			string message = "ただいま休戦期間中です。\n";
			// A non-null time adds "次は", the time and "から!" on separate lines.
			if (nextScheduleTime != null)
			{
				message += "次は\n" + nextScheduleTime + "\nから!";
			}
			else
			{
				// A null time is logged as an error, and the alert still shows the first line
				// alone.
				Debug.LogError("nextScheduleTimeがnullです");
			}
			return Alert.Create(parent_mc, battleName, message, callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 本日のバトル回数の上限に達した事を知らせるアラートを作成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="daynum"></param>
		/// <param name="nextScheduleTime"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateTodayBattleLimitTerm(DisplayObjectContainer parent_mc, string battleName, int daynum, string nextScheduleTime, Action<IAlert, int> callback = null)
		{
			// daynum is clamped into 0 to 2 so that it can index the three day labels. For
			// example, -1 becomes 0 and 5 becomes 2.
			if (daynum < 0)
			{
				daynum = 0;
			}
			else if (daynum > 2)
			{
				daynum = 2;
			}
			string[] dayArray = { "1日目", "2日目", "最終日" };
			// The clamped day label fills {0} of PVP_CUP_TODAY_BATTLE_LIMIT.
			string message = String.Format(ToMessage(AlertDefinition.Message.PVP_CUP_TODAY_BATTLE_LIMIT), dayArray[daynum]);
			// The next-day line is added only when a time is given and the current day is not the
			// last. For example, daynum 0 appends a line naming "2日目" and the time, while daynum 2
			// appends nothing.
			if ((nextScheduleTime != null) && (daynum < 2))
			{
				message += String.Format("\n{0}は\n" + nextScheduleTime + "から\n開始されます。", dayArray[daynum + 1]);
			}
			return Alert.Create(parent_mc, battleName, message, callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// バトルの上限に達した事を知らせるアラートを作成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="battleName"></param>
		/// <param name="resultScheduleTime"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateNoBattleAvailableTerm(DisplayObjectContainer parent_mc, string battleName, string resultScheduleTime, Action<IAlert, int> callback = null)
		{
			// The result schedule time fills {0} of PVP_CUP_NO_BATTLE_AVAILABLE. A null time is
			// passed straight to String.Format.
			string message = String.Format(ToMessage(AlertDefinition.Message.PVP_CUP_NO_BATTLE_AVAILABLE), resultScheduleTime);
			return Alert.Create(parent_mc, battleName, message, callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// イベントデッキが編集できない時のアラート
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantEditEventDeck(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// Both the message and the close button are literals, and there is no title.
			return Alert.Create(parent_mc, null, "現在、専用デッキは編集できません。", callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// イベントデッキ取得に失敗した時のアラート
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="eventName"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantRetrieveEventDeck(DisplayObjectContainer parent_mc, string eventName, Action<IAlert, int> callback = null)
		{
			// The event name is the title and the message is a literal.
			return Alert.Create(parent_mc, eventName, "現在、専用デッキを取得できません。", callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		///  イベントデッキがない時の挑戦しようとするアラート
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="reguration"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static EventDeckEmptyAlert CreateEventDeckEmpty(DisplayObjectContainer parent_mc, string reguration, Action<IAlert, int> callback = null)
		{
			// The alert is built from the regulation text and the callback, then shown on the
			// parent.
			var alert = new EventDeckEmptyAlert(reguration, callback);
			alert.ShowAt(parent_mc, "sfx_sys005");
			return alert;
		}

		/// <summary>
		/// デッキルールの説明を表示するアラートを作成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="deckType"></param>
		/// <param name="reguration"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static DeckRuleAlert CreateDeckRule(DisplayObjectContainer parent_mc, DeckType deckType, string reguration, Action<IAlert, int> callback = null)
		{
			// DeckHelper.IsSpecialDeck turns the deck type into the flag that the bool overload
			// below takes, so the two overloads build the same alert.
			var alert = new DeckRuleAlert(DeckHelper.IsSpecialDeck(deckType), reguration, callback);
			alert.ShowAt(parent_mc, "sfx_sys005");
			return alert;
		}

		/// <summary>
		/// デッキルールの説明を表示するアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="isSpecialRule"></param>
		/// <param name="reguration"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static DeckRuleAlert CreateDeckRule(DisplayObjectContainer parent_mc, bool isSpecialRule, string reguration, Action<IAlert, int> callback = null)
		{
			// Here the caller already knows whether the special rule applies.
			var alert = new DeckRuleAlert(isSpecialRule, reguration, callback);
			alert.ShowAt(parent_mc, "sfx_sys005");
			return alert;
		}


		/// <summary>
		/// スタミナが足りないことを知らせるアラートを作成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="requireStamina"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateShortStamina(DisplayObjectContainer parent_mc, int requireStamina, Action<IAlert, int> callback = null)
		{
			// The required stamina fills {0} of SHORT_STAMINA.
			var message = String.Format(ToMessage(AlertDefinition.Message.SHORT_STAMINA), requireStamina);
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SHORT_STAMINA), message, callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 対戦相手が空な時.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateEmptyOpponent(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// This is a notice under the BATTLE title with no arguments.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.BATTLE), ToMessage(AlertDefinition.Message.EMPTY_OPPONENT), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 対戦相手が異常である時. オフラインorデッキに支障は出ないが,名称違反等.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="username"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateOfflineOpponent(DisplayObjectContainer parent_mc, string username, Action<IAlert, int> callback = null)
		{
			// The opponent's name fills {0} of OFFLINE_OPPONENT.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.BATTLE), string.Format(ToMessage(AlertDefinition.Message.OFFLINE_OPPONENT), username), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 自分のIDで相手を検索したことを知らせる時
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreateCantSearchOwnId(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// This notice takes no arguments; the own-id check happens before it is called.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SEARCH_OPPONENT), ToMessage(AlertDefinition.Message.CANNOT_SEARCH_OWN_ID), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// ペナルティー査定中にバトル挑戦するアラートを生成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreatePvPPenaltyBattleAI(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// It shares the PVP_PENALTY_NOW title with CreatePvPPenaltyNow but shows the
			// PVP_PENALTY_BATTLE_AI message.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.PVP_PENALTY_NOW), ToMessage(AlertDefinition.Message.PVP_PENALTY_BATTLE_AI), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// ペナルティー査定中アラートを作成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreatePvPPenaltyNow(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			string title = ToTitle(AlertDefinition.Title.PVP_PENALTY_NOW);
			// This compares the API clock, not the device clock, with the battle end time.
			var finished = APIClock.Instance.Now >= BattleStatusHelper.BattleEndTime;
			// Once the end time is reached the alert shows a fixed phrase. Until then,
			// DateTimeUtils.RestTime formats the gap between now and the end, with its flag set to
			// true.
			var restTime = finished ? "あともう少し" : DateTimeUtils.RestTime(APIClock.Instance.Now, BattleStatusHelper.BattleEndTime, true);
			// The remaining time, or the fixed phrase, fills {0} of PVP_PENALTY_NOW.
			string message = String.Format(ToMessage(AlertDefinition.Message.PVP_PENALTY_NOW), restTime);
			return Alert.Create(parent_mc, title, message, callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// ペナルティー査定完了アラートを作成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreatePvPPenaltyComplete(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// A PositiveEmphasisAlert is built directly, with VIEW_RESULT as the positive label
			// and CLOSE as the negative one.
			var alert = new PositiveEmphasisAlert(ToTitle(AlertDefinition.Title.PVP_PENALTY_COMPLETE), ToMessage(AlertDefinition.Message.PVP_PENALTY_COMPLETE),
				ToLabel(AlertDefinition.Label.VIEW_RESULT), ToLabel(AlertDefinition.Label.CLOSE), callback);
			// It is shown on the parent right after construction.
			alert.ShowAt(parent_mc, "sfx_sys005");
			return alert;
		}

		/// <summary>
		/// 直前のバトルに異常が見られたのでバトルを実行する事が難しいことを知らせるアラートを作成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreateExistUncompleteBattle(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// The alert has a single OK button, so the callback only learns that the user
			// acknowledged it.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.EXIST_UNCOMPLETE_BATTLE), ToMessage(AlertDefinition.Message.EXIST_UNCOMPLETE_BATTLE), callback, ToLabel(AlertDefinition.Label.OK), "sfx_sys005");
		}

		/// <summary>
		/// 参照カード情報が見つからなかったアラートを生成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateUnknownReferenceCard(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// The close button is a literal, as in most notices here.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.PICTURE_BOOK), ToMessage(AlertDefinition.Message.UNKNOWN_REFERENCE_CARD), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 既にパワーアップしきった状態アラートを生成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreatePowerUpMaxLevelAlready(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// This notice and the next three use the POWER_UP title or its confirm variant, each
			// with a different fixed message.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.POWER_UP), ToMessage(AlertDefinition.Message.POWER_UP_MAX_LEVEL_ALREADY), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 強化タイプのカードのみ合成可のアラートを生成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreatePowerUpReinforeceType(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.POWER_UP), ToMessage(AlertDefinition.Message.POWER_UP_REINFORCE_TYPE), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// パワーアップ結果表示時に,パワーアップしきったことを伝えるアラート.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateMaxLevelAfterPowerUp(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// It uses the same title as the notice before it, with the message for reaching the
			// maximum after a power-up.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.POWER_UP), ToMessage(AlertDefinition.Message.POWER_UP_MAX_LEVEL_AFTER), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// Aランクの通常カードを含んでいる時のパワーアップの警告アラート
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreatePowerUpARankNormalCards(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// This confirmation uses the POWER_UP_CONFIRM title. POWER_UP is the positive label
			// and SUSPEND the negative one, so the positive button continues.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.POWER_UP_CONFIRM), ToMessage(AlertDefinition.Message.POWER_UP_A_RANK_NORMAL_CARDS),
				ToLabel(AlertDefinition.Label.POWER_UP), ToLabel(AlertDefinition.Label.SUSPEND), callback, "sfx_sys005");
		}


		/// <summary>
		/// パワーアップで選択できる数の上限に達した時の処理
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="num"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantPowerUpForTooMany(DisplayObjectContainer parent_mc, int num, Action<IAlert, int> callback = null)
		{
			// The selection limit fills {0} of CANT_POWER_UP_FOR_TOO_MANY.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.POWER_UP), string.Format(ToMessage(AlertDefinition.Message.CANT_POWER_UP_FOR_TOO_MANY), num), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// パワーアップ対象にリーダーが含まれているときの処理.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="usingDeckName"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantPowerUpForUsingLeaderCard(DisplayObjectContainer parent_mc, string usingDeckName, Action<IAlert, int> callback = null)
		{
			// The deck name that uses the card as leader fills {0}.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.POWER_UP), string.Format(ToMessage(AlertDefinition.Message.CANT_POWER_UP_FOR_LEADER_CARD), usingDeckName), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// お気に入りカードをパワーアップ対象にしているときの処理.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantPowerUpForFavoriteCard(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// The favourite, deck-create, target and protected-material refusals that follow each
			// show a fixed message under the POWER_UP title.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.POWER_UP), ToMessage(AlertDefinition.Message.CANT_POWER_UP_FOR_FAVORITE_CARD), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 選択がデッキ作成用の合成元カードに設定されているとき
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantPowerUpForDeckCreate(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.POWER_UP), ToMessage(AlertDefinition.Message.CANT_POWER_UP_FOR_DECK_CREATE), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// パワーアップ対象が対象になっていない時.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantPowerUpForTarget(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.POWER_UP), ToMessage(AlertDefinition.Message.CANT_POWER_UP_FOR_TARGET), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 素材に保護した対象が含まれている時.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantPowerUpForProtectedMaterial(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.POWER_UP), ToMessage(AlertDefinition.Message.CANT_POWER_UP_FOR_PROTECTED_MATERIAL), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// This takes the message text from the caller and formats it into {0} of
		/// CANT_POWER_UP_USELESS, under the POWER_UP_SKILL title rather than POWER_UP.
		/// </summary>
		public static Alert CreateCantPowerUpUseless(DisplayObjectContainer parent_mc, string message, Action<IAlert, int> callback = null)
		{
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.POWER_UP_SKILL), String.Format(ToMessage(AlertDefinition.Message.CANT_POWER_UP_USELESS), message), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// パワーアップの結果確認アラートを生成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="message"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreatePowerUpStateCheck(DisplayObjectContainer parent_mc, string message, Action<IAlert, int> callback = null)
		{
			// The caller's message fills {0} of CONFIRM_POWER_UP_STATE_CHECK. Both labels are
			// null, giving the default two-button choice.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.POWER_UP), String.Format(ToMessage(AlertDefinition.Message.CONFIRM_POWER_UP_STATE_CHECK), message), null, null, callback, "sfx_sys005");
		}


		/// <summary>
		/// 進化確認アラートを作成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="baseCard"></param>
		/// <param name="evolutionCard"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateConfirmEvolution(DisplayObjectContainer parent_mc, ImmutableCardModel baseCard, ImmutableEvolutionCardModel evolutionCard, string fromName, string toName, Action<IAlert, int> callback = null)
		{
			// This asks the user model's helper whether the base card exists in the user's
			// collection.
			bool isExist = UserManager.Instance.User.Helper.IsExist(baseCard);
			// The tribe is compared on its own, separately from the evolution type. A COMBAT
			// evolution that keeps the same tribe therefore gets the combat wording but not the
			// note below.
			bool isCombat = baseCard.Tribe != evolutionCard.Card.Tribe;
			// The note is added only when the card exists and the tribe changes.
			bool isAssist = isExist && isCombat;

			// COMBAT evolutions are worded "闘化" and every other type "進化". The word is reused in
			// both the title and the message.
			string typeName = evolutionCard.EvoType == EvolutionType.COMBAT ? "闘化" : "進化";
			// The title and message call AlertDefinition directly, which gives the same result as
			// ToTitle and ToMessage.
			string title = string.Format(AlertDefinition.EnumToTitle(AlertDefinition.Title.EVOLUTION_CONFIRM), typeName);
			// Placeholders are filled as {0} for the source name, {1} for the target name and {2}
			// for the type word.
			string message = string.Format(AlertDefinition.EnumToMessage(AlertDefinition.Message.CONFIRM_EVOLUTION), fromName, toName, typeName);
			if (isAssist)
			{
				// The note is appended on a new line after the formatted message.
				message += "\n※他属性に闘化すると、助っ人指定から外れます。";
			}

			// Both labels are null, so the callback distinguishes confirm from cancel through the
			// alert it receives.
			return Alert.Create(parent_mc, title, message, null, null, callback, "sfx_sys005");
		}

		/// <summary>
		/// A fixed refusal under the EVOLUTION title, with one close button.
		/// </summary>
		public static Alert CreateCannotEvolutionCard(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.EVOLUTION), ToMessage(AlertDefinition.Message.CANT_EVOLUTION), callback, "閉じる", "sfx_sys005");
		}


		/// <summary>
		/// 進化選択数の上限に達した時
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="num"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantEvolutionForTooManyItem(DisplayObjectContainer parent_mc, int num, Action<IAlert, int> callback = null)
		{
			// The item limit fills {0} of CANT_EVOLUTION_FOR_TOO_MANY_ITEM.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.EVOLUTION), string.Format(ToMessage(AlertDefinition.Message.CANT_EVOLUTION_FOR_TOO_MANY_ITEM), num), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 進化対象がリストになかったときの処理
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantEvolutionForTarget(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// The target, mismatch, favourite, create-deck and protect refusals that follow each
			// show a fixed message under the EVOLUTION title.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.EVOLUTION), ToMessage(AlertDefinition.Message.CANT_EVOLUTION_FOR_TARGET), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 進化対象と一致しない駒を合成対象にしたときの処理
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantEvolutionForMismatchItem(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.EVOLUTION), ToMessage(AlertDefinition.Message.CANT_EVOLUTION_FOR_MISMATCH_ITEM), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 進化項目にリーダーが入っていた時の警告を生成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="usingDeckName"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantEvolutionForUsingLeaderCard(DisplayObjectContainer parent_mc, string usingDeckName, Action<IAlert, int> callback = null)
		{
			// The deck name that uses the card as leader fills {0}, as in the power-up and sale
			// versions.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.EVOLUTION), string.Format(ToMessage(AlertDefinition.Message.CANT_EVOLUTION_FOR_LEADER_CARD), usingDeckName), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 進化合成対象にお気に入りを選択している時.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantEvolutionForFavoriteCard(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.EVOLUTION), ToMessage(AlertDefinition.Message.CANT_EVOLUTION_FOR_FAVORITE_CARD), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 選択がデッキ作成用の合成元カードに設定されているとき
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantEvolutionForCreateDeck(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.EVOLUTION), ToMessage(AlertDefinition.Message.CANT_EVOLUTION_FOR_CREATE_DECK), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// プロテクトされているアイテムが素材に投入されているとき.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantEvolutionForProtect(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.EVOLUTION), ToMessage(AlertDefinition.Message.CANT_EVOLUTION_FOR_PROTECT), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 進化結果確認アラートを生成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="message"></param>
		/// <param name="typeName"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateEvolutionStateCheck(DisplayObjectContainer parent_mc, string message, string typeName, Action<IAlert, int> callback = null)
		{
			// Placeholder {0} takes the caller's message and {1} the type word, and the labels are
			// null for a default two-button choice.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.EVOLUTION), String.Format(ToMessage(AlertDefinition.Message.EVOLUTION_STATE_CHECK), message, typeName), null, null, callback, "sfx_sys005");
		}

		/// <summary>
		/// 売却選択数の上限に達した時
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="maxNum"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantSaleForTooMany(DisplayObjectContainer parent_mc, int maxNum, Action<IAlert, int> callback = null)
		{
			// The sale limit fills {0} of CANT_SALE_FOR_TOO_MANY under the SELL title.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SELL), string.Format(ToMessage(AlertDefinition.Message.CANT_SALE_FOR_TOO_MANY), maxNum), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// リーダー設定中のカードを売却しようとしたときの処理
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="deckDescription"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantSaleForUsingLeaderCard(DisplayObjectContainer parent_mc, string deckDescription, Action<IAlert, int> callback = null)
		{
			// The caller's deck description fills {0}.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SELL), string.Format(ToMessage(AlertDefinition.Message.CANT_SALE_FOR_LEADER_CARD), deckDescription), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// お気に入りカードを売却しようとしたときの処理
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantSaleForFavoriteCard(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// The favourite, create-deck, protect and empty refusals that follow each use a fixed
			// message with one close button.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SELL), ToMessage(AlertDefinition.Message.CANT_SALE_FOR_FAVORITE_CARD), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// デッキ作成用カードを売却しようとしたときの処理
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantSaleForCreateDeck(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SELL), ToMessage(AlertDefinition.Message.CANT_SALE_FOR_CREATE_DECK), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 保護されたカードを売却しようとしたときの処理
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantSaleForProtect(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SELL), ToMessage(AlertDefinition.Message.CANT_SALE_FOR_PROTECT), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 一覧に表示されている以外を売却しようとした時の処理
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantSaleForEmpty(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SELL), ToMessage(AlertDefinition.Message.CANT_SALE_FOR_EMPTY), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 売却確認アラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateSaleCard(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// This sale confirmation has SELL as the positive label and SUSPEND as the negative
			// one. The two A-rank variants below use the same button pair with different messages.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SELL_CONFIRM), ToMessage(AlertDefinition.Message.SALE_CARD), 
				ToLabel(AlertDefinition.Label.SELL), ToLabel(AlertDefinition.Label.SUSPEND), callback, "sfx_sys005");
		}

		/// <summary>
		/// Aランクを含んでいるときの売却確認アラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateIncludeARankNormalCardsSale(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// This confirmation is for a selection that includes A-rank normal cards.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SELL_CONFIRM), ToMessage(AlertDefinition.Message.INCLUDE_A_RANK_NORMAL_CARDS_SALE),
				ToLabel(AlertDefinition.Label.SELL), ToLabel(AlertDefinition.Label.SUSPEND), callback, "sfx_sys005");
		}

		/// <summary>
		/// カード売却完了アラートを作成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateSaleCardCompleted(DisplayObjectContainer parent_mc, int count, long getGold, long getReverseCoin, Action<IAlert, int> callback = null)
		{
			// The completed-sale alert uses the SELL_COMPLETE title.
			string title = ToTitle(AlertDefinition.Title.SELL_COMPLETE);
			// Placeholders are filled as {0} for the styled label "キャラ駒", {1} for the count turned
			// into a string, {2} for the HTML-styled gold and {3} for the HTML-styled reverse
			// coins.
			var message = string.Format(ToMessage(AlertDefinition.Message.CARD_SALE_AFTER), HtmlUtils.CardName("キャラ駒"), count + string.Empty, HtmlUtils.Gold(getGold), HtmlUtils.ReverseCoin(getReverseCoin));
			// The label is null and the trailing key is "sfx_sys009" rather than the usual
			// "sfx_sys005".
			return Alert.Create(parent_mc, title, message, callback, null, "sfx_sys009");
		}

		public static SaleEvoItemInputAlert CreateSaleEvoItemInput(DisplayObjectContainer parent_mc, string name, long price, Action<IAlert, int> callback = null)
		{
			// The input alert is built from the item name, the unit price, the literal 1 and the
			// callback, then shown on the parent.
			var alert = new SaleEvoItemInputAlert(name, price, 1, callback);
			alert.ShowAt(parent_mc, "sfx_sys005");
			return alert;
		}

		/// <summary>
		/// 下取り進化素材の個数を外部入力した時,入力がおかしい時を通知するアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <returns></returns>
		public static IAlert CreateInvalidInputEvoItem(DisplayObjectContainer parent_mc)
		{
			// There is no callback, so nothing can react when this invalid-input notice closes.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SALE_EVO_ITEM), ToMessage(AlertDefinition.Message.INVALID_INPUT_EVO_ITEM), null, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 売却完了アラートを作成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateSaleEvolutionItemResult(DisplayObjectContainer parent_mc, string itemName, int count, long goldBefore, long goldAfter, Action<IAlert, int> callback = null)
		{
			string title = ToTitle(AlertDefinition.Title.SELL_COMPLETE);
			string messageTemplate = ToMessage(AlertDefinition.Message.SALE_EVOLUTION_ITEM_RESULT);
			// The gold shown is the difference between after and before. For example, 1200 before
			// and 1700 after shows 500. Placeholder {0} is the styled item name and {1} the count.
			var message = string.Format(messageTemplate, HtmlUtils.EvoItemName(itemName), count, HtmlUtils.Gold(goldAfter - goldBefore));
			// Like the card sale result, this uses a null label and the "sfx_sys009" key.
			return Alert.Create(parent_mc, title, message, callback, null, "sfx_sys009");
		}

		/// <summary>
		/// 売却確認アラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="name"></param>
		/// <param name="gold"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreateSaleCardConfirm(DisplayObjectContainer parent_mc, string name, long gold, long reverseCoin, Action<IAlert, int> callback = null)
		{
			// The alert receives the card name, the gold and the reverse coin amounts and lays
			// them out itself.
			var alert = new SaleCardConfirmAlert(name, gold, reverseCoin, callback);
			alert.ShowAt(parent_mc, "sfx_sys005");
			return alert;
		}

		/// <summary>
		/// Aランク以上の通常カードを含んでいるときの売却確認アラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateSaleOverARankNormalCard(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// Another SELL/SUSPEND confirmation, for a selection that includes cards above A rank.
			return Alert.Create(
				parent_mc, ToTitle(AlertDefinition.Title.SELL_CONFIRM), ToMessage(AlertDefinition.Message.SALE_OVER_A_RANK_NORMAL_CARD),
				ToLabel(AlertDefinition.Label.SELL), ToLabel(AlertDefinition.Label.SUSPEND), callback, "sfx_sys005");
		}

		/// <summary>
		/// カード売却状態確認アラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateSaleCardStateCheck(DisplayObjectContainer parent_mc, string confirmMessages, Action<IAlert, int> callback = null)
		{
			// The caller's joined confirmation text fills {0}, and the labels are null for a
			// default two-button choice.
			return Alert.Create(parent_mc, ToTitle(
				AlertDefinition.Title.SELL), string.Format(ToMessage(AlertDefinition.Message.SALE_CARD_STATE_CHECK), confirmMessages),
				null, null, callback, "sfx_sys005");
		}

		/// <summary>
		/// 自動デッキ編集を確認するアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateAutoDeckConfirm(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// The message is resolved first and passed with null labels, so the default two
			// buttons ask to confirm the automatic deck build.
			string msg = ToMessage(AlertDefinition.Message.AUTO_DECK_CONFIRM);
			Alert alert = Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_EDIT_AUTO),
				msg, null, null, callback, "sfx_sys005");
			return alert;
		}

		/// <summary>
		/// 自動デッキ編集に失敗した時のアラート
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="errCode"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateAutoDeckFailure(DisplayObjectContainer parent_mc, AlertDefinition.Message errCode, Action<IAlert, int> callback = null)
		{
			// The caller chooses which AlertDefinition.Message explains the failure, so one
			// factory covers every automatic-deck failure text.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_EDIT),
				ToMessage(errCode), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// デッキを削除する確認をする為のアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="deckName"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateRemoveDeckConfirm(DisplayObjectContainer parent_mc, string deckName, Action<IAlert, int> callback = null)
		{
			// The deck name fills {0} of REMOVE_DECK_CONFIRM, and null labels give a default
			// two-button choice.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_EDIT),
				String.Format(ToMessage(AlertDefinition.Message.REMOVE_DECK_CONFIRM), deckName), null, null, callback, "sfx_sys005");
		}

		/// <summary>
		/// 指定されたデッキ番号のデッキがない時のアラートを作成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateInvalidDeckNo(DisplayObjectContainer parent_mc, int no, Action<IAlert, int> callback = null)
		{
			// The missing deck number fills {0}.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_EDIT),
				String.Format(ToMessage(AlertDefinition.Message.INVALID_DECK_NO), no), callback, "閉じる", "sfx_sys005");
		}


		/// <summary>
		/// コストが最大値に達してしまった時の,編集適用不可を知らせるアラートを作成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantEditDeckReasonMaxCostMax(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// This is a fixed message under the DECK_EDIT title for the cost limit.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_EDIT),
				ToMessage(AlertDefinition.Message.CANT_EDIT_DECK_REASON_COST_MAX), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// デッキ編集をした時に適用に失敗した事を知らせるアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="deckMaster"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantEditDeckReasonDeckMaster(DisplayObjectContainer parent_mc, DeckMaster deckMaster, Action<IAlert, int> callback = null)
		{
			// The deck master's description starts the message, and one reason sentence is
			// appended to it.
			string msg = DeckMasterHelper.GetDescription(deckMaster);
			switch (deckMaster)
			{
				// COMBINATION, CONTROL and BEATDOWN each append a sentence saying six or more
				// cards outside their own kind are already selected.
				case DeckMaster.COMBINATION:
					msg += "すでに神駒以外が6体以上選択されているため、選択できません。";
					break;
				case DeckMaster.CONTROL:
					msg += "すでに魔駒以外が6体以上選択されているため、選択できません。";
					break;
				case DeckMaster.BEATDOWN:
					msg += "すでに竜駒以外が6体以上選択されているため、選択できません。";
					break;
				// DECK appends a sentence saying the current selection cannot form the deck.
				case DeckMaster.DECK:
					msg += "現在選択されている駒では構成できないため選択できません。";
					break;
				// Any other value replaces the whole message, description included, with a generic
				// attribute-limit sentence.
				default:
					msg = "デッキ属性制限のため選択できません。";
					break;
			}
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_EDIT), msg, callback, "閉じる", "sfx_sys005");

		}

		#region デッキ状態チェック

		/// <summary>
		/// 状態に不備がある時の,編集適用不可を知らせるアラートを作成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="message"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateInvalidDeckAssist(DisplayObjectContainer parent_mc, string message, Action<IAlert, int> callback = null)
		{
			// The caller's message is shown as-is under the DECK_EDIT title.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_EDIT), message, callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// デッキのコストオーバー分を知らせるアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateIncompleteDeckReasonCostOver(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// This and the busy notice below are fixed DECK_EDIT messages with one close button.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_EDIT),
				ToMessage(AlertDefinition.Message.INCOMPLETE_DECK_REASON_COSTOVER), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 対戦による利用中で編集適用不可を知らせるアラートを作成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantEditDeckReasonBusy(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_EDIT),
				ToMessage(AlertDefinition.Message.CANT_EDIT_DECK_REASON_BUSY), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// デッキ編集で適用に失敗した理由が、枚数上限の時のアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="sameCardLimit"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantEditDeckReasonSameCardLimit(DisplayObjectContainer parent_mc, int sameCardLimit, Action<IAlert, int> callback = null)
		{
			// The per-card limit fills {0} of CANT_EDIT_DECK_REASON_SAME_CARD_LIMIT.
			var message = String.Format(ToMessage(AlertDefinition.Message.CANT_EDIT_DECK_REASON_SAME_CARD_LIMIT), sameCardLimit);
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_EDIT), message, callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// デッキ編集で適用に失敗した理由がデッキに空きが無い.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="maxDeckCount"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantEditDeckReasonFull(DisplayObjectContainer parent_mc, int maxDeckCount, Action<IAlert, int> callback = null)
		{
			// The caller's deck count fills {0} of the FULL message.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_EDIT), String.Format(ToMessage(AlertDefinition.Message.CANT_EDIT_DECK_REASON_FULL), maxDeckCount), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// デッキ編集で適用に失敗した理由が、枚数不足の時のアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="maxDeckCount"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantEditDeckReasonShortCard(DisplayObjectContainer parent_mc, int maxDeckCount, Action<IAlert, int> callback = null)
		{
			// The short-card message takes the same kind of count in {0}.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_EDIT), String.Format(ToMessage(AlertDefinition.Message.CANT_EDIT_DECK_REASON_SHORT_CARD), maxDeckCount), callback, "閉じる", "sfx_sys005");
		}


		#endregion

		#region リーダー設定

		/// <summary>
		/// リーダーを変更できないことを知らせるアラートを作成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantChangeLeader(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// A fixed refusal under the CHANGE_LEADER title.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CHANGE_LEADER), ToMessage(AlertDefinition.Message.CANT_CHANGE_LEADER), callback, "閉じる", "sfx_sys005");
		}

		#endregion

		/// <summary>
		/// 体験デッキの対戦相手のセリフを表示する
		/// </summary>
		/// <returns>The trial deck description.</returns>
		/// <param name="parent_mc">Parent mc.</param>
		/// <param name="deck">Deck.</param>
		public static AssetDisplayAlert CreateTrialDeckDescription(DisplayObjectContainer parent_mc, ICardDeck deck)
		{
			// Returns null without showing anything when there is no deck or no asset name.
			// Callers must allow for a null result.
			if (deck == null || deck.DescriptionAssetBundleName == null)
			{
				return null;
			}
			// The asset is displayed as a 1024 by 1024 square.
			float size = 1024f;
			// The asset path is "trialdeck". The close button is offset by -65 scaled by
			// LayoutUtils.MIN_SCALE; if MIN_SCALE were 0.5 the offset would be -32.5. No callback
			// is passed.
			return AlertsFactory.CreateAssetDisplay(parent_mc, "trialdeck", deck.DescriptionAssetBundleName, size, size, -65 * LayoutUtils.MIN_SCALE);
		}

		/// <summary>
		/// デッキ名変更時のアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="deckName"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static InputDeckNameAlert CreateChangeDeckName(DisplayObjectContainer parent_mc, string deckName, Action<IAlert, int> callback = null)
		{
			InputDeckNameAlert alert = null;
			// The current deck name is passed in, so the input field starts with it.
			alert = new InputDeckNameAlert(deckName, callback);
			// It is shown on the parent right after construction.
			alert.ShowAt(parent_mc, "sfx_sys005");
			return alert;
		}


		/// <summary>
		/// 利用できないアイテムであることを知らせるアラートを作成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateUnavailableItem(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// There is no title, and this is a fixed message with one close button.
			return Alert.Create(parent_mc, null, ToMessage(AlertDefinition.Message.UNAVAILABLE_ITEM), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// スタミナの回復確認をする為のアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="requireStarPiece"></param>
		/// <param name="reason"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateRecoveryStaminaConfirm(DisplayObjectContainer parent_mc, int requireStarPiece, StaminaRecoveryReason reason, Action<IAlert, int> callback = null)
		{
			// A battle-triggered recovery uses a separate confirm template. Every other reason
			// uses RECOVERY_STAMINA_CONFIRM.
			var message = (reason == StaminaRecoveryReason.BATTLE) ? AlertDefinition.Message.RECOVERY_STAMINA_FOR_BATTLE_CONFIRM : AlertDefinition.Message.RECOVERY_STAMINA_CONFIRM;
			// This goes through LawAlert.Create rather than Alert.Create. The star-piece cost
			// fills {0}, and the null labels give a default two-button choice.
			return LawAlert.Create(parent_mc, ToTitle(AlertDefinition.Title.RECOVERY_STAMINA), string.Format(ToMessage(message), requireStarPiece), null, null, callback, "sfx_sys005");
		}

		/// <summary>
		/// カードボックス追加確認アラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="requireStarPiece"></param>
		/// <param name="addCount"></param>
		/// <param name="maxBoxSlot"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateAddCardBoxConfirm(DisplayObjectContainer parent_mc, int requireStarPiece, int addCount, int normalBoxCount, int upgradeBoxCount, int maxBoxSlot, Action<IAlert, int> callback = null)
		{
			// Placeholders are filled in this order: {0} is the cost, {1} and {2} are both
			// addCount, {3} is the normal box count, {4} is maxBoxSlot, {5} is the upgrade box
			// count and {6} is maxBoxSlot again. The template must use the same positions.
			return LawAlert.Create(parent_mc, ToTitle(AlertDefinition.Title.ADD_CARD_BOX), string.Format(ToMessage(AlertDefinition.Message.ADD_CARD_BOX_CONFIRM), requireStarPiece, addCount, addCount, normalBoxCount, maxBoxSlot, upgradeBoxCount, maxBoxSlot), null, null, callback, "sfx_sys005");
		}

		/// <summary>
		/// リミットを突破して対戦を続ける為の確認アラートを作成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="requireStarPiece"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateContinueGameConfirm(DisplayObjectContainer parent_mc, int requireStarPiece, int haveStarPiece, Action<IAlert, int> callback = null)
		{
			// Another LawAlert confirmation: {0} is the star pieces needed and {1} the star pieces
			// held.
			return LawAlert.Create(parent_mc, ToTitle(AlertDefinition.Title.BATTLE), string.Format(ToMessage(AlertDefinition.Message.CONTINUE_GAME_CONFIRM), requireStarPiece, haveStarPiece), null, null, callback, "sfx_sys005");
		}


		/// <summary>
		/// スタミナ回復アラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateRecoveryStamina(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// A completion notice with one close button.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.RECOVERY_STAMINA), ToMessage(AlertDefinition.Message.RECOVERY_STAMINA), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// カードボックス追加アラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="newMaxBoxSlot"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateAddCardBox(DisplayObjectContainer parent_mc, int newMaxBoxSlot, Action<IAlert, int> callback = null)
		{
			// The new slot limit fills {0} of ADD_CARD_BOX.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.ADD_CARD_BOX), string.Format(ToMessage(AlertDefinition.Message.ADD_CARD_BOX), newMaxBoxSlot), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// リミットを突破して対戦を続ける時のアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateContinueGame(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// Shows CONTINUE_GAME under the BATTLE title.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.BATTLE), ToMessage(AlertDefinition.Message.CONTINUE_GAME), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// スターピースを購入したときのアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateStarPiecePurchased(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// There is no button label, and the trailing key is "sfx_sys008".
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.STAR_PIECE), ToMessage(AlertDefinition.Message.STAR_PIECE_PURCHASED), callback, null, "sfx_sys008");
		}

		/// <summary>
		/// 記念パックを購入したときのアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateSpecialPackPurchased(DisplayObjectContainer parent_mc, string packName, Action<IAlert, int> callback = null)
		{
			// A null pack name falls back to "記念パック", and the resolved name serves as both the
			// title and {0} of the message.
			string title = packName ?? "記念パック";
			string message = String.Format(ToMessage(AlertDefinition.Message.SPECIAL_PACK_PURCHASED), title);
			// It shares the null label and the "sfx_sys008" key with the other purchase results.
			return Alert.Create(parent_mc, title, message, callback, null, "sfx_sys008");
		}

		/// <summary>
		/// 初心者応援パックを購入したときのアラートを作成
		/// </summary>
		public static Alert CreateBeginnerPackPurchased(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// The beginner pack uses the same special-pack alert with its own fixed name as the
			// title.
			return CreateSpecialPackPurchased(parent_mc, "初心者応援パック", callback);
		}

		/// <summary>
		/// 購入情報復元に成功したときのアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateRecoveryPurchaseSuccess(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// There is no title, and the label is null with the "sfx_sys008" key.
			return Alert.Create(parent_mc, null, ToMessage(AlertDefinition.Message.RECOVERY_PURCHASE_SUCCESS), callback, null, "sfx_sys008");
		}


		/// <summary>
		/// 未消費レシート異常の、復元処理をキャンセルした時のアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateRemainingPurchasedReceiptInvalid(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// A close notice under the STAR_PIECE title for a cancelled receipt restore.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.STAR_PIECE), ToMessage(AlertDefinition.Message.REMAINING_PURCHASED_RECEIPT_INVALID),
				callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 未消費レシート異常の、警告アラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateRemainingPurchasedReceiptConfirm(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// The single button is labelled CONFIRM rather than "閉じる".
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.STAR_PIECE), ToMessage(AlertDefinition.Message.REMAINING_PURCHASED_RECEIPT_CONFIRM),
				callback, ToLabel(AlertDefinition.Label.CONFIRM), "sfx_sys005");
		}

		/// <summary>
		/// [年齢制限にかかる] ゾーンによる年齢制限アラート.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="ageRange"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateAgeRangeAlert(DisplayObjectContainer parent_mc, ImmutablePurchaseAgeRangeModel ageRange, Action<IAlert, int> callback = null)
		{
			// The title and description both come from the age range model. The lambda checks for
			// a null callback first, so the Alert always receives a non-null handler.
			return Alert.Create(parent_mc, ageRange.GetAgeZoneTitle(), ageRange.GetAgeZoneDescription(), (IAlert sender, int index) =>
			{
				if (callback != null)
				{
					callback(sender, index);
				}
			}, ToLabel(AlertDefinition.Label.OK), "sfx_sys005");
		}

		/// <summary>
		/// 年齢制限にかかり、[アイテムの購入ができない詳細説明（「一度、XXXの購入による決済は~」の文章）] が表示されるアラートを作成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="ageRange"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreatePurchaseProductLimitOverAlert(DisplayObjectContainer parent_mc, ImmutablePurchaseAgeRangeModel ageRange, Action<IAlert, int> callback = null)
		{
			// The title is a literal, and the body reuses the model's age zone description with
			// the same null-safe wrapper.
			return Alert.Create(parent_mc, "購入できません", ageRange.GetAgeZoneDescription(), (IAlert sender, int index) =>
			{
				if (callback != null)
				{
					callback(sender, index);
				}
			}, ToLabel(AlertDefinition.Label.OK), "sfx_sys005");
		}

		/// <summary>
		/// 対戦相手の削除確認をする為のアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateFriendDelete(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// This delete confirmation has RELEASE as the positive label and CANCEL as the
			// negative one.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.FRIEND_DELETE), ToMessage(AlertDefinition.Message.FRIEND_DELETE), ToLabel(AlertDefinition.Label.RELEASE),
				ToLabel(AlertDefinition.Label.CANCEL), callback, "sfx_sys005");
		}

		/// <summary>
		/// 対戦相手の削除が成功した時のアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateFriendDeleteResult(string friendName, DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// The friend name comes first in this method's parameter list, before parent_mc, and
			// fills {0} of FRIEND_DELETE_RESULT.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.FRIEND_DELETE), String.Format(ToMessage(AlertDefinition.Message.FRIEND_DELETE_RESULT), friendName), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 対戦相手の申請成功アラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateFriendApplySuccess(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// This and the next two are fixed notices under the FRIEND title.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.FRIEND), ToMessage(AlertDefinition.Message.FRIEND_APPLY_SUCCESS), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 対戦相手申請の上限に達した時のアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateFriendApplyMax(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.FRIEND), ToMessage(AlertDefinition.Message.FRIEND_APPLY_MAX), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 対戦相手同意の上限に達した時のアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateFriendAgreeMax(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.FRIEND), ToMessage(AlertDefinition.Message.FRIEND_AGREE_MAX), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 対戦相手同意の結果を表示するアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateFriendAgreeResult(string friendName, DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// This method also puts the friend name first and formats it into {0}. The disagree
			// result below does the same.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.FRIEND), String.Format(ToMessage(AlertDefinition.Message.FRIEND_AGREE_RESULT), friendName), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 対戦相手の拒否結果を表示するアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateFriendDisagreeResult(string friendName, DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.FRIEND), String.Format(ToMessage(AlertDefinition.Message.FRIEND_DISAGREE_RESULT), friendName), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 紹介コードのコピーした時の確認アラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateFriendIntroduceCopy(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// Fixed copy-confirmation notices, for the introduce code and for the introduced
			// user's id.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.FRIEND_INTRODUCE), ToMessage(AlertDefinition.Message.FRIEND_INTRODUCE_COPY), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 紹介ユーザーのIDをコピーした時の確認アラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateSendIntroduceCode(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.FRIEND_INTRODUCE_CODE), ToMessage(AlertDefinition.Message.SEND_INTRODUCE_CODE), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// プレミアムガチャの確認アラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="isLiliaGacha"></param>
		/// <param name="requireStarPieces"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateConfirmPremiumGacha(DisplayObjectContainer parent_mc, bool isLiliaGacha, int requireStarPieces, Action<IAlert, int> callback = null)
		{
			// The title is the same for both premium gacha kinds.
			var title = ToTitle(AlertDefinition.Title.PREMIUM_GACHA_CONFIRM);
			// A LILIA gacha shows its own fixed message without the star-piece cost. Any other
			// premium gacha formats the cost into {0}.
			var message = !isLiliaGacha ? string.Format(ToMessage(AlertDefinition.Message.PREMIUM_GACHA_CONFIRM), requireStarPieces) : ToMessage(AlertDefinition.Message.LILIA_GACHA_CONFIRM);
			// Null labels give a default two-button confirm.
			return Alert.Create(parent_mc, title, message, null, null, callback, "sfx_sys005");
		}

		/// <summary>
		/// ゴールドガチャの確認アラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="requireGold"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateConfirmGoldGacha(DisplayObjectContainer parent_mc, int requireGold, Action<IAlert, int> callback = null)
		{
			var title = ToTitle(AlertDefinition.Title.GOLD_GACHA_CONFIRM);
			// The gold cost fills {0} of GOLD_GACHA_CONFIRM.
			var message = string.Format(ToMessage(AlertDefinition.Message.GOLD_GACHA_CONFIRM), requireGold);
			return Alert.Create(parent_mc, title, message, null, null, callback, "sfx_sys005");
		}

		/// <summary>
		/// ユーザー名入力を行うアラートを作成
		/// </summary>
		/// <param name="username"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static InputUsernameAlert CreateInputUsername(DisplayObjectContainer parent_mc, string username, Action<IAlert, int> callback = null)
		{
			// The existing name is passed in, so the input starts filled with it.
			var alert = new InputUsernameAlert(username, callback);
			alert.ShowAt(parent_mc, "sfx_sys005");
			return alert;
		}

		/// <summary>
		/// ユーザー名入力に利用規約確認を加えるアラートを作成
		/// </summary>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static InputUsernameAndTermsAlert CreateInputUsernameAndTerms(DisplayObjectContainer parent_mc, Action<IAlert, int> callback)
		{
			// This overload has no default for the callback, so callers must pass one.
			var alert = new InputUsernameAndTermsAlert(callback);
			alert.ShowAt(parent_mc, "sfx_sys005");
			return alert;
		}

		/// <summary>
		/// ユーザー名確認アラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="newName"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateUsernameConfirm(DisplayObjectContainer parent_mc, string newName, Action<IAlert, int> callback = null)
		{
			var title = ToTitle(AlertDefinition.Title.USER_NAME_CONFIRM);
			// The new name fills {0}.
			var message = string.Format(ToMessage(AlertDefinition.Message.USER_NAME_CONFIRM), newName);
			// The labels are the literals "は い", with a space, and "いいえ", not ToLabel lookups.
			return Alert.Create(parent_mc, title, message, "は い", "いいえ", callback, "sfx_sys005");
		}

		/// <summary>
		/// ユーザー名変更を正常に成功したことを伝えるアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateChangeUsernameSuccess(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// A success notice under the CHANGE_SUCCESS title.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CHANGE_SUCCESS), ToMessage(AlertDefinition.Message.CHANGE_USER_NAME_SUCCESS), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// コメント入力を行うアラートを作成
		/// </summary>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static InputCommentAlert CreateInputUserComment(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// The input alert gets its title, prompt and INPUT_COMPLETE label from
			// AlertDefinition, plus the literal 30 and the callback.
			var alert = new InputCommentAlert(ToTitle(AlertDefinition.Title.INPUT_USER_COMMENT), ToMessage(AlertDefinition.Message.INPUT_USER_COMMENT), ToLabel(AlertDefinition.Label.INPUT_COMPLETE), 30, callback);
			alert.ShowAt(parent_mc, "sfx_sys005");
			return alert;
		}

		/// <summary>
		/// 自己紹介 確認アラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="newComment"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateInputUserCommentConfirm(DisplayObjectContainer parent_mc, string newComment, Action<IAlert, int> callback = null)
		{
			var title = ToTitle(AlertDefinition.Title.INPUT_USER_COMMENT_CONFIRM);
			// The new comment fills {0}, with the same literal yes/no labels as the name confirm.
			var message = string.Format(ToMessage(AlertDefinition.Message.INPUT_USER_COMMENT_CONFIRM), newComment);
			return Alert.Create(parent_mc, title, message, "は い", "いいえ", callback, "sfx_sys005");
		}

		/// <summary>
		/// 自己紹介を正常に成功したことを伝えるアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateChangeUserCommentSuccess(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// This reuses the CHANGE_SUCCESS title with a comment-specific message.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CHANGE_SUCCESS), ToMessage(AlertDefinition.Message.CHANGE_USER_COMMENT_SUCCESS), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// ユーザーIDをコピーした時の確認アラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateUserIdCopy(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// The copy notice and the two empty-list notices below are fixed messages with one
			// close button.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.USER_ID_COPY), ToMessage(AlertDefinition.Message.USER_ID_COPY), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// メッセージリストが空に時のアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateMessageListEmpty(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.MESSAGE_LIST), ToMessage(AlertDefinition.Message.MESSAGE_LIST_EMPTY), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 対戦履歴リストが空に時のアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateHistoryEmpty(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.HISTORY), ToMessage(AlertDefinition.Message.HISTORY_EMPTY), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// スターピースのアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static StarPieceInfoAlert CreateStarPieceInfo(DisplayObjectContainer parent_mc, int paid, int free, Action<IAlert, int> callback = null)
		{
			// The paid and free star-piece counts are passed separately so the alert can show each
			// one.
			var alert = new StarPieceInfoAlert(paid, free, callback);
			alert.ShowAt(parent_mc, "sfx_sys005");

			return alert;
		}

		/// <summary>
		/// パスコード表示用のアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="userId"></param>
		/// <param name="passcode"></param>
		/// <param name="expire"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static DisplayPasscodeAlert CreateDisplayPasscode(DisplayObjectContainer parent_mc, string userId, string passcode, double expire, Action<IAlert, int> callback = null)
		{
			// The user id, passcode and expiry value go to the alert, which displays them.
			var alert = new DisplayPasscodeAlert(userId, passcode, expire, callback);
			alert.ShowAt(parent_mc, "sfx_sys005");

			return alert;
		}

		/// <summary>
		/// SNS連携確認アラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="snsType"></param>
		/// <returns></returns>
		public static IAlert CreateConfirmSNSLink(DisplayObjectContainer parent_mc, SNSType snsType, Action<IAlert, int> callback = null)
		{
			// The SNS type is turned into a display name before formatting.
			var snsName = SNSLinkHelper.GetSNSName(snsType);
			// This uses the CHANGE_DEVICE title; the SNS name fills {0}, and null labels give a
			// default two-button confirm.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CHANGE_DEVICE), string.Format(ToMessage(AlertDefinition.Message.CONFIRM_SNS_LINK), snsName), null, null, callback, "sfx_sys005");
		}

		/// <summary>
		/// SNS連携完了アラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="snsType"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreateSNSLinkCompleted(DisplayObjectContainer parent_mc, SNSType snsType, Action<IAlert, int> callback = null)
		{
			var snsName = SNSLinkHelper.GetSNSName(snsType);
			// The SNS name is formatted into both the title and the message template.
			return Alert.Create(parent_mc, string.Format(ToTitle(AlertDefinition.Title.SNS_LINK), snsName), string.Format(ToMessage(AlertDefinition.Message.SNS_LINK_COMPLETED), snsName), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// SNSの複数連携未サポートのためにSNS連携はできない旨を伝えるアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="type"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreateCantSNSLinkForAlready(DisplayObjectContainer parent_mc, SNSType type, Action<IAlert, int> callback = null)
		{
			var snsName = SNSLinkHelper.GetSNSName(type);
			// This uses the CHANGE_DEVICE title with null labels, like the link confirm, but with
			// the already-linked message.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CHANGE_DEVICE), string.Format(ToMessage(AlertDefinition.Message.CANT_SNS_LINK_FOR_ALREADY), snsName), null, null, callback, "sfx_sys005");
		}

		/// <summary>
		/// SNS連携解除確認アラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="snsType"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreateConfirmSNSUnlink(DisplayObjectContainer parent_mc, SNSType snsType, Action<IAlert, int> callback = null)
		{
			var snsName = SNSLinkHelper.GetSNSName(snsType);
			// Only the title takes the SNS name; the unlink confirm message is fixed.
			return Alert.Create(parent_mc, string.Format(ToTitle(AlertDefinition.Title.SNS_UNLINK), snsName), ToMessage(AlertDefinition.Message.CONFIRM_SNS_UNLINK), null, null, callback, "sfx_sys005");
		}

		/// <summary>
		/// SNS連携解除完了アラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="snsType"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreateSNSUnlinkCompleted(DisplayObjectContainer parent_mc, SNSType snsType, Action<IAlert, int> callback = null)
		{
			var snsName = SNSLinkHelper.GetSNSName(snsType);
			// The completion notice formats the name into both the title and the message.
			return Alert.Create(parent_mc, string.Format(ToTitle(AlertDefinition.Title.SNS_UNLINK), snsName), string.Format(ToMessage(AlertDefinition.Message.SNS_UNLINK_COMPLETED), snsName), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// エリア制限時のアラート
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <returns></returns>
		public static Alert CreateAreaLimit(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// There is no title, and this is a fixed area limit message.
			return Alert.Create(parent_mc, null, ToMessage(AlertDefinition.Message.AREA_LIMIT), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 逆転コインが足りない時.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreateCantPurchaseShortReverseCoin(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// SELL is the positive label and CLOSE the negative one, pointing the user at selling
			// to get reverse coins.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CHANGE_NOT), ToMessage(AlertDefinition.Message.PURCHASE_SHORT_REVERSE_COIN),
				ToLabel(AlertDefinition.Label.SELL), ToLabel(AlertDefinition.Label.CLOSE), callback, "sfx_sys005");
		}

		/// <summary>
		/// 現在、ショップカードの販売時間ではない此の事を伝えるアラートを生成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreatePurchaseCardSaleError(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// The out-of-schedule notice and the sale-enter notice below are fixed messages with
			// one close button.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SALE_OUT_OF_SCHEDULE), ToMessage(AlertDefinition.Message.PURCHASE_SALE_ERROR), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 販売時間だからショップを表示してほしいアラートを作成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreatePurchaseCardSaleEnter(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SALE_ENTER), ToMessage(AlertDefinition.Message.PURCHASE_SALE_ENTER), callback, "閉じる", "sfx_sys005");

		}

		/// <summary>
		/// ショップで交換した時の確認アラートを作成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreatePurchaseCardConfirm(DisplayObjectContainer parent_mc, ShopType shopType, string name, long coin, Action<IAlert, int> callback = null)
		{
			// The shop type is passed through, so the alert can show the right currency.
			var alert = new PurchaseCardConfirmAlert(shopType, name, coin, callback);
			alert.ShowAt(parent_mc, "sfx_sys005");
			return alert;
		}

		/// <summary>
		/// 下取り進化素材を現物+のショップ交換で交換した時の確認アラートを作成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static PurchaseEvoItemInputAlert CreatePurchaseEvoItemInput(DisplayObjectContainer parent_mc, string name, long reverseCoin, Action<IAlert, int> callback = null)
		{
			// The input alert receives the name, the unit reverse-coin price, the literal 1 and
			// the callback.
			var alert = new PurchaseEvoItemInputAlert(name, reverseCoin, 1, callback);
			alert.ShowAt(parent_mc, "sfx_sys005");
			return alert;
		}

		/// <summary>
		/// イベント券の交換した時の確認アラートを作成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreatePurchaseEventConfirm(DisplayObjectContainer parent_mc, string name, long reverseCoin, Action<IAlert, int> callback = null)
		{
			// The event ticket confirmation gets the name and the price.
			var alert = new PurchaseEventConfirmAlert(name, reverseCoin, callback);
			alert.ShowAt(parent_mc, "sfx_sys005");
			return alert;
		}

		/// <summary>
		/// ショップで購入した時にアラートを表示.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="name"></param>
		/// <param name="count"></param>
		/// <param name="usedCoin"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreatePurchaseCardCompleted(DisplayObjectContainer parent_mc, ShopType shopType, string name, int count, long usedCoin, Action<IAlert, int> callback = null)
		{
			var title = ToTitle(AlertDefinition.Title.CHANGED_BY_SHOP);
			// Any shop other than REVERSE_COIN is formatted as battle coins. Only REVERSE_COIN
			// uses the reverse-coin style.
			var coinString = (shopType != ShopType.REVERSE_COIN) ? HtmlUtils.BattleCoin(usedCoin) : HtmlUtils.ReverseCoin(usedCoin);
			// The coin name word follows the same shop-type test, so it always matches the
			// formatted amount.
			var coinName = (shopType != ShopType.REVERSE_COIN) ? "バトル" : "逆転";
			// Placeholders are filled as {0} for the styled card name, {1} for the count, {2} for
			// the styled amount and {3} for the coin name.
			var message = string.Format(ToMessage(AlertDefinition.Message.PURCHASED_CARD), HtmlUtils.CardName(name), count, coinString, coinName);
			return Alert.Create(parent_mc, title, message, callback, "閉じる", "sfx_sys005");

		}

		/// <summary>
		/// 下取り進化素材が現物+のショップで購入した時のアラートを表示.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="name"></param>
		/// <param name="count"></param>
		/// <param name="usedReverseCoin"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreatePurchaseEvoItemCompleted(DisplayObjectContainer parent_mc, string name, int count, long usedReverseCoin, Action<IAlert, int> callback = null)
		{
			var title = ToTitle(AlertDefinition.Title.CHANGED_BY_SHOP);
			// Placeholder {0} is the styled item name, {1} the count and {2} the styled reverse
			// coins.
			var message = string.Format(ToMessage(AlertDefinition.Message.PURCHASED_EVOITEM), HtmlUtils.EvoItemName(name), count, HtmlUtils.ReverseCoin(usedReverseCoin));
			return Alert.Create(parent_mc, title, message, callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// イベント券を購入した時のアラートを表示.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="name"></param>
		/// <param name="usedReverseCoin"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreatePurchaseEventCompleted(DisplayObjectContainer parent_mc, string name, long usedReverseCoin, Action<IAlert, int> callback = null)
		{
			var title = ToTitle(AlertDefinition.Title.CHANGED_BY_SHOP);
			// Placeholder {0} is the styled event name and {1} the styled reverse coins.
			var message = string.Format(ToMessage(AlertDefinition.Message.PURCHASED_EVENT), HtmlUtils.EventName(name), HtmlUtils.ReverseCoin(usedReverseCoin));
			// CHALLENGE is the positive label and CLOSE the negative one, so the caller can go
			// straight to the event.
			return Alert.Create(parent_mc, title, message, ToLabel(AlertDefinition.Label.CHALLENGE), ToLabel(AlertDefinition.Label.CLOSE), callback, "sfx_sys005");
		}

		/// <summary>
		/// ショップで交換したイベントが交換済みアラートを生成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="name"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreatePurchaseEventAlreadyExchanged(DisplayObjectContainer parent_mc, string name, Action<IAlert, int> callback = null)
		{
			var title = ToTitle(AlertDefinition.Title.CHANGE_EVENT_UNAVAILABLE);
			// The styled event name fills {0}. The out-of-schedule version below shares the same
			// title.
			var message = string.Format(ToMessage(AlertDefinition.Message.PURCHASED_EVENT_ALREADY_EXCHANGED), HtmlUtils.EventName(name));
			return Alert.Create(parent_mc, title, message, callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// ショップで交換したイベントが開催外のアラートを表示.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="name"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreatePurchaseEventOutOfSchedule(DisplayObjectContainer parent_mc, string name, Action<IAlert, int> callback = null)
		{
			var title = ToTitle(AlertDefinition.Title.CHANGE_EVENT_UNAVAILABLE);
			var message = string.Format(ToMessage(AlertDefinition.Message.PURCHASED_EVENT_OUT_OF_SCHEDULE), HtmlUtils.EventName(name));
			return Alert.Create(parent_mc, title, message, callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 即交換時のバトルコインが足りない時
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreateCantPurchaseShortBattleCoin(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// A fixed CHANGE_NOT notice for a battle coin shortfall.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CHANGE_NOT), ToMessage(AlertDefinition.Message.PURCHASE_SHORT_BATTLE_COIN), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 即交換時のクラスが足りないアラートを生成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="cardName"></param>
		/// <param name="needClassName"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreateCantPurchaseNotReachClass(DisplayObjectContainer parent_mc, string cardName, string needClassName, Action<IAlert, int> callback = null)
		{
			// Placeholder {0} is the styled card name and {1} the required class.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CHANGE_NOT), string.Format(ToMessage(AlertDefinition.Message.PURCHASE_NOT_REACH_CLASS), HtmlUtils.CardName(cardName), needClassName), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// 任意でミッションのクエストを再抽選する前に確認する為のアラートを生成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreateComfirmChangeMission(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// This uses the literal yes/no labels, as the name and comment confirms do.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.MISSION_CHANGE), ToMessage(AlertDefinition.Message.MISSION_CHANGE), "は い", "いいえ", callback, "sfx_sys005");
		}

		/// <summary>
		/// ミッション報酬を受け取った旨を伝えるアラートを生成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="name"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreateReceiveMissionReward(DisplayObjectContainer parent_mc, string name, Action<IAlert, int> callback = null)
		{
			string title = ToTitle(AlertDefinition.Title.MISSION_GET_REWARD);
			// The reward name fills {0}, styled with the evolution item helper.
			var message = string.Format(ToMessage(AlertDefinition.Message.MISSION_GET_REWARD), HtmlUtils.EvoItemName(name));
			// The label is null and the trailing key is "sfx_sys075_s".
			return Alert.Create(parent_mc, title, message, callback, null, "sfx_sys075_s");
		}

		/// <summary>
		/// 現在、ミッションの提供時間中ではないと伝えるアラートの生成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreateMissionOutOfSchedule(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			string title = ToTitle(AlertDefinition.Title.MISSION_OUT_OF_SCHEDULE);
			// A fixed message under its own title, with one close button.
			var message = ToMessage(AlertDefinition.Message.MISSION_OUT_OF_SCHEDULE);
			return Alert.Create(parent_mc, title, message, callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// ストックしている数が既に10個の状態で新規保存をしようとした時呼ばれるアラート.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateStockDeckMax(DisplayObjectContainer parent_mc, string deckName, Action<IAlert, int> callback = null)
		{
			// The deck name fills {0}, and YES and NO let the user choose whether to go on once
			// the stock is full.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_SAVE),
				String.Format(ToMessage(AlertDefinition.Message.STOCK_DECK_MAX), deckName), ToLabel(AlertDefinition.Label.YES), ToLabel(AlertDefinition.Label.NO), callback, "sfx_sys005");
		}


		/// <summary>
		/// 全てのカードがお気に入りに登録されている自動デッキはストックできない場合に表示されるアラート.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateStockDeckAllFavorite(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// LIST is the positive label and CLOSE the negative one.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_SAVE), ToMessage(AlertDefinition.Message.STOCK_DECK_ALL_FAVORITE),
				ToLabel(AlertDefinition.Label.LIST), ToLabel(AlertDefinition.Label.CLOSE), callback, "sfx_sys005");
		}

		/// <summary>
		/// デッキを上書き保存する時に呼ばれるアラート.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static InputStockDeckCommentAlert CreateInputStockDeckComment(DisplayObjectContainer parent_mc, string deckname, Action<IAlert, int> callback = null)
		{
			// The deck name is passed to the comment input before it is shown.
			var alert = new InputStockDeckCommentAlert(deckname, callback);
			alert.ShowAt(parent_mc, "sfx_sys005");
			return alert;
		}

		/// <summary>
		/// デッキの保存が成功したことを表すアラート.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateStockDeckSaved(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// A fixed saved notice under the DECK_SAVE title.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.DECK_SAVE), ToMessage(AlertDefinition.Message.STOCK_DECK_SAVED), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// デッキを読み込む確認をする為のアラートを作成.
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="deckType"></param>
		/// <param name="deckName"></param>
		/// <param name="stockDeckname"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreateStockDeckRead(DisplayObjectContainer parent_mc, string deckType, string deckName, string stockDeckname, Action<IAlert, int> callback = null)
		{
			// Placeholders are filled in order: {0} is the deck type, {1} the deck name and {2}
			// the stock deck name. The buttons are YES and NO.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.STOCK_DECK_READ), String.Format(ToMessage(AlertDefinition.Message.STOCK_DECK_READ), deckType, deckName, stockDeckname), ToLabel(AlertDefinition.Label.YES), ToLabel(AlertDefinition.Label.NO), callback, "sfx_sys005");
		}

		/// <summary>
		/// デッキを削除する確認をする為のアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreateStockDeckRemove(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// This reuses the STOCK_DECK_READ title. DELETE is the positive label and CLOSE the
			// negative one.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.STOCK_DECK_READ), ToMessage(AlertDefinition.Message.STOCK_DECK_DELETE), ToLabel(AlertDefinition.Label.DELETE), ToLabel(AlertDefinition.Label.CLOSE), callback, "sfx_sys005");
		}

		/// <summary>
		/// デッキのコメントを設定する時に呼ばれるアラート
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static InputCommentAlert CreateStockDeckChangeComment(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// It reuses InputCommentAlert with the stock-deck title, message and SAVE label, plus
			// the same literal 30.
			var alert = new InputCommentAlert(ToTitle(AlertDefinition.Title.STOCK_DECK_COMMENT_CHANGE), ToMessage(AlertDefinition.Message.STOCK_DECK_COMMENT_CHANGE), ToLabel(AlertDefinition.Label.SAVE), 30, callback);
			alert.ShowAt(parent_mc, "sfx_sys005");
			return alert;
		}

		/// <summary>
		/// スタンプの入手方法を表示するアラートを作成.
		/// </summary>
		/// <returns></returns>
		public static Alert CreateHowToGetThisStamp(DisplayObjectContainer parent_mc, string text, Action<IAlert, int> callback = null)
		{
			// The caller's how-to text fills {0}.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.HOWTOGET_STAMP), string.Format(ToMessage(AlertDefinition.Message.HOWTOGET_STAMP), text), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// スタンプを変更しようとした時の確認用のアラートを作成.
		/// </summary>
		/// <returns></returns>
		public static Alert CreateChangeStampOtherPage(DisplayObjectContainer parent_mc, int topage, int frompage, Action<IAlert, int> callback = null)
		{
			// Placeholder {0} is topage and {1} is frompage, and the buttons are YES and NO.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CHANGE_STAMP_OTHERPAGE), string.Format(ToMessage(AlertDefinition.Message.CHANGE_STAMP_OTHERPAGE), topage, frompage),
				ToLabel(AlertDefinition.Label.YES), ToLabel(AlertDefinition.Label.NO), callback, "sfx_sys005");
		}

		/// <summary>
		/// 変更スタンプと設定スタンプが同じページの時のアラートを作成.
		/// </summary>
		/// <returns></returns>
		public static Alert CreateChangeStampSamePage(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// The same-page version asks a fixed question with YES and NO.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CHANGE_STAMP_SAMEPAGE), ToMessage(AlertDefinition.Message.CHANGE_STAMP_SAMEPAGE),
				ToLabel(AlertDefinition.Label.YES), ToLabel(AlertDefinition.Label.NO), callback, "sfx_sys005");
		}

		/// <summary>
		/// スタンプを一度に選択できる上限よりも多く選択した時のアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="maxNum"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantSelectStampForTooMany(DisplayObjectContainer parent_mc, int maxNum, Action<IAlert, int> callback = null)
		{
			// The maximum fills {0} of SELECT_AT_ONCE.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.STAMP_SETTINGS), string.Format(ToMessage(AlertDefinition.Message.SELECT_AT_ONCE), maxNum), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// お気に入りカードが足りない時の処理
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateSelectFavoriteShort(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// The literal 1 fills {0}, so the message always asks for at least one favourite.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SELECT_FAVORITE), string.Format(ToMessage(AlertDefinition.Message.SHORT_FAVORITE_SELECTED), 1), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// お気に入り選択数の上限に達した時
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="maxNum"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static Alert CreateCantFavoriteForTooMany(DisplayObjectContainer parent_mc, int maxNum, Action<IAlert, int> callback = null)
		{
			// The favourite limit fills {0}.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.SELECT_FAVORITE), string.Format(ToMessage(AlertDefinition.Message.CANT_FAVORITE_FOR_TOO_MANY), maxNum), callback, "閉じる", "sfx_sys005");
		}

		/// <summary>
		/// キャッシュ削除実行前の確認アラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreateClearCacheUnused(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// Null labels give a default two-button confirm before the cache is cleared.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CLEAR_CACHE_UNUSED), ToMessage(AlertDefinition.Message.CLEAR_CACHE_UNUSED), null, null, callback, "sfx_sys005");

		}

		/// <summary>
		/// キャッシュ削除の結果をあらわすアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="isConfirmation">確認か完了か</param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreateClearCache(DisplayObjectContainer parent_mc, bool isConfirmation, Action<IAlert, int> callback = null)
		{
			// Both AlertDefinition choices use null labels and the CLEAR_CACHE title.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.CLEAR_CACHE),
				ToMessage(isConfirmation ? AlertDefinition.Message.CLEAR_CACHE : AlertDefinition.Message.CLEAR_CACHE_CONFIRMATION), null, null, callback, "sfx_sys005");
		}

		/// <summary>
		/// サポートアラートを生成する
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="selectCallback"></param>
		/// <returns></returns>
		public static SupportAlert CreateSupport(DisplayObjectContainer parent_mc, Action<IAlert, int> selectCallback)
		{
			// The support alert takes only the selection callback, and it is shown on the parent
			// right after construction.
			var alert = new SupportAlert(selectCallback);
			alert.ShowAt(parent_mc, "sfx_sys005");
			return alert;
		}

		/// <summary>
		/// 購入確認が完了したことのアラートを作成
		/// </summary>
		/// <param name="parent_mc"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static IAlert CreatePurchaseRecoveryCheckCompleted(DisplayObjectContainer parent_mc, Action<IAlert, int> callback = null)
		{
			// A completion notice under the PURCHASE_COMPLETED title.
			return Alert.Create(parent_mc, ToTitle(AlertDefinition.Title.PURCHASE_COMPLETED), ToMessage(AlertDefinition.Message.PURCHASE_UNINTERRUPTED), callback, "閉じる", "sfx_sys005");
		}

		#region Utils
		/// <summary>
		/// Thin wrappers that keep the factory calls short. Each one forwards to the matching
		/// AlertDefinition lookup.
		/// </summary>
		private static string ToTitle(AlertDefinition.Title title)
		{
			return AlertDefinition.EnumToTitle(title);
		}

		private static string ToLabel(AlertDefinition.Label label)
		{
			return AlertDefinition.EnumToLabel(label);
		}

		private static string ToMessage(AlertDefinition.Message message)
		{
			return AlertDefinition.EnumToMessage(message);
		}
		#endregion
	}
}
