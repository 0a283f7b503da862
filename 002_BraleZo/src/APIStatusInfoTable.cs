/*
 * Maps each API client status to a registered info record holding a type (NORMAL, SYSTEM or
 * UNKNOWN) and a player-facing message, and turns a status into the text the player sees. The
 * static constructor builds the dictionary once by calling Register, which calls Add for each
 * status. Add logs and skips any status already present, so the first registration of a status
 * wins. GetInfo is the only reader of the table, and IsSystemError and GetMessage both go through
 * it. A missing entry counts as not a system error but still gets the generic system message, and
 * GetMessage appends the status in brackets when debug mode is on or the status is registered as
 * SYSTEM.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// APIクライアントでのエラーをまとめたテーブル
/// </summary>
public static class APIStatusInfoTable {
	/// <summary>
	/// Generic fallback text. GetMessage uses it for statuses that were never registered, and
	/// Register also uses it as the message of many statuses; being const, every use is the same
	/// string.
	/// </summary>
	private const string SYSTEM_ERROR_MESSAGE = "システムエラーが発生しました。しばらくしてからもう一度お試しください。";
	/// <summary>
	/// Keyed by status. Add fills it only while the static constructor runs, and after that it is
	/// only read. Readonly fixes the dictionary reference, not its contents.
	/// </summary>
	private static readonly Dictionary<APIStatus, APIStatusInfo> mTable;

	/// <summary>
	/// 静的コンストラクタ
	/// </summary>
	static APIStatusInfoTable() {
		// The dictionary must exist before Register runs, because every Add call checks and writes
		// mTable; swapping these two lines would make the first Add throw.
		mTable = new Dictionary<APIStatus, APIStatusInfo>();
		// The runtime runs this static constructor once, before the first access to any static
		// member, so callers of GetInfo, IsSystemError or GetMessage always find Register's
		// entries in place.
		Register();
	}

	/// <summary>
	/// APIクライアント拡張エラー情報を返す
	/// </summary>
	/// <param name="status">エラー</param>
	/// <returns></returns>
	public static APIStatusInfo GetInfo(APIStatus status) {

		// 登録されているなら返す
		if (mTable.ContainsKey(status)) {
			// A registered status returns the same APIStatusInfo instance each time, the one
			// created once in Add, so every caller gets that shared object.
			return mTable[status];
		}

		// An unregistered status yields null rather than an exception, so every caller must check
		// for it; IsSystemError and GetMessage both do.
		return null;
	}

	/// <summary>
	/// True only when the status is registered and its type is SYSTEM; NORMAL, UNKNOWN and
	/// unregistered statuses all give false. Example: ERRORS_DECK_SHORTCOST gives true, while
	/// ERRORS_PVPBATTLE_PENALTYNOW gives false even though its message is the generic system text.
	/// </summary>
	public static bool IsSystemError(APIStatus status) {
		// Going through GetInfo keeps the handling of unregistered statuses in one place.
		APIStatusInfo info = GetInfo(status);

		// An unregistered status is not treated as a system error here, even though GetMessage
		// shows the generic system message for it.
		if (info == null) {
			return false;
		}

		// The decision rests on the registered type alone, not on whether the message equals
		// SYSTEM_ERROR_MESSAGE.
		return info.Type == APIStatusType.SYSTEM;
	}

	/// <summary>
	/// Builds the text in two steps: it picks the registered message or the generic fallback, then
	/// it may append the status in brackets after a blank line. Because of the fallback, a status
	/// with no entry still gets a message instead of null.
	/// </summary>
	public static string GetMessage(APIStatus status) {
		string message = null;
		// info stays null for an unregistered status, and that null selects the fallback branch
		// below.
		APIStatusInfo info = GetInfo(status);

		// 登録されているなら登録されているメッセージ
		if (info != null) {
			// Registered text is used unchanged, whatever it contains; Register stores some
			// entries with String.Empty, and those keep that text here instead of the fallback.
			message = info.Message;
		}
		// システムエラー
		else {
			// Reached only for statuses that were never passed to Add. Any status left out of
			// Register therefore still produces a readable message.
			message = SYSTEM_ERROR_MESSAGE;
		}

		// デバッグ設定が有効、または、システムエラーならetailsエラー情報を付加する
		if (BraleZo.ReversiD.Models.StaticData.Instance.EnabledDebugMode || 
		    IsSystemError(status)) {
			// The suffix is a blank line followed by the status's ToString() text in brackets.
			// Example: ERRORS_SESSION_EXPIRED is SYSTEM, so even with debug mode off the result is
			// SYSTEM_ERROR_MESSAGE plus that bracketed suffix. An unregistered status with debug
			// mode off gets no suffix, because IsSystemError returns false for it; with debug mode
			// on, every status gets one.
			message += "\n\n[" + status.ToString() + "]";
		}

		// The message part is always present; the bracketed part is added only in the two cases
		// above.
		return message;
	}

	/// <summary>
	/// エラー登録
	/// </summary>
	static void Register() {
		// Order matters only for duplicates. Add keeps the first entry for a status and only logs
		// later ones, so a status added twice here keeps its earlier type and message.
		Add(APIStatus.STATUS_EMPTY, APIStatusType.NORMAL, "ステータスがありません。");
		Add(APIStatus.UNREGISTER_ERROR, APIStatusType.SYSTEM, "クライアントで未登録のエラーが発生しました。");
		Add(APIStatus.JSON_INVALID, APIStatusType.SYSTEM, "JSONのパースに失敗しました。");
		Add(APIStatus.RESPONSE_TEXT_INVALID, APIStatusType.NORMAL, "レスポンスのデータが不正です。");
		Add(APIStatus.JSON_PARSING_PHASE_EXCEPTION, APIStatusType.SYSTEM, "想定外の例外が発生しました。");
		// From here through LOCATION_INVALID the message is the status name written out as text.
		// With type NORMAL, GetMessage returns just that text, with no bracketed suffix, unless
		// debug mode is on.
		Add(APIStatus.HTTP_STATUS_CODE, APIStatusType.NORMAL, "HTTP_STATUS_CODE");
		Add(APIStatus.WEB_EXCEPTION, APIStatusType.NORMAL, "WEB_EXCEPTION");
		Add(APIStatus.EXCEPTION, APIStatusType.NORMAL, "EXCEPTION");
		Add(APIStatus.FACEBOOK_LOGIN_ERROR, APIStatusType.NORMAL, "FACEBOOK_LOGIN_ERROR");
		Add(APIStatus.TWITTER_LOGIN_ERROR, APIStatusType.NORMAL, "TWITTER_LOGIN_ERROR");
		Add(APIStatus.LINE_LOGIN_ERROR, APIStatusType.NORMAL, "LINE_LOGIN_ERROR");
		Add(APIStatus.LOCATION_INVALID, APIStatusType.NORMAL, "LOCATION_INVALID");
		Add(APIStatus.PARAMETER_INVALID, APIStatusType.NORMAL, "リクエストのパラメータが不正です。");
		// Messages with embedded "\n" line breaks keep them in GetMessage's output. Because this
		// entry is SYSTEM, the bracketed status is appended after that text.
		Add(APIStatus.MISMATCH_PLAYERID, APIStatusType.SYSTEM, "予期せぬエラーが発生しました。以下情報を添えて、お問い合わせください。\n\n・どのような操作によってエラーが発生したかできる限りご記載ください。\n・このエラー画面のキャプチャを添付してください。");
		Add(APIStatus.ERRORS_ADDDEVICE_INVALIDPASSCODE, APIStatusType.NORMAL, "入力された引継ぎパスワードは間違っています。再度入力してください。");
		Add(APIStatus.ERRORS_ADDDEVICE_NOSUCHFACEBOOKID, APIStatusType.NORMAL, "指定されたFacebookのアカウントと連携したゲームアカウントがありません。連携設定したFacebookのアカウントをご確認ください。");
		Add(APIStatus.ERRORS_ADDDEVICE_PASSCODEEXPIRED, APIStatusType.NORMAL, "入力された引継ぎパスワードは有効期限切れです。新しい引継ぎパスワードを発行し、それを入力してください。");
		// Every status registered with SYSTEM type and SYSTEM_ERROR_MESSAGE shows the player the
		// same sentence. Only the bracketed status that GetMessage appends for SYSTEM entries
		// tells them apart on screen.
		Add(APIStatus.ERRORS_BATTLENO_INVALIDFORMAT, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_BATTLENO_NOTMATCHLASTPLAY, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_BATTLESTART_CANNOTPLAYFIRSTPLAYSTAGE, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_BATTLESTART_NOSUCHSTAGE, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		// A NORMAL entry like this shows only its own message unless debug mode is on.
		Add(APIStatus.ERRORS_BATTLESTART_OUTOFSCHEDULE, APIStatusType.NORMAL, "このイベントは現在は挑戦できません。開催時間をご確認ください。");
		Add(APIStatus.ERRORS_BATTLESTART_SHORTSTAMINA, APIStatusType.NORMAL, "体力が足りません。");
		Add(APIStatus.ERRORS_BATTLESTART_TITANCONQUESTED, APIStatusType.NORMAL, "全ての巨神が倒されたため、参加できません。またの挑戦をお待ちしております。");
		Add(APIStatus.ERRORS_BATTLESTART_TITANUSERCONQUESTLIMIT, APIStatusType.NORMAL, "これ以上この巨神を倒すことはできません。またの挑戦をお待ちしております。");
		// Custom text with SYSTEM type still gets the bracketed status appended, since the suffix
		// depends on the type and not on the message.
		Add(APIStatus.ERRORS_BATTLESTART_UNAVAILABLESTAGE, APIStatusType.SYSTEM, "この巨神とは対戦できません。再起動して再度ご確認ください。");
		Add(APIStatus.ERRORS_BUYITEM_LIMITCOUNT, APIStatusType.NORMAL, "購入可能数が上限に達しており、これ以上購入できません。");
		Add(APIStatus.ERRORS_CARD_NOCARD, APIStatusType.NORMAL, "指定されたキャラは存在しません。");
		Add(APIStatus.ERRORS_CARDBOX_INVALIDCARDLEVEL, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_CARDBOX_NOSUCHCARD, APIStatusType.SYSTEM, "指定の駒が見つかりません。再起動して再度ご確認ください。");
		Add(APIStatus.ERRORS_CONSUMEVC_SHORTAGEVC, APIStatusType.SYSTEM, "必要な星のかけらが、所持数を上回っています。ご確認の上もう一度お試しください。");
		Add(APIStatus.ERRORS_CREATEPASSCODE_FAILURE, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_CREATESESSION_INVALIDCHECKSUM, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_CREATESESSION_INVALIDUUID, APIStatusType.SYSTEM, "他の端末にデータの引継ぎを行ったか、その他の理由によりこの端末が無効化されたため、プレイできません。データの引継ぎをした場合、再度この端末にデータの引継ぎをすることでプレイできるようになります。");
		Add(APIStatus.ERRORS_CREATEUUID_ALREADYEXISTUSERID, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_DECK_CARDSETLIMITOVER, APIStatusType.SYSTEM, "駒の使用制限数を超えた駒が含まれています。該当する駒を外してもう一度お試しください。");
		Add(APIStatus.ERRORS_DECK_DECK1CANNOTREMOVE, APIStatusType.SYSTEM, "デッキNo.1は削除することができません。");
		Add(APIStatus.ERRORS_DECK_INVALIDPARAM, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_DECK_NOLEADERINLIST, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_DECK_NOSUCHDECK, APIStatusType.NORMAL, "指定されたデッキが見つかりませんでした。");
		Add(APIStatus.ERRORS_DECK_SHORTCARDCOUNT, APIStatusType.NORMAL, "デッキの駒が16枚ありません。確認してもう一度お試しください。");
		Add(APIStatus.ERRORS_DECK_SHORTCOST, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_EVOITEM_NOEVOITEM, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_EVOLUTIONCARD_CANNOTEVOLVE, APIStatusType.SYSTEM, "この駒は進化できません。");
		Add(APIStatus.ERRORS_EVOLUTIONCARD_INVALIDCOST, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_EVOLUTIONCARD_INVALIDELEMENT, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_EVOLUTIONCARD_SHORTEVOITEM, APIStatusType.SYSTEM, "必要な進化アイテムが不足しています。再起動して再度ご確認ください。");
		Add(APIStatus.ERRORS_EVOLUTIONCARD_SHORTLEVEL, APIStatusType.SYSTEM, "この駒はレベルが最大でないため、まだ進化できません。");
		Add(APIStatus.ERRORS_FIRSTPLAY_INVALIDLOGID, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_FIRSTPLAY_INVALIDSTEP, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_FRIEND_ALREADYFRIEND, APIStatusType.NORMAL, "すでに戦友になっています。");
		Add(APIStatus.ERRORS_FRIEND_CANNOTFRIENDYOURSELF, APIStatusType.NORMAL, "自分とは戦友になれません。");
		Add(APIStatus.ERRORS_FRIEND_MAXFRIENDCOUNTFROM, APIStatusType.NORMAL, "自分の戦友の数が上限に達していて、戦友になれませんでした。");
		Add(APIStatus.ERRORS_FRIEND_MAXFRIENDCOUNTTO, APIStatusType.NORMAL, "相手の戦友の数が上限に達していて、戦友になれませんでした。");
		Add(APIStatus.ERRORS_FRIENDREQUEST_NOHELPER, APIStatusType.NORMAL, "助っ人はいなかったので戦友になれませんでした。");
		Add(APIStatus.ERRORS_GACHA_EXPIRED, APIStatusType.NORMAL, "このガチャは既に販売終了しています。");
		Add(APIStatus.ERRORS_GACHA_INVALIDTYPE, APIStatusType.SYSTEM, "このガチャは現在引くことができません。再起動して再度ご確認ください。");
		Add(APIStatus.ERRORS_GACHA_NOTHINGTOCHOICE, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_GACHA_OVERLIMITPERDAY, APIStatusType.NORMAL, "本日のガチャの制限回数に達しています。リセットされるまでお待ちください。");
		Add(APIStatus.ERRORS_GACHA_SHORTAGEVC, APIStatusType.SYSTEM, "星のかけらが不足しています。ご確認の上もう一度お試しください。");
		Add(APIStatus.ERRORS_GACHA_SHORTGOLD, APIStatusType.SYSTEM, "ゴールドが不足しています。再起動して再度ご確認ください。");
		Add(APIStatus.ERRORS_GENERATESESSION_EXISTSOTHERSESSION, APIStatusType.NORMAL, "前回、別の端末でログインされています。そちらの端末を無効にしてこの端末でログインしますか？");
		Add(APIStatus.ERRORS_GENERATESESSION_INVALIDUSER, APIStatusType.SYSTEM, "このアカウント「XXXX」は無効化されました。心当たりがない場合は、お問い合わせください。");
		// This status and the next share identical text but stay separate keys, so each needs its
		// own Add call.
		Add(APIStatus.ERRORS_HELPER_ALREADYUSETOKEN, APIStatusType.SYSTEM, "指定した助っ人が参加できません。もう一度選びなおしてください。");
		Add(APIStatus.ERRORS_HELPER_INVALIDTOKEN, APIStatusType.SYSTEM, "指定した助っ人が参加できません。もう一度選びなおしてください。");
		Add(APIStatus.ERRORS_MAINTENANCE, APIStatusType.SYSTEM, "サーバメンテナンス中です。\nおそれいりますが、今しばらくお待ちください。");
		Add(APIStatus.ERRORS_MEMBER_FACEBOOKALREADYLINKED, APIStatusType.NORMAL, "指定されたFacebookのアカウントは、他のゲームアカウントと連携しています。解除して、今お使いのアカウントと連携しますか？");
		Add(APIStatus.ERRORS_MEMBER_FACEBOOKLINK, APIStatusType.NORMAL, "Facebookとの連携が失敗しました。しばらくしてからもう一度お試しください。");
		Add(APIStatus.ERRORS_MEMBER_NOUSER, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_MESSAGE_NOFRIENDREQUEST, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_MESSAGE_NOMESSAGE, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_MESSAGE_NOSUCHMESSAGE, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_MESSAGE_NOSUCHTYPE, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_POWERUPCARD_ALREADYMAXLEVEL, APIStatusType.SYSTEM, "この駒はすでにレベル・スキルレベル・コンボスキル全て最大になっています。再起動して再度ご確認ください。");
		Add(APIStatus.ERRORS_POWERUPCARD_CALCEXPWRONG, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_POWERUPCARD_CALCGOLDWRONG, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_POWERUPCARD_CALCSKILL1LVUPRATEWRONG, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_POWERUPCARD_CALCSKILL2LVUPRATEWRONG, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_POWERUPCARD_INCLUDEBUSY, APIStatusType.SYSTEM, "デッキに含まれている駒は強化の素材にできません。再起動して再度ご確認ください。");
		Add(APIStatus.ERRORS_POWERUPCARD_INCLUDEPROTECTED, APIStatusType.SYSTEM, "保護中の駒は強化の素材にできません。再起動して再度ご確認ください。");
		Add(APIStatus.ERRORS_POWERUPCARD_MATERIALCONTAINSBASE, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_POWERUPCARD_SHORTGOLD, APIStatusType.SYSTEM, "ゴールドが不足しています。再起動して再度ご確認ください。");
		Add(APIStatus.ERRORS_PURCHASE_ALREADYCANCELLED, APIStatusType.NORMAL, "この購入はGoogle側でキャンセルされました。Googleのアカウント情報をご確認ください。");
		Add(APIStatus.ERRORS_PURCHASE_NOSUCHPRODUCTID, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_PURCHASE_RECEIPTALREADYUSED, APIStatusType.NORMAL, "この購入は正常に終了しています。");
		Add(APIStatus.ERRORS_PURCHASE_RECEIPTCHECKFAILURE, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		// UNKNOWN is not SYSTEM, so IsSystemError returns false for these entries and they get no
		// suffix outside debug mode. This entry's message is a dotted key string, and GetMessage
		// returns it as is.
		Add(APIStatus.ERRORS_PVPBATTLE_ALREADYNOGAME, APIStatusType.UNKNOWN, "errors.pvpbattle.alreadynogame");
		// The String.Empty entries here and below are still registered, so GetMessage uses their
		// text rather than the fallback; only debug mode adds anything to it.
		Add(APIStatus.ERRORS_PVPBATTLE_NOPENALTY, APIStatusType.UNKNOWN, System.String.Empty);
		Add(APIStatus.ERRORS_PVPBATTLE_NOSUCHTYPE, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_PVPBATTLE_NOTYETABSOLVE, APIStatusType.UNKNOWN, System.String.Empty);
		Add(APIStatus.ERRORS_PVPBATTLE_OPPONENTPENALTYNOW, APIStatusType.UNKNOWN, System.String.Empty);
		// NORMAL type paired with SYSTEM_ERROR_MESSAGE: the player sees the generic system text
		// without the bracketed status outside debug mode, and IsSystemError returns false.
		Add(APIStatus.ERRORS_PVPBATTLE_PENALTYNOW, APIStatusType.NORMAL, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_PVPBATTLE_NOSUCHGAME, APIStatusType.NORMAL, System.String.Empty);
		Add(APIStatus.ERRORS_PVPBATTLENO_INVALIDFORMAT, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_PVPBATTLENO_NOTMATCHLASTPLAY, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_REGIST_CONFLICTRESULT, APIStatusType.UNKNOWN, System.String.Empty);
		Add(APIStatus.ERRORS_REGIST_NOSUCHSTATUS, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_REGIST_NOSUCHRESULT, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_REGIST_STRANGER, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_REGISTPROGRESS_NOSUCHSTATUS, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_SALECARD_INCLUDEBUSY, APIStatusType.SYSTEM, "デッキに含まれている駒は売却できません。デッキから外してください。");
		Add(APIStatus.ERRORS_SALECARD_INCLUDEPROTECTED, APIStatusType.SYSTEM, "保護中の駒は売却できません。保護を外してください。");
		Add(APIStatus.ERRORS_SALEEVOITEM_SHORTCOUNT, APIStatusType.SYSTEM, "所持数を超える進化アイテムを売却しようとしています。個数を確認してください。");
		Add(APIStatus.ERRORS_SESSION_EXPIRED, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_SESSION_INVALID, APIStatusType.SYSTEM, "他の端末にデータの引継ぎを行ったか、その他の理由によりこの端末が無効化されたため、プレイできません。データの引継ぎをした場合、再度この端末にデータの引継ぎをすることでプレイできるようになります。");
		Add(APIStatus.ERRORS_SETAGERANGE_NOSUCHRANGE, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_START_STRANGER, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_TEXT_INCLUDENGWORD, APIStatusType.NORMAL, "NGワードが含まれています。もう一度お試しください。");
		Add(APIStatus.ERRORS_TEXT_INVALIDCHARS, APIStatusType.NORMAL, "端末特有の文字が含まれています。削除した後に、もう一度お試しください。");
		Add(APIStatus.ERRORS_TUTORIAL_INVALIDSTATUS, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_TUTORIAL_INVALIDSTEP, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_TUTORIAL_INVALIDVALUE, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_TUTORIAL_NOTOOLARGE, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_UQID_INVALID, APIStatusType.NORMAL, "指定されたプレイヤーIDが間違っています。正しいプレイヤーIDを入力してください。");
		// Same text as ERRORS_UQID_INVALID on the line above; both are NORMAL, so the player
		// cannot tell them apart unless debug mode adds the status.
		Add(APIStatus.ERRORS_UQID_INVALIDFORMAT, APIStatusType.NORMAL, "指定されたプレイヤーIDが間違っています。正しいプレイヤーIDを入力してください。");
		Add(APIStatus.ERRORS_USEITEM_INVALIDCOUNT, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_USEITEM_NOSUCHITEM, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_USEITEM_NOUSABLEITEM, APIStatusType.SYSTEM, "このアイテムは使用することができません。再起動して再度ご確認ください。");
		Add(APIStatus.ERRORS_USEITEM_SHORTCOUNT, APIStatusType.SYSTEM, "このアイテムは必要な個数ありません。再起動して再度ご確認ください。");
		Add(APIStatus.ERRORS_RECOVERY_STAMINAALREADYMAX, APIStatusType.NORMAL, "体力は既に上限まで回復しています");
		// Same pairing as ERRORS_PVPBATTLE_PENALTYNOW: generic system text with NORMAL type, so
		// there is no suffix outside debug mode.
		Add(APIStatus.ERRORS_SAKASHOPLAYERTOKEN_EXPIRED, APIStatusType.NORMAL, SYSTEM_ERROR_MESSAGE);
		Add(APIStatus.ERRORS_VC_ALREADYVCLIMIT, APIStatusType.NORMAL, "購入可能数が上限に達しており、これ以上購入できません。");
		// SYSTEM type with its own message, so this status always carries the bracketed suffix.
		Add(APIStatus.ERRORS_PVPBATTLE_INVALIDCOLOSSEUMID, APIStatusType.SYSTEM, "エラーが発生しました。再起動して再度ご確認ください。");
		Add(APIStatus.ERRORS_PVPBATTLE_COLOSSEUMOUTOFSCHEDULE, APIStatusType.NORMAL, "このコロシアムは対象期間外です");
		Add(APIStatus.ERRORS_PVPBATTLE_COLOSSEUMSHORTCLASS, APIStatusType.NORMAL, "そのコロシアムに参加するためのクラスが不足しています");
		Add(APIStatus.ERRORS_ADDDEVICE_PASSCODEALREADYUSED, APIStatusType.NORMAL, "機種変更出来ません。使用済みの引継ぎパスワードです。");
		Add(APIStatus.ERRORS_ADDDEVICE_REACHLIMITADDDEVICE, APIStatusType.NORMAL, "今月はもう引継ぎパスワードでのデータ引継ぎはできません。\nご注意ください。\n\n※SNS連携でのデータ引継ぎに回数制限はありません。");
		Add(APIStatus.ERRORS_ADDDEVICE_UNAVAILABLE, APIStatusType.NORMAL, "現在機種変更出来ません。しばらく時間を置いてから再度お試し下さい。");
		Add(APIStatus.ERRORS_ACTIVATEDEVICE_ACTIVATETOKENEXPIRED, APIStatusType.NORMAL, "機種変更出来ません。\nアクティベートトークンが執行しています。\n機種変更元の端末で再度、引継ぎパスワードを発行してください。");
		Add(APIStatus.ERRORS_LILIA_INVALIDNO, APIStatusType.NORMAL, "リリアなびの番号が不正です。");
		Add(APIStatus.ERRORS_LILIA_INVALIDVALUE, APIStatusType.NORMAL, "リリアなびの値が不正です。");
		Add(APIStatus.ERRORS_PURCHASE_ALREADYSYNC, APIStatusType.NORMAL, "購入処理は、既にサーバで同期されています。");
		Add(APIStatus.ERRORS_BATTLESTART_BONUSOUTOFSCHEDULE, APIStatusType.NORMAL, "バトルボーナスのスケジュール外のためバトルできません。");
		Add(APIStatus.ERRORS_PVPBATTLE_BONUSOUTOFSCHEDULE, APIStatusType.NORMAL, "PvPバトルボーナスのスケジュール外のためバトルできません。");
		// Same text and SYSTEM type as MISMATCH_PLAYERID. Only the appended bracketed status
		// distinguishes the two in GetMessage's output.
		Add(APIStatus.ERRORS_UPDATESAKASHOTOKEN_OTHERID, APIStatusType.SYSTEM, "予期せぬエラーが発生しました。以下情報を添えて、お問い合わせください。\n\n・どのような操作によってエラーが発生したかできる限りご記載ください。\n・このエラー画面のキャプチャを添付してください。");
		Add(APIStatus.ERRORS_DECK_CUPOUTOFSCHEDULE, APIStatusType.NORMAL, "カップ戦専用デッキの使用期間外です。");
		Add(APIStatus.ERRORS_CUPINFO_CUPOUTOFSCHEDULE, APIStatusType.NORMAL, "カップ戦が期間外のため、データを取得できません。");
		Add(APIStatus.ERRORS_RANKING_CUPOUTOFSCHEDULE, APIStatusType.NORMAL, "ランキング取得期間外のため、カップ戦のランキングを取得できません。");
		Add(APIStatus.ERRORS_MATCHING_CANNOTJOIN, APIStatusType.NORMAL, "現在、このバトルのご利用を制限させていただいております。");
		Add(APIStatus.ERRORS_PVPBATTLE_NOTALLOWNPC, APIStatusType.NORMAL, "対戦相手が無効のため、バトルできません。再度お試しください。");
		Add(APIStatus.ERRORS_PVPBATTLE_INVALIDCUPID, APIStatusType.NORMAL, "カップ戦のデータが無効のため、バトルできません。再度お試しください。");
		Add(APIStatus.ERRORS_PVPBATTLE_CUPOUTOFSCHEDULE, APIStatusType.NORMAL, "カップ戦のバトル期間外のため、バトルを開始できません。");
		Add(APIStatus.ERRORS_PURCHASE_REACHLIMITSALETIMES, APIStatusType.NORMAL, "購入可能回数に達しており、購入できません。");
		Add(APIStatus.ERRORS_GACHA_VCCOUNTWRONG, APIStatusType.NORMAL, "ガチャを実行できません。しばらく時間を置いてから再度お試し下さい。");
		Add(APIStatus.ERRORS_BUYCARD_NOSUCHGOODS, APIStatusType.NORMAL, "その商品は見つかりません。");
		Add(APIStatus.ERRORS_BUYCARD_OUTOFSCHEDULE, APIStatusType.NORMAL, "その商品は現在お取り扱いしていません。");
		Add(APIStatus.ERRORS_BUYEVOITEM_NOSUCHGOODS, APIStatusType.NORMAL, "その商品は見つかりません。");
		Add(APIStatus.ERRORS_BUYEVOITEM_OUTOFSCHEDULE, APIStatusType.NORMAL, "その商品は現在お取り扱いしていません。");
		Add(APIStatus.ERRORS_CONSUMEREVERSECOIN_SHORTAGEREVERSECOIN, APIStatusType.NORMAL, "消費逆転コイン枚数が所持数を上回っています。");
		Add(APIStatus.ERRORS_MEMBER_TWITTERLINK, APIStatusType.NORMAL, "Twitterとの連携が失敗しました。しばらくしてからもう一度お試しください。");
		Add(APIStatus.ERRORS_MEMBER_TWITTERALREADYLINKED, APIStatusType.NORMAL, "指定されたTwitterのアカウントは、他のゲームアカウントと連携しています。解除して、今お使いのアカウントと連携しますか？");
		Add(APIStatus.ERRORS_MEMBER_LINELINK, APIStatusType.NORMAL, "LINEとの連携が失敗しました。しばらくしてからもう一度お試しください。");
		Add(APIStatus.ERRORS_MEMBER_LINEALREADYLINKED, APIStatusType.NORMAL, "指定されたLINEのアカウントは、他のゲームアカウントと連携しています。解除して、今お使いのアカウントと連携しますか？");
		Add(APIStatus.ERRORS_ADDDEVICE_NOSUCHTWITTERID, APIStatusType.NORMAL, "指定されたTwitterのアカウントと連携したゲームアカウントがありません。連携設定したTwitterのアカウントをご確認ください。");
		Add(APIStatus.ERRORS_ADDDEVICE_NOSUCHLINEID, APIStatusType.NORMAL, "指定されたLINEのアカウントと連携したゲームアカウントがありません。連携設定したLINEのアカウントをご確認ください。");
		Add(APIStatus.ERRORS_TWITTER_INVALIDTOKEN, APIStatusType.NORMAL, "Twitterとの連携が失敗したため、Twitterからログアウトしました。もう一度お試しください。");
		Add(APIStatus.ERRORS_TWITTER_RATELIMIT, APIStatusType.NORMAL, "現在Twitter連携が出来ません。しばらくしてからもう一度お試しください。");
		Add(APIStatus.ERRORS_BATTLESTART_DECKCOSTOVER, APIStatusType.NORMAL, "デッキがコストオーバーしているため、開始できません。");
		Add(APIStatus.ERRORS_BATTLESTART_DECKINCOMPLETE, APIStatusType.NORMAL, "デッキが不完全なため、開始できません。");
		Add(APIStatus.ERRORS_PVPBATTLE_DECKCOSTOVER, APIStatusType.NORMAL, "デッキがコストオーバーしているため、開始できません。");
		Add(APIStatus.ERRORS_PVPBATTLE_DECKINCOMPLETE, APIStatusType.NORMAL, "デッキが不完全なため、開始できません。");
		Add(APIStatus.ERRORS_REBUILDDECK_LEADERINVALID, APIStatusType.NORMAL, "デッキのリーダーカードが含まれています。");
		Add(APIStatus.ERRORS_REBUILDDECK_DECKBUILDIMPOSSIBLE, APIStatusType.NORMAL, "デッキを1つも作成できなくなるので進化の素材にできません。");
		Add(APIStatus.ERRORS_EVOLUTIONCARD_MATERIALCONTAINSBASE, APIStatusType.NORMAL, "ベースカードが素材カードリスト内に存在しています。");
		Add(APIStatus.ERRORS_EVOLUTIONCARD_INVALIDEVOLUTIONCARDID, APIStatusType.NORMAL, "進化後のカードが見つかりません。");
		Add(APIStatus.ERRORS_EVOLUTIONCARD_SHORTCARD, APIStatusType.NORMAL, "進化素材カード消費数が所持数を上回っています。");
		Add(APIStatus.ERRORS_EVOLUTIONCARD_INCLUDEPROTECTED, APIStatusType.NORMAL, "進化素材カード中に保護中のものが含まれています。");
		Add(APIStatus.ERRORS_GACHA_NOSUCHGACHA, APIStatusType.NORMAL, "指定されたガチャは見つかりません。");
		Add(APIStatus.ERRORS_GACHA_NOTSUPPORTBINGO, APIStatusType.NORMAL, "指定されたガチャはビンゴをサポートしていません。");
		Add(APIStatus.ERRORS_PVPBATTLE_TRIALDECKNOTAVAILABLE, APIStatusType.NORMAL, "お試しデッキが使用できないタイプのバトルです。");
		Add(APIStatus.ERRORS_BUYCARD_REACHLIMITCOUNT, APIStatusType.NORMAL, "商品交換可能回数の上限に到達しているため、交換できません。");
		Add(APIStatus.ERRORS_BUYEVENT_NOSUCHGOODS, APIStatusType.NORMAL, "逆転コインショップにその商品は見つかりません。");
		Add(APIStatus.ERRORS_BUYEVENT_OUTOFSCHEDULE, APIStatusType.NORMAL, "その商品は現在お取り扱いしていません。");
		Add(APIStatus.ERRORS_BUYEVENT_ALREADYOPEN, APIStatusType.NORMAL, "開催中のイベントは再交換することはできません。");
		Add(APIStatus.ERRORS_BUYEVENT_REACHLIMITCOUNT, APIStatusType.NORMAL, "商品購入可能回数の上限に到達しているため、購入できません。");
		Add(APIStatus.ERRORS_MISSION_NOTOPEN, APIStatusType.NORMAL, "ミッションをまだ利用できません。");
		Add(APIStatus.ERRORS_INVALID_MISSIONKIND, APIStatusType.NORMAL, "ミッション種別が不正です。");
		Add(APIStatus.ERRORS_INVALID_MISSIONDATA, APIStatusType.NORMAL, "ミッション情報が不正です。");
		Add(APIStatus.ERRORS_MISSION_INVALIDSTATUS, APIStatusType.NORMAL, "ミッション状態が不正です。");
		Add(APIStatus.ERRORS_MISSION_OUTOFSCHEDULE, APIStatusType.NORMAL, "ミッション開催期間外です。");
		Add(APIStatus.ERRORS_MISSION_ALREADYCHANGED, APIStatusType.NORMAL, "すでにデイリーミッションを入替え済みです。");
		Add(APIStatus.ERRORS_MISSION_INVALIDCHANGEID, APIStatusType.NORMAL, "デイリーミッション入替え対象のIDが不正です。");
		Add(APIStatus.ERRORS_MISSION_ALREADYCLEARED, APIStatusType.NORMAL, "デイリーミッション入替え対象のミッションがすでにクリア済みです。");
		Add(APIStatus.ERRORS_MISSION_INVALIDMISSIONID, APIStatusType.NORMAL, "ミッションIDが不正です。");
		Add(APIStatus.ERRORS_MISSION_INVALIDMISSIONDATA, APIStatusType.NORMAL, "ミッションデータが不正です。");
		Add(APIStatus.ERRORS_MISSION_INVALIDTOTALMISSIONNO, APIStatusType.NORMAL, "累計ミッションで対象のミッションNoではありません。");
		Add(APIStatus.ERRORS_BATTLESTART_SHORTCLASS, APIStatusType.NORMAL, "そのイベントに参加するためのクラスが不足しています。");
		Add(APIStatus.ERRORS_REFERENCE_INCLUDENOTHELD, APIStatusType.NORMAL, "所持していないコマの図鑑情報が含まれています。");
		Add(APIStatus.ERRORS_RECEIVEGIFT_NOSUCHGIFTID, APIStatusType.NORMAL, "指定されたギフトIDは存在しません。");
		Add(APIStatus.ERRORS_CLASSMATCH_INVALIDSEASON, APIStatusType.NORMAL, "指定されたシーズンが不正です。");
		Add(APIStatus.ERRORS_CLASSMATCHMATCHING_OUTOFSCHEDULE, APIStatusType.NORMAL, "指定されたシーズンもしくは日付は期間外です。");
		Add(APIStatus.ERRORS_GACHA_INVALIDCLASS, APIStatusType.NORMAL, "クラスが変わったため、このガチャはもう引けません。");
		Add(APIStatus.ERRORS_PVPBATTLE_INVALIDCLASSMATCHSEASON, APIStatusType.NORMAL, "指定されたシーズンの形式が不正です。");
		Add(APIStatus.ERRORS_PVPBATTLE_INVALIDCLASSMATCHDATE, APIStatusType.NORMAL, "指定された日付の形式が不正です。");
		Add(APIStatus.ERRORS_PVPBATTLE_CLASSMATCHSEASONOUTOFSCHEDULE, APIStatusType.NORMAL, "指定されたシーズンは期間外です。");
		Add(APIStatus.ERRORS_STOCKDECK_NOSUCHDECKID, APIStatusType.NORMAL, "指定されたIDは存在しません。");
		Add(APIStatus.ERRORS_STOCKDECK_NOSUCHDECKTYPE, APIStatusType.NORMAL, "指定されたタイプは存在しません。");
		Add(APIStatus.ERRORS_STOCKDECK_REACHLIMITSTOCKCNT, APIStatusType.NORMAL, "保存できる上限に達しているが、削除候補が存在しません。（全てお気に入りに登録されています）");
		Add(APIStatus.ERRORS_STOCKDECK_CUPOUTOFSCHEDULE, APIStatusType.NORMAL, "カップ戦のスケジュール範囲外です。");
		Add(APIStatus.ERRORS_STOCKDECK_NOSUCHDECKNO, APIStatusType.NORMAL, "指定されたデッキNoは存在しません。");
		Add(APIStatus.ERRORS_STOCKDECK_INVALIDNAME, APIStatusType.NORMAL, "デッキ名が不正です。");
		Add(APIStatus.ERRORS_DECK_INVALIDNAME, APIStatusType.NORMAL, "デッキ名に使用できない文字が含まれているため、保存できませんでした。名前を変更して、再度お試しください。");
		Add(APIStatus.ERROES_BUYCARD_SHORTCLASS, APIStatusType.NORMAL, "その商品を購入するためのクラスが不足しています。");
		Add(APIStatus.ERRORS_CONSUMEBATTLECOIN_SHORTAGEBATTLECOIN, APIStatusType.NORMAL, "消費バトルコイン枚数が所持数を上回っています。");
		Add(APIStatus.ERRORS_SETHELPER_INVALIDELEMENT, APIStatusType.NORMAL, "助っ人駒の属性が不正です。");
		Add(APIStatus.ERRORS_STOCKDECK_INVALIDALLCARD, APIStatusType.NORMAL, "全ての駒が無効化されているため、読み込みできません。");
		Add(APIStatus.ERRORS_BATTLE_INVALIDCOLOSSEUMID, APIStatusType.NORMAL, "コロシアムIDが正しく有りません。");
		Add(APIStatus.ERRORS_BATTLESTART_CLASSOUTOFRANGE, APIStatusType.NORMAL, "そのイベントに参加するためのクラスが範囲外です。");
		Add(APIStatus.ERRORS_BATTLESTART_RANKOUTOFRANGE, APIStatusType.NORMAL, "そのイベントに参加するためのランクが範囲外です。");
		Add(APIStatus.ERRORS_BATTLESTART_AGAINSTOFFICIALRULE, APIStatusType.NORMAL, "そのイベントに参加するための公式ルールに違反しています。");
		// This and ERRORS_PVPBATTLESTART_ASSETUNMATCHED share one message; the table only supplies
		// the text, and whatever happens after it is shown lies outside this class.
		Add(APIStatus.ERRORS_BATTLESTART_ASSETUNMATCHED, APIStatusType.NORMAL, "アセットが更新されました。タイトル画面に戻り最新のアセットをダウンロードします。");
		Add(APIStatus.ERRORS_PVPBATTLESTART_CLASSOUTOFRANGE, APIStatusType.NORMAL, "そのイベントに参加するためのクラスが範囲外です。");
		Add(APIStatus.ERRORS_PVPBATTLESTART_RANKOUTOFRANGE, APIStatusType.NORMAL, "そのイベントに参加するためのランクが範囲外です。");
		Add(APIStatus.ERRORS_PVPBATTLESTART_AGAINSTOFFICIALRULE, APIStatusType.NORMAL, "そのイベントに参加するための公式ルールに違反しています。");
		Add(APIStatus.ERRORS_PVPBATTLESTART_ASSETUNMATCHED, APIStatusType.NORMAL, "アセットが更新されました。タイトル画面に戻り最新のアセットをダウンロードします。");
		Add(APIStatus.ERRORS_FAVORITE_INVALIDCARDCOUNT, APIStatusType.NORMAL, "お気に入り駒の指定は1以上6以下である必要があります。");
		Add(APIStatus.ERRORS_POWERUPCARD_INCLUDEFAVORITE, APIStatusType.NORMAL, "素材カード中にお気に入り設定中のものが含まれています。");
		Add(APIStatus.ERRORS_EVOLUTIONCARD_INCLUDEFAVORITE, APIStatusType.NORMAL, "進化素材カード中にお気に入り設定中のものが含まれています。");
		Add(APIStatus.ERRORS_SALECARD_INCLUDEFAVORITE, APIStatusType.NORMAL, "売却カード中にお気に入り設定中のものが含まれています。");
		Add(APIStatus.ERRORS_BATTLE_CLASSUNDECIDED, APIStatusType.NORMAL, "そのイベントに参加するためのクラスが未決定です。");
		Add(APIStatus.ERRORS_PVPBATTLE_CLASSUNDECIDED, APIStatusType.NORMAL, "そのイベントに参加するためのクラスが未決定です。");
		Add(APIStatus.ERRORS_PVPBATTLE_REACHLIMITBATTLECNT, APIStatusType.NORMAL, "バトル回数の上限に達しているため、実行できません。");
		Add(APIStatus.ERRORS_STAMP_NOSTAMP, APIStatusType.NORMAL, "マスタに存在しないスタンプです。");
		Add(APIStatus.ERRORS_STAMPSAVE_STAMPDUPLICATED, APIStatusType.NORMAL, "同じスタンプが複数箇所に指定されています。");
		Add(APIStatus.ERRORS_STAMPSAVE_NOSUCHSTAMP, APIStatusType.NORMAL, "所持していないスタンプが指定されています。");
		Add(APIStatus.ERRORS_BWMATCHINFO_BWMATCHOUTOFSCHEDULE, APIStatusType.NORMAL, "指定された白黒マッチIDは、期間外です。");
		Add(APIStatus.ERRORS_BWMATCHFRIEND_BWMATCHOUTOFSCHEDULE, APIStatusType.NORMAL, "指定された白黒マッチIDは、期間外です。");
		Add(APIStatus.ERRORS_BWMATCHFRIEND_NOSUCHTEAM, APIStatusType.NORMAL, "指定されたチームは存在しません。");
		Add(APIStatus.ERRORS_BWMATCHJOIN_BWMATCHOUTOFSCHEDULE, APIStatusType.NORMAL, "指定された白黒マッチIDは、期間外です。");
		Add(APIStatus.ERRORS_BWMATCHJOIN_NOSUCHTEAM, APIStatusType.NORMAL, "指定されたチームは存在しません。");
		Add(APIStatus.ERRORS_BWMATCHJOIN_ALREADYJOIN, APIStatusType.NORMAL, "既に白黒マッチのチームに参加済みです。");
		Add(APIStatus.ERRORS_RANKING_BWMATCHOUTOFSCHEDULE, APIStatusType.NORMAL, "指定された白黒マッチIDは、期間外です。");
		Add(APIStatus.ERRORS_PVPBATTLESTART_AGAINSTDECKTYPE, APIStatusType.NORMAL, "指定されたデッキタイプではありません。");
		Add(APIStatus.ERRORS_PVPBATTLE_INVALIDBWMATCHID, APIStatusType.NORMAL, "指定された白黒マッチIDは不正です。");
		Add(APIStatus.ERRORS_PVPBATTLE_BWMATCHOUTOFSCHEDULE, APIStatusType.NORMAL, "指定された白黒マッチIDは、期間外です。");
		Add(APIStatus.ERRORS_PVPBATTLE_BWMATCHSAMETEAM, APIStatusType.NORMAL, "同じチーム同士で対戦することはできません。");
		Add(APIStatus.ERRORS_POWERUPCARD_CALCHPPLUSWRONG, APIStatusType.NORMAL, "クライアントで計算されたHPプラス加算値とサーバのそれが合致しません。");
		// Adding a status means adding one more Add call in Register. A status with no Add call
		// falls back to the generic message and counts as non-system.
		Add(APIStatus.ERRORS_POWERUPCARD_CALCATTACKPLUSWRONG, APIStatusType.NORMAL, "クライアントで計算された攻撃力プラス加算値とサーバのそれが合致しません。");
	}

	/// <summary>
	/// Statusと文言を登録する
	/// </summary>
	/// <param name="status">API Status</param>
	/// <param name="message">ユーザに通知するメッセージ</param>
	static void Add(APIStatus status, APIStatusType type, string message) {

		// 登録済みかチェック
		if (mTable.ContainsKey(status)) {
			// A duplicate is reported through UnityEngine's Debug.LogError and otherwise ignored,
			// so the static constructor keeps running and the earlier entry stays as it was.
			Debug.LogError("status:" + status + "はすでに登録済みです。実装を確認してください。");
			// Returning before the write is what keeps the first registration; without it, the
			// indexer assignment below would replace the existing entry.
			return;
		}

		// 登録
		APIStatusInfo info = new APIStatusInfo(status, message, type);
		// Thanks to the ContainsKey check above, this assignment only ever adds a new key. Note
		// that APIStatusInfo's constructor takes status, message, type, an order that differs from
		// Add's status, type, message.
		mTable[status] = info;
	}
}
