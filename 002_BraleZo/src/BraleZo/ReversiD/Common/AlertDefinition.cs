/*
 * Maps three enums of alert-dialog keys (titles, messages and button labels) to fixed Japanese
 * display strings, held in three private static readonly dictionaries that are built once when the
 * class is first used. Callers pick a key and fetch its text through EnumToTitle, EnumToMessage
 * (or the ToMessage extension, which forwards to it) or EnumToLabel. Each of these does a plain
 * indexer lookup, so a key with no entry in its table raises KeyNotFoundException. Many texts
 * carry composite-format placeholders such as {0}, and they are returned unfilled for the caller
 * to format. The three GetAll methods copy one table's values into a new list.
 */
using System.Collections.Generic;
using System.Linq;

namespace BraleZo.ReversiD.Common
{
    /// <summary>
    /// 確認ダイアログの定義クラス
    /// </summary>
    public static class AlertDefinition
    {
        /// <summary>
        /// アラートダイアログのタイトル定義
        /// </summary>
		public enum Title
		{
            /// <summary>
            /// Members take implicit int values from 0 in declaration order, so INFO is 0 and
            /// PUSH_TOKEN is 1. Inserting a member in the middle shifts every later value. That
            /// matters to any code that stores or casts these numbers, but not to the titles table,
            /// which is keyed on the enum itself. Each new member needs a matching titles entry, or
            /// EnumToTitle throws for it.
            /// </summary>
            INFO,
			PUSH_TOKEN,
			PUSH_NOTIFICATION,
			STAR_PIECE,
			RECOVERY_STAMINA,
			SHORT_STORAGE,
			ACCOUNT_BAN,
			MAINTENANCE,
			SESSION,
			DOWNLOAD_ERROR,
			APP_UPDATE,
			SHORT_GOLD,
			DEACTIVE_EVENT,
			SHORT_STAMINA,
			/// <summary>
			/// BATTLE and EXIST_UNCOMPLETE_BATTLE map to the same title text, so different keys do
			/// not guarantee different captions.
			/// </summary>
			BATTLE,
			PICTURE_BOOK,
			POWER_UP,
			POWER_UP_CONFIRM,
            POWER_UP_SKILL,
			EVOLUTION,
            /// <summary>
            /// The title for this key is "{0}確認", so it comes back with an unfilled slot. Shown
            /// without formatting, the braces would appear literally.
            /// </summary>
            EVOLUTION_CONFIRM,
			SELL,
			SELL_CONFIRM,
			SELL_COMPLETE,
			SALE_EVO_ITEM,
            SALE_OUT_OF_SCHEDULE,
            SALE_ENTER,
			DECK_EDIT_AUTO,
			DECK_EDIT,
			CHANGE_LEADER,
			UNAVAILABLE_ITEM,
			ADD_CARD_BOX,
			FRIEND_DELETE,
			FRIEND,
			FRIEND_INTRODUCE,
			FRIEND_INTRODUCE_CODE,
			USER_NAME_INPUT,
			USER_NAME_CONFIRM,
			DECK_NAME_INPUT,
			CHANGE_SUCCESS,
			CHANGE_FAILURE,
			INPUT_USER_COMMENT,
			INPUT_USER_COMMENT_CONFIRM,
			MESSAGE_LIST,
			HISTORY,
			DISPLAY_PASSCODE,
			/// <summary>
			/// SNS_LINK and SNS_UNLINK titles are also format strings with a {0} slot, like the
			/// SNS_LINK_COMPLETED and SNS_UNLINK_COMPLETED messages.
			/// </summary>
			SNS_LINK,
			SNS_UNLINK,
            CHANGE_DEVICE,
			EXCEPTION,
            /// <summary>
            /// PREMIUM_GACHA_CONFIRM and GOLD_GACHA_CONFIRM share one title string, so
            /// GetAllTitleString returns that string twice.
            /// </summary>
            PREMIUM_GACHA_CONFIRM,
            GOLD_GACHA_CONFIRM,
            /// <summary>
            /// The titles entry for this key, and for CLIPBOARD_COPY, is null rather than text.
            /// EnumToTitle therefore returns null for both, and callers showing a title must allow
            /// for it.
            /// </summary>
            USER_ID_COPY,
            CARD_HAVE_COUNT,
            CLIPBOARD_COPY,
            SEARCH_OPPONENT,
            CLEAR_CACHE,
            CLEAR_CACHE_UNUSED,
            ASSET_MODIFIED,
            CLEAR_COLOSSEUM,
            CLASS_LIMTED_EVENT,
            ERROR,
            PROBLEM_REPORT,
            DECK_RULE,
            /// <summary>
            /// CHANGE_NOT and CHANGE_EVENT_UNAVAILABLE map to the same title text.
            /// </summary>
            CHANGE_NOT,
            CHANGED_BY_SHOP,
            CHANGE_CARD,
            CHANGE_EVOITEM,
            MISSION_CHANGE,
            MISSION_GET_REWARD,
            MISSION_OUT_OF_SCHEDULE,
            CHANGE_EVENT,
            CHANGE_EVENT_UNAVAILABLE,
            GIFT_RECEIVE_ALL,
            DECK_SAVE,
            STOCK_DECK_COMMENT_CHANGE,
            STOCK_DECK_READ,
            SUPPORT,
            PURCHASE_COMPLETED,
            SELECT_FAVORITE,
            PVP_PENALTY_NOW,
            PVP_PENALTY_COMPLETE,
            EXIST_UNCOMPLETE_BATTLE,
            HOWTOGET_STAMP,
            CHANGE_STAMP_OTHERPAGE,
            CHANGE_STAMP_SAMEPAGE,
            STAMP_SETTINGS
		};


        /// <summary>
        /// アラートダイアログのメッセージ定義
        /// </summary>
		public enum Message
		{
			/// <summary>
			/// Values run from 0 in declaration order, as in Title. The messages table lists its
			/// entries in a different order in places, for example the CONFIRM_POWER_UP_* keys.
			/// This is harmless because lookups go by key, but each member still needs its own
			/// entry, or EnumToMessage and ToMessage throw KeyNotFoundException.
			/// </summary>
			FINISHED_BETA,
			CONFIRM_APP_QUIT,
			/// <summary>
			/// SHORT_STAR_PIECE and SHORT_STAR_PIECE_DISABLED both take the missing count in {0}.
			/// The DISABLED text is the same sentence without the question about buying.
			/// </summary>
			SHORT_STAR_PIECE,
			SHORT_STAR_PIECE_DISABLED,
			ALREADY_MAX_STAMINA,
			NOT_FOUND,
			SHORT_STORAGE,
			APP_FIRST_OFFICIAL_UPDATE,
			/// <summary>
			/// This text takes three slots: {0} the app name inside 「」, {1} the latest version and
			/// {2} the version in use. Formatting it with fewer than three arguments makes
			/// string.Format throw FormatException.
			/// </summary>
			APP_UPDATE,
			SHORT_GOLD,
			DEACTIVE_EVENT,
			SHORT_STAMINA,
			EMPTY_OPPONENT,
			OFFLINE_OPPONENT,
            UNKNOWN_REFERENCE_CARD,
            POWER_UP_MAX_LEVEL_ALREADY,
			POWER_UP_REINFORCE_TYPE,
			POWER_UP_MAX_LEVEL_AFTER,
			POWER_UP_A_RANK_NORMAL_CARDS,
			/// <summary>
			/// {0} is the maximum number of materials that can be selected.
			/// </summary>
			CANT_POWER_UP_FOR_TOO_MANY,
			CANT_POWER_UP_FOR_LEADER_CARD,
			CANT_POWER_UP_FOR_FAVORITE_CARD,
			CANT_POWER_UP_FOR_DECK_CREATE,
			CANT_POWER_UP_FOR_TARGET,
			CANT_POWER_UP_FOR_PROTECTED_MATERIAL,
			CANT_POWER_UP_USELESS,
			/// <summary>
			/// The text is "{0}" followed by a newline and the fixed question, so {0} is filled
			/// with whatever text should stand above the question.
			/// </summary>
			CONFIRM_POWER_UP_STATE_CHECK,
            CONFIRM_POWER_UP_MAX_PRIMARY_SKILL_RATE,
            CONFIRM_POWER_UP_MAX_SECONDARY_SKILL_RATE,
            CONFIRM_POWER_UP_MAX_PRIMARY_SKILL,
            CONFIRM_POWER_UP_MAX_SECONDARY_SKILL,
            CONFIRM_POWER_UP_USING_DECK,
            CONFIRM_POWER_UP_USING_HELPER,
            CONFIRM_POWER_UP_HAS_PULS,
            CONFIRM_POWER_UP_ALREADY_OVERFLOW_HP_PLUS,
            CONFIRM_POWER_UP_ALREADY_OVERFLOW_ATK_PLUS,
			/// <summary>
			/// {0} is the amount by which the HP plus value would go over its maximum. The
			/// ALREADY_OVERFLOW keys above take no argument and only state that the value is at its
			/// maximum.
			/// </summary>
			CONFIRM_POWER_UP_OVERFLOW_HP_PLUS,
			CONFIRM_POWER_UP_OVERFLOW_ATK_PLUS,
			/// <summary>
			/// Three slots: {0} the source piece, {1} the result, and {2} the word placed directly
			/// before させますか. All three arguments are required.
			/// </summary>
			CONFIRM_EVOLUTION,
			CANT_EVOLUTION,
			CANT_EVOLUTION_FOR_TARGET,
			CANT_EVOLUTION_FOR_MISMATCH_ITEM,
			CANT_EVOLUTION_FOR_TOO_MANY_ITEM,
			CANT_EVOLUTION_FOR_LEADER_CARD,
			CANT_EVOLUTION_FOR_FAVORITE_CARD,
			CANT_EVOLUTION_FOR_CREATE_DECK,
			CANT_EVOLUTION_FOR_PROTECT,
			/// <summary>
			/// Unlike CONFIRM_POWER_UP_STATE_CHECK, which fixes the action in the string, this text
			/// takes the leading text in {0} and the action name in {1}.
			/// </summary>
			EVOLUTION_STATE_CHECK,
			/// <summary>
			/// EVOLUTION_USING_DECK, EVOLUTION_USING_HELPER and EVOLUTION_HAS_PLUS carry the same
			/// texts as CONFIRM_POWER_UP_USING_DECK, USING_HELPER and HAS_PULS. Each of those
			/// strings therefore appears twice in GetAllMessageString.
			/// </summary>
			EVOLUTION_USING_DECK,
			EVOLUTION_USING_HELPER,
			EVOLUTION_HAS_PLUS,
			/// <summary>
			/// {0} is the per-sale cap. CANT_SALE_FOR_EMPTY below takes no argument.
			/// </summary>
			CANT_SALE_FOR_TOO_MANY,
			CANT_SALE_FOR_LEADER_CARD,
			CANT_SALE_FOR_FAVORITE_CARD,
			CANT_SALE_FOR_CREATE_DECK,
			CANT_SALE_FOR_PROTECT,
			CANT_SALE_FOR_EMPTY,
			SALE_CARD_STATE_CHECK,
			SALE_CARD,
			INCLUDE_A_RANK_NORMAL_CARDS_SALE,
			/// <summary>
			/// Four slots: {0} the name, {1} the count, {2} the gold total and {3} the coin total.
			/// Formatting with ("X", 3, 900, 30) gives "Xを3体、合計900ゴールドと30逆転コインで売却しました。".
			/// </summary>
			CARD_SALE_AFTER,
			INVALID_INPUT_EVO_ITEM,
			/// <summary>
			/// Three slots: {0} the item, {1} the count and {2} the gold total. It has no coin
			/// slot, unlike CARD_SALE_AFTER.
			/// </summary>
			SALE_EVOLUTION_ITEM_RESULT,
			AUTO_DECK_CONFIRM,
			AUTO_DECK_FAILURE_HAVE_CARDS,
			AUTO_DECK_FAILURE_COST_OVER,
			/// <summary>
			/// The GOD, EVIL and DRAGON texts write the threshold of 10 pieces into the sentence,
			/// and the mixed-deck text writes 4. These are not slots, so a change to those numbers
			/// means editing the strings too.
			/// </summary>
			AUTO_DECK_FAILURE_GOD_NOT_ENOUGH,
			AUTO_DECK_FAILURE_EVIL_NOT_ENOUGH,
			AUTO_DECK_FAILURE_DRAGON_NOT_ENOUGH,
			AUTO_DECK_FAILURE_DECK_NOT_ENOUGH,
			AUTO_DECK_FAILURE_BEST_EFFORT_BUT_ERROR,
			AUTO_DECK_FAILURE_FOR_ALREADY_SELETED,
			REMOVE_DECK_CONFIRM,
			INVALID_DECK_NO,
			CANT_EDIT_DECK_REASON_COST_MAX,
			CANT_EDIT_DECK_REASON_BUSY,
			/// <summary>
			/// {0} is how many copies of this piece a deck may hold.
			/// </summary>
			CANT_EDIT_DECK_REASON_SAME_CARD_LIMIT,
			CANT_EDIT_DECK_REASON_FULL,
			CANT_EDIT_DECK_REASON_SHORT_CARD,
			INCOMPLETE_DECK_REASON_COSTOVER,
			CANT_CHANGE_LEADER,
			UNAVAILABLE_ITEM,
			RECOVERY_STAMINA_FOR_BATTLE_CONFIRM,
			RECOVERY_STAMINA_CONFIRM,
			/// <summary>
			/// This text has seven slots, {0} to {6}. In order they are the star-piece cost, the
			/// total increase and the per-box increase, then the current count and maximum for the
			/// normal box and for the reinforce box. Every one of the seven arguments must be
			/// passed.
			/// </summary>
			ADD_CARD_BOX_CONFIRM,
			CONTINUE_GAME_CONFIRM,
			RECOVERY_STAMINA,
			ADD_CARD_BOX,
			CONTINUE_GAME,
			STAR_PIECE_PURCHASED,
            SPECIAL_PACK_PURCHASED,
            RECOVERY_PURCHASE_SUCCESS,
			REMAINING_PURCHASED_RECEIPT_INVALID,
			REMAINING_PURCHASED_RECEIPT_CONFIRM,
            FRIEND_DELETE,
            FRIEND_DELETE_RESULT,
            FRIEND_APPLY_SUCCESS,
			FRIEND_APPLY_MAX,
			FRIEND_AGREE_MAX,
			FRIEND_REQUEST_EMPTY,
			FRIEND_AGREE_RESULT,
            FRIEND_DISAGREE_RESULT,
			FRIEND_INTRODUCE_COPY,
			SEND_INTRODUCE_CODE,
			/// <summary>
			/// The 8-character limit here and the 10-character limit in DECK_NAME_INPUT are written
			/// into the text. INPUT_USER_COMMENT and STOCK_DECK_COMMENT_CHANGE instead take their
			/// limit in {0}.
			/// </summary>
			USER_NAME_INPUT_NEW,
			USER_NAME_INPUT_FIRST,
			/// <summary>
			/// USER_NAME_CONFIRM and INPUT_USER_COMMENT_CONFIRM share one text, which wraps {0} in
			/// literal double quotes.
			/// </summary>
			USER_NAME_CONFIRM,
			DECK_NAME_INPUT,
			CHANGE_USER_NAME_SUCCESS,
			INPUT_USER_COMMENT,
			INPUT_USER_COMMENT_CONFIRM,
			CHANGE_USER_COMMENT_SUCCESS,
			MESSAGE_LIST_EMPTY,
			HISTORY_EMPTY,
			CONFIRM_SNS_LINK,
			CONFIRM_SNS_UNLINK,
			FACEBOOK_LINK,
			TWITTER_LINK,
            SNS_LINK_COMPLETED,
            SNS_UNLINK_COMPLETED,
            CANT_SNS_LINK_FOR_ALREADY,
			RECOVERY_QUEST,
			CONFIRM_DISPOSE_QUEST,
			/// <summary>
			/// {0} is the version at which the battle stopped and {1} is the current version.
			/// </summary>
			RECOVERY_QUEST_FAILED,
			RECOVERY_CLASS_MATCH,
			AUTO_BATTLE_END,
			RECOVERY_PVP_CONFIRM,
            /// <summary>
            /// {0} is placed on its own line after the question.
            /// </summary>
            DEBUG_CONFIRM,
            PREMIUM_GACHA_CONFIRM,
            LILIA_GACHA_CONFIRM,
            GOLD_GACHA_CONFIRM,
            USER_ID_COPY,
            /// <summary>
            /// Five slots: {0} the box name, then the current count and maximum for the normal box
            /// ({1}, {2}) and for the reinforce box ({3}, {4}).
            /// </summary>
            MAX_BOX_SLOT,
            CLIPBOARD_COPY,
            CANNOT_SEARCH_OWN_ID,
            CLEAR_CACHE,
            CLEAR_CACHE_CONFIRMATION,
            CLEAR_CACHE_UNUSED,
            CLEAR_CACHE_COMPLETED,
			ASSET_MODIFIED,
			ASSET_DOWNLOAD_ERROR,
            ASSET_DOWNLOAD_UNAUTH_ACCESS_ERROR1,
            ASSET_DOWNLOAD_UNAUTH_ACCESS_ERROR2,
            ASSET_DOWNLOAD_UNAUTH_ACCESS_ERROR3,
            ASSET_DOWNLOAD_UNAUTH_ACCESS_ERROR4,
            AREA_LIMIT,
            CLEAR_COLOSSEUM,
            SHORT_CLASS_ID,
            CHANGE_DEVICE_FLOW_ERROR,
            CHANGE_DEVICE_MAX,
            /// <summary>
            /// {0} is the number of transfers still allowed. CHANGE_DEVICE_MAX and
            /// CHANGE_DEVICE_NO_LIMIT take no argument.
            /// </summary>
            CHANGE_DEVICE_REST,
            CHANGE_DEVICE_NO_LIMIT,
            /// <summary>
            /// RECOVERY_PURCHASE_CONFIRM and UNCOMPLETE_PURCHASE_SYNC have nearly the same wording,
            /// and neither takes an argument.
            /// </summary>
            RECOVERY_PURCHASE_CONFIRM,
            UNCOMPLETE_PURCHASE_SYNC,
            PROBLEM_REPORT_SUCCESS,
            CONFIRM_MAIL_APP,
			PURCHASE_SHORT_REVERSE_COIN,
			/// <summary>
			/// {2} and {3} sit next to each other before コイン with no separator, so whatever the
			/// caller passes for them is joined directly.
			/// </summary>
			PURCHASED_CARD,
			PURCHASED_EVOITEM,
			PURCHASE_SALE_ERROR,
			PURCHASE_SALE_ENTER,
			MISSION_CHANGE,
			MISSION_GET_REWARD,
			MISSION_OUT_OF_SCHEDULE,
			PURCHASED_EVENT,
			PURCHASED_EVENT_ALREADY_EXCHANGED,
			PURCHASED_EVENT_OUT_OF_SCHEDULE,
			/// <summary>
			/// {0} is the largest number of gifts taken at once.
			/// </summary>
			GIFT_RECEIVEALL_CONFIRM,
			STOCK_DECK_MAX,
			STOCK_DECK_ALL_FAVORITE,
			STOCK_DECK_SAVE_POSSIBLE,
			STOCK_DECK_SAVED,
			STOCK_DECK_COMMENT_CHANGE,
			/// <summary>
			/// Three slots: {0} and {1} name the deck being overwritten, and {2} names the stored
			/// deck being read.
			/// </summary>
			STOCK_DECK_READ,
			STOCK_DECK_DELETE,
			PURCHASE_SHORT_BATTLE_COIN,
			PURCHASE_NOT_REACH_CLASS,
			SALE_FROM_CARD_BOX,
			SALE_OVER_A_RANK_NORMAL_CARD,
			PURCHASE_UNINTERRUPTED,
			SHORT_FAVORITE_SELECTED,
			CANT_FAVORITE_FOR_TOO_MANY,
			/// <summary>
			/// The text wraps {0} in an inline &lt;font color=...&gt; tag, which is returned
			/// verbatim. PVP_PENALTY_BATTLE_AI has the same sentence without the time line.
			/// </summary>
			PVP_PENALTY_NOW,
			PVP_PENALTY_COMPLETE,
			EXIST_UNCOMPLETE_BATTLE,
			PVP_PENALTY_BATTLE_AI,
			PVP_CUP_TODAY_BATTLE_LIMIT,
			PVP_CUP_NO_BATTLE_AVAILABLE,
			/// <summary>
			/// The text is only "{0}", so the whole message is whatever the caller formats into it.
			/// </summary>
			HOWTOGET_STAMP,
			/// <summary>
			/// {0} appears twice, so both places show the same page. Formatting with (2, 3) gives
			/// "このスタンプは2ページ目で使われています。2ページ目から削除して3ページ目に移動しますか？".
			/// </summary>
			CHANGE_STAMP_OTHERPAGE,
			CHANGE_STAMP_SAMEPAGE,
			SELECT_AT_ONCE,
            /// <summary>
            /// NO_ERROR maps to real text, like any other key, rather than to an empty string or
            /// null. Members added after it leave all earlier values unchanged.
            /// </summary>
            NO_ERROR
		};


        /// <summary>
        /// アラートダイアログのラベル定義
        /// </summary>
		public enum Label
		{
			/// <summary>
			/// Values count from 0 in declaration order. Several label texts put a space between
			/// characters, such as "購 入" and "O K", and EnumToLabel returns them with that spacing.
			/// </summary>
			TWITTER,
			OFFICIAL_SITE,
			BUY,
			DEBUG_MAIL,
			INQUIRE,
			QUIT,
			CONTINUE,
			UPDATE,
			LATER,
			SELL,
			CLOSE,
			POWER_UP,
            SUSPEND,
			CONFIRM,
			RELEASE,
			CANCEL,
			INPUT_COMPLETE,
			YES,
			NO,
			OK,
			VIEW_RESULT,
			INTRODUCE,
			ADD_CARD_BOX,
			DOWNLOAD,
            DISCARD_SNAPSHOOT,
			TO_CLASS_MATCH,
			CHANGE,
			RETRY,
			CHALLENGE,
			RECEIVE,
			RECEIVE_ALL,
			RECEIVE_ALL_EXCLUDE_CARD,
			LIST,
			SAVE,
			DELETE,
			EVOLVE,
			/// <summary>
			/// C# allows the trailing comma after the last enum member. A label added here needs
			/// its own entry in labels, or EnumToLabel throws.
			/// </summary>
			RECEIVE_ALL_EXCLUDE_REINFORCE_CARD,
		};


        /// <summary>
        /// 指定したメッセージ列挙を文字列メッセージに変換する
        /// </summary>
        /// <param name="m">変換したいメッセージ</param>
        /// <returns>列挙に対応した文字列メッセージ</returns>
		public static string ToMessage(this Message m)
		{
			// Forwards to EnumToMessage, so both share the same lookup and the same
			// KeyNotFoundException for a missing key. Because it extends Message, a call can read
			// Message.SHORT_GOLD.ToMessage(). The result still holds placeholders: SHORT_GOLD
			// gives "{0}ゴールド足りません。駒を売却しますか?", and a caller formatting it with 300 gets
			// "300ゴールド足りません。駒を売却しますか?".
			return EnumToMessage(m);
		}

		// -----------------------------------------------------
		// タイトル定義
		// -----------------------------------------------------
		private static readonly Dictionary<Title, string> titles = new Dictionary<Title, string>
		{
			{ Title.INFO,                         "お知らせ" },
			{ Title.PUSH_TOKEN,                   "デバイストークンの取得" },
			{ Title.PUSH_NOTIFICATION,            "Push通知" },
			{ Title.STAR_PIECE,                   "星のかけら" },
			{ Title.RECOVERY_STAMINA,             "体力回復" },
			{ Title.SHORT_STORAGE,                "容量不足" },
			{ Title.ACCOUNT_BAN,                  "アカウント停止" },
			{ Title.MAINTENANCE,                  "メンテナンス中" },
			{ Title.SESSION,                      "セッション" },
			{ Title.DOWNLOAD_ERROR,               "ダウンロードエラー" },
			{ Title.APP_UPDATE,                   "アップデート通知" },
			{ Title.SHORT_GOLD,                   "ゴールド不足" },
			{ Title.DEACTIVE_EVENT,               "イベント" },
			{ Title.SHORT_STAMINA,                "体力不足" },
			{ Title.BATTLE,                       "バトル" },
			{ Title.PICTURE_BOOK,                 "図鑑" },
			{ Title.POWER_UP,                     "強化" },
			{ Title.POWER_UP_CONFIRM,             "強化確認" },
            { Title.POWER_UP_SKILL,               "スキル強化" },
			{ Title.EVOLUTION,                    "進化" },
			{ Title.EVOLUTION_CONFIRM,            "{0}確認" },
			{ Title.SELL,                         "売却" },
			{ Title.SELL_CONFIRM,                 "売却確認" },
			{ Title.SELL_COMPLETE,                "売却完了" },
			{ Title.SALE_EVO_ITEM,                "進化アイテム売却" },
            { Title.SALE_OUT_OF_SCHEDULE,         "セール期間外" },
            { Title.SALE_ENTER,                   "セール開催" },
            { Title.DECK_EDIT_AUTO,               "お任せ編成" },
			{ Title.DECK_EDIT,                    "デッキ編成" },
			{ Title.CHANGE_LEADER,                "リーダー変更" },
			{ Title.UNAVAILABLE_ITEM,             "使用不可" },
			{ Title.ADD_CARD_BOX,                 "駒箱拡張" },
			{ Title.FRIEND_DELETE,                "戦友解除" },
			{ Title.FRIEND,                       "戦友" },
			{ Title.FRIEND_INTRODUCE,             "友達招待" },
			{ Title.FRIEND_INTRODUCE_CODE,        "紹介コード" },
			{ Title.USER_NAME_INPUT,              "ニックネームの入力" },
			{ Title.USER_NAME_CONFIRM,            "ニックネームの確認" },
			{ Title.DECK_NAME_INPUT,              "デッキ名変更" },
			{ Title.CHANGE_SUCCESS,               "変更完了" },
			{ Title.CHANGE_FAILURE,               "変更失敗" },
			{ Title.INPUT_USER_COMMENT,           "自己紹介の入力" },
			{ Title.INPUT_USER_COMMENT_CONFIRM,   "自己紹介の確認" },
			{ Title.MESSAGE_LIST,                 "メッセージ履歴" },
			{ Title.HISTORY,                      "戦歴" },
			{ Title.DISPLAY_PASSCODE,             "引継ぎパスワード発行" },
			{ Title.SNS_LINK,                     "{0}連携" },
			{ Title.SNS_UNLINK,                   "{0}連携解除" },
            { Title.CHANGE_DEVICE,                "データ引継ぎ" },
            { Title.EXCEPTION,                    "想定外のエラー" },
            { Title.PREMIUM_GACHA_CONFIRM,        "ガチャ確認" },
            { Title.GOLD_GACHA_CONFIRM,           "ガチャ確認" },
            { Title.USER_ID_COPY,                 null },
            { Title.CARD_HAVE_COUNT,              "駒保有数" },
            { Title.CLIPBOARD_COPY,               null },
            { Title.SEARCH_OPPONENT,              "対戦相手検索" },
            { Title.CLEAR_CACHE,                  "全てのキャッシュ削除" },
            { Title.CLEAR_CACHE_UNUSED,           "不要なキャッシュ削除" },
			{ Title.ASSET_MODIFIED,               "アセット更新" },
            { Title.CLEAR_COLOSSEUM,              "報酬獲得済" },
            { Title.CLASS_LIMTED_EVENT,           "クラス限定イベント" },
            { Title.ERROR,                        "エラー" },
            { Title.PROBLEM_REPORT,               "報告完了" },
            { Title.DECK_RULE,                    "デッキルール" },
            { Title.CHANGE_NOT,                   "交換不可" },
            { Title.CHANGED_BY_SHOP,              "交換完了" },
            { Title.CHANGE_CARD,                  "駒交換" },
            { Title.CHANGE_EVOITEM,               "進化アイテム交換" },
            { Title.MISSION_CHANGE,               "ミッション入替" },
            { Title.MISSION_GET_REWARD,           "ミッション報酬獲得!" },
			{ Title.MISSION_OUT_OF_SCHEDULE,      "期限切れ" },
            { Title.CHANGE_EVENT,                 "イベント交換" },
            { Title.CHANGE_EVENT_UNAVAILABLE,     "交換不可" },
			{ Title.GIFT_RECEIVE_ALL,             "一括受取" },
            { Title.DECK_SAVE,                    "デッキ保存" },
            { Title.STOCK_DECK_COMMENT_CHANGE,    "コメント変更" },
            { Title.STOCK_DECK_READ,              "デッキ読込" },
            { Title.SUPPORT,                      "サポート" },
			{ Title.PURCHASE_COMPLETED,           "購入処理の完了" },
			{ Title.SELECT_FAVORITE,              "お気に入り駒選択" },
            { Title.PVP_PENALTY_NOW,              "AI対戦中" },
            { Title.PVP_PENALTY_COMPLETE,         "AI対戦終了" },
            { Title.EXIST_UNCOMPLETE_BATTLE,      "バトル" },
			{ Title.HOWTOGET_STAMP,                "入手方法" },
			{ Title.CHANGE_STAMP_OTHERPAGE,          "スタンプ設定解除" },
			{ Title.CHANGE_STAMP_SAMEPAGE,           "スタンプ設定解除確認" },
			{ Title.STAMP_SETTINGS,                "スタンプ設定" },
		};


		// -----------------------------------------------------
		// メッセージ定義
		// -----------------------------------------------------
		private static readonly Dictionary<Message, string> messages = new Dictionary<Message, string>
		{
			{ Message.FINISHED_BETA,                       "βテスト期間は終了しました。\n正式リリースまで今しばらくおまちください。\n公式Twitter、公式サイトで最新情報をチェックしておこう！" },
			{ Message.CONFIRM_APP_QUIT,                    "ゲームを終了しますか？" },
			{ Message.SHORT_STAR_PIECE,                    "星のかけらが{0}個足りません。\n購入しますか？" },
			{ Message.SHORT_STAR_PIECE_DISABLED,           "星のかけらが{0}個足りません。" },
			{ Message.ALREADY_MAX_STAMINA,                 "体力は上限に達しています。" },
			{ Message.NOT_FOUND,                           "ページが見つかりませんでした。インターネット接続を確認してください。" },
			{ Message.SHORT_STORAGE,                       "データ容量が不足しています。\n不要なデータを消して再度起動してください。" },
			{ Message.APP_FIRST_OFFICIAL_UPDATE,           "正式版の「{0}」がリリースされました。\nアプリのストアページから最新版をダウンロードしてください。" },
			{ Message.APP_UPDATE,                          "「{0}」が\nアップデートされました。\nアプリのストアページから\n最新版({1})をダウンロードしてください。\n\n※お使いのバージョンは\n{2}です。" },
			{ Message.SHORT_GOLD,                          "{0}ゴールド足りません。駒を売却しますか?" },
			{ Message.DEACTIVE_EVENT,                      "{0}は開催中ではありません" },
			{ Message.SHORT_STAMINA,                       "最大体力が不足しているためバトルできません。{0}必要です。" },
			{ Message.EMPTY_OPPONENT,                      "対戦相手が見つかりませんでした。" },
			{ Message.OFFLINE_OPPONENT,                    "{0}は現在オフラインです。" },
            { Message.UNKNOWN_REFERENCE_CARD,              "この駒はまだ保持したことがありません。" },
            { Message.POWER_UP_MAX_LEVEL_ALREADY,          "全てのステータスがMAXに達しています。" },
            { Message.POWER_UP_REINFORCE_TYPE,             "強化印駒は強化することができません。" },
			{ Message.POWER_UP_MAX_LEVEL_AFTER,            "全てのステータスがMAXです。" },
			{ Message.POWER_UP_A_RANK_NORMAL_CARDS,        "A以上の通常駒が含まれています。強化してもよろしいですか？" },
			{ Message.CANT_POWER_UP_FOR_TOO_MANY,          "最大{0}個まで選択できます。" },
			{ Message.CANT_POWER_UP_FOR_LEADER_CARD,       "{0}でリーダーとして使用中なので強化の素材にできません。" },
			{ Message.CANT_POWER_UP_FOR_FAVORITE_CARD,     "お気に入り駒は強化の素材にできません。" },
			{ Message.CANT_POWER_UP_FOR_DECK_CREATE,       "デッキを1つも作成できなくなるので強化の素材にできません。" },
			{ Message.CANT_POWER_UP_FOR_TARGET,            "強化対象の駒です。" },
			{ Message.CANT_POWER_UP_FOR_PROTECTED_MATERIAL, "保護されている駒は強化の素材にできません。" },
			{ Message.CANT_POWER_UP_USELESS,               "以下の理由で選択できません。\n{0}" },
			{ Message.CONFIRM_POWER_UP_STATE_CHECK,        "{0}\n本当に強化の素材にしますか？" },
            { Message.CONFIRM_POWER_UP_USING_HELPER,       "助っ人駒に指定中です。" },
            { Message.CONFIRM_POWER_UP_USING_DECK,         "{0}で使用中です。" },
            { Message.CONFIRM_POWER_UP_MAX_PRIMARY_SKILL,  "スキルレベルがMAXです。" },
            { Message.CONFIRM_POWER_UP_MAX_SECONDARY_SKILL,"コンボスキルレベルがMAXです。" },
            { Message.CONFIRM_POWER_UP_MAX_PRIMARY_SKILL_RATE,   "スキルレベルアップ確率が既に100%です。" },
            { Message.CONFIRM_POWER_UP_MAX_SECONDARY_SKILL_RATE, "コンボスキルレベルアップ確率が既に100%です。" },
            { Message.CONFIRM_POWER_UP_HAS_PULS,               "この駒にはプラス値が付与されています。" },
            { Message.CONFIRM_POWER_UP_ALREADY_OVERFLOW_HP_PLUS, "HPプラス値がMAXです。" },
            { Message.CONFIRM_POWER_UP_ALREADY_OVERFLOW_ATK_PLUS, "ATKプラス値がMAXです。" },
			{ Message.CONFIRM_POWER_UP_OVERFLOW_HP_PLUS,   "HPプラス値が最大値を{0}超過します。" },
			{ Message.CONFIRM_POWER_UP_OVERFLOW_ATK_PLUS,  "ATKプラス値が最大値を{0}超過します。" },
			{ Message.CONFIRM_EVOLUTION,                   "{0}を{1}に{2}させますか？" },
			{ Message.CANT_EVOLUTION,                      "この駒は進化できません。" },
			{ Message.CANT_EVOLUTION_FOR_TARGET,           "進化の対象駒です。" },
			{ Message.CANT_EVOLUTION_FOR_TOO_MANY_ITEM,    "{0}個まで選択できます。" },
			{ Message.CANT_EVOLUTION_FOR_MISMATCH_ITEM,    "進化素材に利用できません。" },
			{ Message.CANT_EVOLUTION_FOR_LEADER_CARD,      "{0}でリーダーとして使用中なので進化の素材にできません。" },
			{ Message.CANT_EVOLUTION_FOR_FAVORITE_CARD,    "お気に入り駒は進化の素材にできません。" },
			{ Message.CANT_EVOLUTION_FOR_CREATE_DECK,      "デッキを1つも作成できなくなるので進化の素材にできません。" },
			{ Message.CANT_EVOLUTION_FOR_PROTECT,          "保護されている駒は進化の素材にできません。" },
			{ Message.EVOLUTION_STATE_CHECK,               "{0}\n本当に{1}の素材にしますか？" },
			{ Message.EVOLUTION_USING_DECK,                "{0}で使用中です。" },
			{ Message.EVOLUTION_USING_HELPER,              "助っ人駒に指定中です。" },
			{ Message.EVOLUTION_HAS_PLUS,                  "この駒にはプラス値が付与されています。" },
			{ Message.CANT_SALE_FOR_TOO_MANY,              "一度に{0}個まで売却できます。" },
			{ Message.CANT_SALE_FOR_LEADER_CARD,           "{0}でリーダーとして使用中なので売却できません。" },
			{ Message.CANT_SALE_FOR_FAVORITE_CARD,         "お気に入り駒は売却できません。" },
			{ Message.CANT_SALE_FOR_CREATE_DECK,           "デッキを1つも作成できなくなるので売却できません。" },
			{ Message.CANT_SALE_FOR_PROTECT,               "保護されている駒は売却できません。" },
			{ Message.CANT_SALE_FOR_EMPTY,                 "駒を選択してください。" },
			{ Message.SALE_CARD_STATE_CHECK,               "{0}\n本当に売却しますか?" },
			{ Message.SALE_CARD,                           "売却してもよろしいですか?" },
			{ Message.INCLUDE_A_RANK_NORMAL_CARDS_SALE,    "A以上の通常駒が含まれています。売却してもよろしいですか?" },
			{ Message.CARD_SALE_AFTER,                     "{0}を{1}体、合計{2}ゴールドと{3}逆転コインで売却しました。" },
			{ Message.INVALID_INPUT_EVO_ITEM,              "所有数以下の値を入力してください。" },
			{ Message.SALE_EVOLUTION_ITEM_RESULT,          "{0}を{1}個、合計{2}ゴールドで売却しました。" },
			{ Message.AUTO_DECK_CONFIRM,                   "制限コスト内で、HPとATKの値から最適化したデッキを自動編成します。\n※スキルは考慮しません" },
			{ Message.AUTO_DECK_FAILURE_COST_OVER,         "残りのコストではデッキを組むことができません。" },
			{ Message.AUTO_DECK_FAILURE_HAVE_CARDS,        "デッキを組むのに必要な所持駒の枚数が足りません。" },
			{ Message.AUTO_DECK_FAILURE_GOD_NOT_ENOUGH,    "神デッキは神駒10体以上で構成されるデッキです。同時に使用可能な神駒を10体以上所持していないため、選択できません。" },
			{ Message.AUTO_DECK_FAILURE_EVIL_NOT_ENOUGH,   "魔デッキは魔駒10体以上で構成されるデッキです。同時に使用可能な魔駒を10体以上所持していないため、選択できません。" },
			{ Message.AUTO_DECK_FAILURE_DRAGON_NOT_ENOUGH, "竜デッキは竜駒10体以上で構成されるデッキです。同時に使用可能な竜駒を10体以上所持していないため、選択できません。" },
			{ Message.AUTO_DECK_FAILURE_DECK_NOT_ENOUGH,   "混合デッキは神駒・魔駒・竜駒がそれぞれ4体以上で構成されるデッキです。同時に使用可能な神駒・魔駒・竜駒を4体以上所持していないため、選択できません。" },
            { Message.AUTO_DECK_FAILURE_BEST_EFFORT_BUT_ERROR, "アシストの条件に合うデッキを作成することができませんでした。" },
            { Message.AUTO_DECK_FAILURE_FOR_ALREADY_SELETED, "既に選択している駒からは、アシストの条件に合うデッキを作成することができませんでした。" },
			{ Message.REMOVE_DECK_CONFIRM,                 "{0}をクリアします。\nよろしいですか？" },
			{ Message.INVALID_DECK_NO,                     "デッキ{0}は使用できません。" },
			{ Message.CANT_EDIT_DECK_REASON_COST_MAX,      "最大コストを超えるため選択できません。" },
			{ Message.CANT_EDIT_DECK_REASON_BUSY,          "既にデッキに含まれています。" },
			{ Message.CANT_EDIT_DECK_REASON_SAME_CARD_LIMIT,"駒の使用制限数を超えるため追加できません。この駒は、{0}個まで使用可能です。" },
			{ Message.CANT_EDIT_DECK_REASON_FULL,          "{0}個選択済みです。\nこれ以上選択できません。" },
			{ Message.CANT_EDIT_DECK_REASON_SHORT_CARD,      "合計{0}個設定してください。" },
			{ Message.INCOMPLETE_DECK_REASON_COSTOVER,     "コストオーバーです。\n編集しなおしてください。" },
			{ Message.CANT_CHANGE_LEADER,                  "リーダーの変更はデッキが成立していないとできません。" },
			{ Message.UNAVAILABLE_ITEM,                    "購入可能数が上限に達しており、これ以上購入できません。" },
			{ Message.RECOVERY_STAMINA_FOR_BATTLE_CONFIRM, "バトルに必要な体力が不足しています。星のかけらを{0}個使って最大体力分を回復しますか?" },
            { Message.RECOVERY_STAMINA_CONFIRM,            "星のかけらを{0}個使って最大体力分を回復しますか?" },
			{ Message.ADD_CARD_BOX_CONFIRM,                "星のかけらを{0}個使って駒の最大保有数を{1}個増やしますか？\n(通常箱&強化箱の最大保有数がそれぞれ{2}個増えます)\n\n<現在の保有数>\n通常箱 {3} / {4}\n強化箱 {5} / {6}" },
			{ Message.CONTINUE_GAME_CONFIRM,               "星のかけらを{0}個使ってバトルをリトライしますか?\n(現在の保有数:{1}個)" },
			{ Message.RECOVERY_STAMINA,                    "体力が回復しました。" },
			{ Message.ADD_CARD_BOX,                        "駒の保有数上限が{0}になりました。" },
			{ Message.CONTINUE_GAME,                       "バトルをリトライします。" },
			{ Message.STAR_PIECE_PURCHASED,                "星のかけらを購入しました。" },
			{ Message.SPECIAL_PACK_PURCHASED,              "{0}を購入しました。" },
            { Message.RECOVERY_PURCHASE_SUCCESS,           "正常に終了していない購入処理が完了しました。" },
			{ Message.REMAINING_PURCHASED_RECEIPT_INVALID, "未確定の星のかけらの購入を確認しましたが、無効な購入でした。" },
			{ Message.REMAINING_PURCHASED_RECEIPT_CONFIRM, "星のかけらの購入途中だったので、復元します。" },
			{ Message.FRIEND_DELETE,                       "本当に戦友を解除しますか？" },
			{ Message.FRIEND_DELETE_RESULT,                "{0}と戦友でなくなりました" },
            { Message.FRIEND_APPLY_SUCCESS,                "戦友申請を送りました。" },
			{ Message.FRIEND_APPLY_MAX,                    "相手の戦友数が上限に\n達しているため、申請できません。" },
			{ Message.FRIEND_AGREE_MAX,                    "戦友数が上限に達しているため、承認できません。" },
			{ Message.FRIEND_REQUEST_EMPTY,                "戦友申請はありません" },
			{ Message.FRIEND_AGREE_RESULT,                 "{0}と戦友になりました。" },
            { Message.FRIEND_DISAGREE_RESULT,              "{0}からの戦友申請を断りました。" },
			{ Message.FRIEND_INTRODUCE_COPY,               "招待コードをコピーしました。\nBLOGやSNSに貼り付けてください。" },
			{ Message.SEND_INTRODUCE_CODE,                 "紹介コードを送信しました。" },
			{ Message.USER_NAME_INPUT_NEW,                 "新しいニックネームを\n入力してください。(8文字以内)" },
			{ Message.USER_NAME_INPUT_FIRST,               "あなたのニックネームを入力してください。(8文字以内)\n※ニックネームは後で変更することが可能です。" },
			{ Message.USER_NAME_CONFIRM,                   "\"{0}\"\nでよろしいですか？" },
			{ Message.DECK_NAME_INPUT,                     "新しいデッキ名を入力してください。(10文字以内)" },
			{ Message.CHANGE_USER_NAME_SUCCESS,            "ニックネームを変更しました。" },
			{ Message.INPUT_USER_COMMENT,                  "新しい自己紹介を入力してください。({0}文字以内)" },
			{ Message.INPUT_USER_COMMENT_CONFIRM,          "\"{0}\"\nでよろしいですか？" },
			{ Message.CHANGE_USER_COMMENT_SUCCESS,         "コメントを変更しました。" },
			{ Message.MESSAGE_LIST_EMPTY,                  "メッセージ履歴はありません。" },
			{ Message.HISTORY_EMPTY,                       "戦歴はまだありません。" },
			{ Message.CONFIRM_SNS_LINK,                    "{0}と連携ができません。認証しますか？" },
			{ Message.CONFIRM_SNS_UNLINK,                  "連携を解除してよろしいですか？" },
            { Message.SNS_LINK_COMPLETED,                  "プレイヤーデータと{0}の連携が完了しました。" },
            { Message.SNS_UNLINK_COMPLETED,                "プレイヤーデータと{0}の連携を解除しました。" },
            { Message.CANT_SNS_LINK_FOR_ALREADY,           "指定された{0}アカウントは、他のゲームアカウントと連携しています。解除して、今お使いのアカウントと連携しますか？" },
			{ Message.RECOVERY_QUEST,                      "前回のvsCPUバトルが途中で終了しました。再開しますか？" },
			{ Message.CONFIRM_DISPOSE_QUEST,               "前回のvsCPUバトルは再開できなくなりますが、本当に再開しなくてよろしいですか？" },
			{ Message.RECOVERY_QUEST_FAILED,               "途中のvsCPUバトルが見つかりましたが現在のアプリのバージョンと一致しません。\nこのバトルは再開できませんでした。\n\nバトル途中のバージョン：{0}\n現在のバージョン：{1}" },
            { Message.DEBUG_CONFIRM,                       "開発者にメールを送信しますか？（デバッグ用のダイアログです。）\n{0}" },
            { Message.PREMIUM_GACHA_CONFIRM,               "星のかけら{0}個を使って、\nガチャを引きますか？" },
            { Message.LILIA_GACHA_CONFIRM,                 "リリアガチャを引きますか？" },
            { Message.GOLD_GACHA_CONFIRM,                  "{0}ゴールドを使って、\nガチャを引きますか？" },
            { Message.USER_ID_COPY,                        "プレイヤーIDをコピーしました。" },
            { Message.MAX_BOX_SLOT,                        "{0}の最大保有数に達しています。\n\n<現在の保有数>\n通常箱 {1} / {2}\n強化箱 {3} / {4}" },
            { Message.CLIPBOARD_COPY,                      "コピーしました。" },
            { Message.CANNOT_SEARCH_OWN_ID,                "自分自身のプレイヤーIDを検索することはできません。" },
            { Message.CLEAR_CACHE,                         "アプリがインストールされた直後の状態に戻します。\n（対戦中のバトルデータも削除されます）\nキャッシュ削除後、ゲーム開始時に再度データのダウンロードが必要になります。\nダウンロードが完了するまで、ゲームはプレイできません。\nキャッシュ削除を行いますか？" },
            { Message.CLEAR_CACHE_CONFIRMATION,            "アプリインストール後にダウンロードされたデータは全て削除されます。プレイデータは削除されません。\n大量に通信が発生し時間が\nかかる可能性がございます。\n端末の空き容量が不十分の\n場合、ダウンロードを実行できないことがあります。\nキャッシュ削除を行いますか？" },
            { Message.CLEAR_CACHE_UNUSED,                  "不要になった古いキャッシュを削除します。\n\nキャッシュ削除を行いますか？" },
            // No file holds this text: it is put together from the cache title and the deck screen's "削除しました。".
            { Message.CLEAR_CACHE_COMPLETED,               "キャッシュを削除しました。" },
            { Message.ASSET_MODIFIED, "アセットが更新されました。タイトル画面に戻り最新のアセットをダウンロードします。" },
			{ Message.ASSET_DOWNLOAD_ERROR,               "通信エラーが発生しました。\nネットワーク環境を確認してお試しください。" },
            { Message.ASSET_DOWNLOAD_UNAUTH_ACCESS_ERROR1, "ダウンロードに失敗しました。\n再度、ダウンロードを開始します。" },
            { Message.ASSET_DOWNLOAD_UNAUTH_ACCESS_ERROR2, "ダウンロードに失敗しました。\nダウンロードを再開します。" },
            { Message.ASSET_DOWNLOAD_UNAUTH_ACCESS_ERROR3, "ダウンロードに失敗しました。\n別の場所にダウンロードを再開します。" },
            { Message.ASSET_DOWNLOAD_UNAUTH_ACCESS_ERROR4, "ダウンロードに失敗しました。\nカスタマーサポートまで、お問い合わせをお願いします。" },
            { Message.AREA_LIMIT,                          "現在公開されているクエストは\n全てクリアしました。\nアップデートをお待ち下さい。" },
            { Message.CLEAR_COLOSSEUM,                     "すべての報酬を獲得している為このイベントへ参加することができません。" },
            { Message.SHORT_CLASS_ID,                      "必要条件\n{0}以上" },
            { Message.CHANGE_DEVICE_FLOW_ERROR,            "この端末ではまだゲームを開始していません。ゲームを開始している端末で機種変更手続きを行ってください。" },
            { Message.CHANGE_DEVICE_MAX,                   "データ引継ぎに成功しました。\n今月は引継ぎパスワードでの\nデータ引継ぎはできません。\nご注意ください。\n\n※SNS連携でのデータ引継ぎに回数制限はありません。" },
            { Message.CHANGE_DEVICE_REST,                  "データ引継ぎに成功しました。\n引継ぎパスワードでの\nデータ引継ぎができるのは、\nあと{0}回です。ご注意ください。\n\n※SNS連携でのデータ引継ぎに回数制限はありません。" },
            { Message.CHANGE_DEVICE_NO_LIMIT,              "データ引継ぎに成功しました。" },
            { Message.RECOVERY_PURCHASE_CONFIRM,           "正常に終了していない購入処理を完了させます。\n通信の切断等で購入処理が中断された場合に、この画面が表示されることがあります。\n（この処理で追加の購入が発生することはありません）\n端末のアカウントが正しくログイン出来ているか併せてご確認ください。" },
            { Message.UNCOMPLETE_PURCHASE_SYNC,            "正常に終了していない購入同期処理を完了させます。\n通信の切断等で購入処理が中断された場合に、この画面が表示されることがあります。\n（この処理で追加の購入が発生することはありません）\n端末のアカウントが正しくログイン出来ているか併せてご確認ください。" },
            { Message.PROBLEM_REPORT_SUCCESS,              "ご報告ありがとうございました。\n調査結果等については個別に回答しておりませんので、予めご了承ください。" },
			{ Message.CONFIRM_MAIL_APP,                    "メールアプリを起動します。よろしいですか？" },
			{ Message.PURCHASE_SHORT_REVERSE_COIN,         "逆転コインが足りないので交換できません。\nキャラ駒を売却することで逆転コインを入手することができます。" },
			{ Message.PURCHASED_CARD,                      "{0}を{1}体、{2}{3}コインで交換しました。" },
			{ Message.PURCHASED_EVOITEM,                   "{0}を{1}個、合計{2}逆転コインで交換しました。" },
			{ Message.PURCHASE_SALE_ERROR,                 "セール期間外です。\n画面を更新します。" },
			{ Message.PURCHASE_SALE_ENTER,                 "セールが開催されました。\n画面を更新します。" },
			{ Message.MISSION_CHANGE,                      "このミッションをあきらめて他のミッションにチャレンジしますか？\n\n※1日に1回だけ入替できます。" },
			{ Message.MISSION_GET_REWARD,                  "{0}を獲得しました！" },
			{ Message.MISSION_OUT_OF_SCHEDULE,             "このミッションの期限が過ぎています。ミッションを入れ替えます。" },
			{ Message.PURCHASED_EVENT,                     "{0}を、{1}逆転コインで交換しました。" },
			{ Message.PURCHASED_EVENT_ALREADY_EXCHANGED,   "{0}はすでに交換済みで現在開催中です。" },
			{ Message.PURCHASED_EVENT_OUT_OF_SCHEDULE,     "{0}は開催期間外です。" },
			{ Message.GIFT_RECEIVEALL_CONFIRM,             "受取期限の迫っているものから最大{0}件まで\n一括で受取ります。" },
			{ Message.STOCK_DECK_MAX,                      "デッキ倉庫が最大数に達しています。お気に入りにしていない一番古いデッキ倉庫「{0}」を削除してこのデッキを保存しますか?" },
			{ Message.STOCK_DECK_ALL_FAVORITE,             "デッキ倉庫が全てお気に入りのデッキになっており削除できません。" },
			{ Message.STOCK_DECK_SAVE_POSSIBLE,            "「{0}」\nをコメントを付けてデッキ倉庫に保存できます。(30文字以内)" },
			{ Message.STOCK_DECK_SAVED,                    "このデッキをデッキ倉庫に保存しました。" },
			{ Message.STOCK_DECK_COMMENT_CHANGE,           "コメントを入力してください。\n({0}文字以内)" },
			{ Message.STOCK_DECK_READ,                     "{0}「{1}」をデッキ倉庫の「{2}」デッキで上書きして読み込みますか？" },
			{ Message.STOCK_DECK_DELETE,                   "このデッキ内の駒を1枚も所持していないため、読み込むことができません。デッキを削除しますか？" },
			{ Message.PURCHASE_SHORT_BATTLE_COIN,          "バトルコインが足りないので交換できません。\nバトルコインはカップ戦などのプレイヤー対戦で手に入れることができます。" },
			{ Message.PURCHASE_NOT_REACH_CLASS,            "{0}は{1}以上のクラスでないと交換できません。" },
			{ Message.SALE_FROM_CARD_BOX,                  "{0}を売却してもよろしいですか？" },
			{ Message.SALE_OVER_A_RANK_NORMAL_CARD,        "A以上の通常駒です。\n売却してもよろしいですか？" },
			{ Message.PURCHASE_UNINTERRUPTED,              "中断されている購入処理は\n見つかりませんでした。" },
			{ Message.SHORT_FAVORITE_SELECTED,             "お気に入り駒は{0}体以上選択してください。" },
			{ Message.CANT_FAVORITE_FOR_TOO_MANY,          "最大{0}体まで選択できます。" },
			{ Message.PVP_PENALTY_NOW,                     "前回バトルが途中で切断されたため、AIが代わりにバトル中です。対戦終了までバトルはできません。\n\n- バトル終了までの予想時間 -\n<font color=#e4007f>{0}</font>" },
			{ Message.PVP_PENALTY_COMPLETE,                "前回バトルが途中で切断されたため、AIが代わりに対戦しました。" },
			{ Message.EXIST_UNCOMPLETE_BATTLE,             "前回中断したバトルが存在するため、バトルを開始できません。" },
			{ Message.PVP_PENALTY_BATTLE_AI,               "前回バトルが途中で切断されたため、AIが代わりにバトル中です。対戦終了までバトルはできません。" },
			{ Message.PVP_CUP_TODAY_BATTLE_LIMIT,          "{0}のバトル可能回数が\n上限に達しました。" },
			{ Message.PVP_CUP_NO_BATTLE_AVAILABLE,         "対戦期間は終了しました。\n結果発表は\n{0}！" },
			{ Message.HOWTOGET_STAMP,                   "{0}" },
			{ Message.CHANGE_STAMP_OTHERPAGE,           "このスタンプは{0}ページ目で使われています。{0}ページ目から削除して{1}ページ目に移動しますか？" },
			{ Message.CHANGE_STAMP_SAMEPAGE,            "このスタンプは既にこのページで使われています。順番を変更しますか？" },
			{ Message.SELECT_AT_ONCE,                   "一度に選択できるのは{0}個までです。" },
			{ Message.NO_ERROR,  "エラーなし" },
		};


		// -----------------------------------------------------
		// ラベル定義
		// -----------------------------------------------------
		private static readonly Dictionary<Label, string> labels = new Dictionary<Label, string>
		{
			{ Label.TWITTER,          "Twitter" },
			{ Label.OFFICIAL_SITE,    "公式サイト" },
			{ Label.BUY,              "購 入" },
            { Label.DEBUG_MAIL,       "Debug Mail" },
            { Label.INQUIRE,          "お問い合わせ" },
			{ Label.QUIT,             "終 了" },
			{ Label.CONTINUE,         "続ける" },
			{ Label.UPDATE,           "更 新" },
			{ Label.LATER,            "あとで" },
			{ Label.SELL,             "売 却" },
			{ Label.CLOSE,            "閉じる" },
			{ Label.POWER_UP,         "強 化" },
			{ Label.SUSPEND,          "やめる" },
			{ Label.CONFIRM,          "確 認" },
			{ Label.RELEASE,          "解 除" },
			{ Label.CANCEL,           "キャンセル" },
			{ Label.INPUT_COMPLETE,   "入力完了" },
			{ Label.YES,              "は い" },
			{ Label.NO,               "いいえ" },
			{ Label.OK,               "O K" },
			{ Label.VIEW_RESULT,      "結果を見る" },
			{ Label.INTRODUCE,        "紹介する" },
			{ Label.ADD_CARD_BOX,     "駒箱拡張" },
			{ Label.DOWNLOAD,         "ダウンロード" },
			{ Label.DISCARD_SNAPSHOOT,"再開しない" },
			{ Label.TO_CLASS_MATCH,   "クラスマッチへ" },
			{ Label.CHANGE,           "交 換" },
			{ Label.RETRY,            "リトライ" },
			{ Label.CHALLENGE,        "挑 戦" },
			{ Label.RECEIVE,          "受 取" },
			{ Label.RECEIVE_ALL,      "全種一括受取" },
			{ Label.RECEIVE_ALL_EXCLUDE_CARD, "キャラ駒以外を一括受取" },
			{ Label.LIST,             "一 覧" },
			{ Label.SAVE,             "保 存" },
			{ Label.DELETE,           "削 除" },
			{ Label.EVOLVE,           "進 化" },
			{ Label.RECEIVE_ALL_EXCLUDE_REINFORCE_CARD, "強化印駒以外を一括受取" },
		};


        /// <summary>
        /// 指定したタイトル列挙を文字列タイトルに変換する
        /// </summary>
        /// <param name="t">列挙型のタイトル</param>
        /// <returns>列挙に対応したタイトル文字列</returns>
		public static string EnumToTitle(Title t)
		{
			// Indexer lookup with no formatting. It returns the stored text, returns null for
			// USER_ID_COPY and CLIPBOARD_COPY, and throws KeyNotFoundException for a key with no
			// entry, including a value cast from an int outside the enum. EVOLUTION_CONFIRM, for
			// example, comes back as "{0}確認".
			return titles[t];
		}


        /// <summary>
        /// 指定したメッセージ列挙から対応するメッセージ文字列を取得する
        /// </summary>
        /// <param name="m">文字変換したいメッセージ列挙</param>
        /// <returns>指定した列挙に対応したメッセージ文字列</returns>
		public static string EnumToMessage(Message m)
		{
			// The same indexer lookup on the messages table, also reached through ToMessage. It
			// returns the raw format text, so filling the slots is left to the caller, and passing
			// too few arguments to string.Format throws FormatException there.
			return messages[m];
		}


        /// <summary>
        /// 指定したラベル列挙を文字列ラベルに変換する
        /// </summary>
        /// <param name="l">文字変換したいラベル列挙</param>
        /// <returns>指定した列挙に対応したラベル文字列</returns>
		public static string EnumToLabel(Label l)
		{
			// Indexer lookup on the labels table. It throws KeyNotFoundException for a key with no
			// entry and returns captions exactly as stored, including any spaces between
			// characters.
			return labels[l];
		}

		// -----------------------------------------------------
		// GetAll系
		// -----------------------------------------------------
		/// <summary>
        /// 全てのタイトルテキストを取得
        /// </summary>
		public static List<string> GetAllTitleString()
		{
			// Values.ToList() copies the values into a new List on every call, so changing the
			// result does not touch the table. The order follows Dictionary enumeration, which the
			// type does not promise to match insertion order. The list is not de-duplicated: it
			// holds the two null titles and repeated strings such as the shared gacha title.
			return titles.Values.ToList();
		}

        /// <summary>
        /// 全てのメッセージテキストを取得
        /// </summary>
		public static List<string> GetAllMessageString()
		{
			// A new copy of the messages values with one item per entry, so the count equals the
			// number of entries, not the number of distinct texts. Shared texts such as
			// "{0}で使用中です。" appear once for each key that uses them.
			return messages.Values.ToList();
		}

        /// <summary>
        /// 全てのラベルテキストを取得
        /// </summary>
		public static List<string> GetAllLabelString()
		{
			// A new copy of the labels values with one item per entry, in Dictionary enumeration
			// order. Editing the returned list leaves the table unchanged.
			return labels.Values.ToList();
		}
	}
}
