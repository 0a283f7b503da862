using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using System;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Prefs {
	/// <summary>
	/// PlayerPrefs.
	/// </summary>
	public static class UserPrefs
	{
		/// <summary>
		/// Stored per server type, so each server keeps its own debug user id on one device.
		/// </summary>
		public static string KEY_DEBUG_USER_ID
		{
			get{
				return "DebugUserId_" + ApplicationSettings.ServerType;}
		}
		/// <summary>Key of "userId".</summary>
		public static string KEY_USER_ID {
		    get { return "_reversi_user_id_"; }
		}

		/// <summary>Key of "ログインボーナス受取可能時間".</summary>
		public static string KEY_LOGIN_BONUS_NEXT_CHECK_TIME {
			get {
				// Falls back to the saved UserId when the live user has no id yet, so the key
				// still resolves before login completes.
				ulong userId = UserManager.Instance.User.UserId;
				if (userId <= 0) userId = UserId;
				return "_LOGIN_BONUS_NEXT_CHECK_TIME_CACHE_KEY_" + userId;
			}
		}

		/// <summary>Key of "お知らせ最終確認時刻".</summary>
		public static string KEY_NEWS_CHECKED_TIME {
			get { return "_DISPLAY_TIME_CACHE_KEY_"; }
		}

		/// <summary>Key of "リバーシチャンネル最終確認時刻".</summary>
		public static string KEY_REVERSI_CH_CHECKED_TIME {
			get { return "_REVERSI_CH_DISPLAY_TIME_CACHE_KEY_"; }
		}

		/// <summary>Key of "PvP入力対戦相手ユーザーUQIDキー".</summary>
		public static string KEY_INPUT_PVP_OPPENENT_USER_UQID {
			get { return  "_KEY_INPUT_PVP_OPPENENT_USER_UQID_"; }
		}

		/// <summary>Key of "最終使用デッキ番号".</summary>
		public static string KEY_LAST_USE_DECK_NO {
		    get { return  "_LAST_DECK_NO_"; }
		}

		/// <summary>Key of the serial code URLs.</summary>
		public static string KEY_SERIAL_CODE_URLS {
			get { return "_SERIAL_CODE_URLS_"; }
		}

		/// <summary>Key of "ユーザーごとにクエストの公開エリア全クリアを通知している時のエリア数".</summary>
		public static string KEY_CLEARED_QUEST_ALL_AREAS_COUNT {
			// Keyed by the live user id, so the count resets when a different user logs in on the
			// same device.
			get { return string.Format("{0} Alerted Limit Area", UserManager.Instance.User.UserId); }
		}

		/// <summary>Key of "機種変更コード発行時のトークンキー".</summary>
		private static string KEY_CHANGE_DEVICE_ACTIVATE_TOKEN {
			get { return "_KEY_CHANGE_DEVICE_ACTIVATE_TOKEN_"; }
		}

		/// <summary>Key of "サカショ側の機種変更が開始されたか".</summary>
		private static string KEY_SAKASHO_CHANGE_DEVICE_STARTED_FLAG {
			get { return "KEY_SAKASHO_CHANGE_DEVICE_STARTED_FLAG"; }
		}

		/// <summary>Key of "処理未完了の購入同期JSONキー".</summary>
		private static string KEY_UNCOMPLETE_PURCHASE_SYNC_JSON {
			// Uses the session's user id rather than User.UserId, so the pending purchase data is
			// found only under the session that wrote it.
			get { return string.Format("{0}_KEY_UNCOMPLETE_PURCHASE_SYNC_JSON", UserManager.Instance.Session.UserId); }
		}

		/// <summary>Key of "開催中イベントデッキルール警告表示用".</summary>
		private static string KEY_EVENT_DECK_RULE_ALERT {
			get { return "KEY_EVENT_DECK_RULE_ALERT"; }
		}
		 
		/// <summary>Key of "最後に使ったトライアルデッキID".</summary>
		private static string KEY_LAST_USE_TRIAL_DECK_ID {
			get { return "KEY_LAST_USE_TRIAL_DECK_ID"; }
		}

		/// <summary>Key of "最後に使ったデッキタイプ".</summary>
		private static string KEY_LAST_USE_DECK_TYPE {
			get { return "KEY_LAST_USE_DECK_TYPE"; }
		}

		/// <summary>Key of "最後に使用した、ミッション種類".</summary>
		private static string KEY_LAST_DISPLAY_MISSION_TYPE {
			get { return "KEY_LAST_DISPLAY_MISSION_TYPE"; }
		}

		/// <summary>Key of "最後に、ミッションの強制表示を許可した時刻".</summary>
		public static string KEY_LAST_FORCE_DISPLAY_MISSION_TIME {
			get { return "KEY_FORCE_DISPLAY_MISSION_TIME"; }
		}


		/// <summary>Key of "最後に使用した、ソート方法".</summary>
		public static string KEY_SHOP_CARD_CARD_SORT {
			// These sort and favourite keys embed User.UserId; if it is 0 every not-yet-logged-in
			// user shares the same "0 ..." key.
			get { return string.Format("{0} KEY_SHOP_CARD_CARD_SORT", UserManager.Instance.User.UserId); }
		}

		/// <summary>Key of "最後に使用した、ストック関連(ストック・キープ画面)のデッキソート方法".</summary>
		public static string KEY_STOCK_DECK_SORT {
			get { return string.Format("{0} KEY_STOCK_DECK_SORT", UserManager.Instance.User.UserId); }
		}

		/// <summary>Key of "最後に使用した、お気に入りカード".</summary>
		public static string KEY_FAVORITE_CARD_UQID {
			get { return string.Format("{0} KEY_FAVORITE_CARD_UQID", UserManager.Instance.User.UserId); }
		}

        /// <summary>
        /// Debug 用のユーザー ID 保持.
        /// </summary>
        public static string DebugUserId {
			// Returns an empty string when nothing has been stored for the current server type.
			get{ return PlayerPrefs.GetString(KEY_DEBUG_USER_ID,string.Empty); }
		    set
		    {
		        PlayerPrefs.SetString(KEY_DEBUG_USER_ID,value);
                PlayerPrefs.Save();
		    }
		}

		/// <summary>
		/// ユーザーID.
		/// </summary>
		/// <value>The user identifier.</value>
	    public static ulong UserId {
	        get {
	            // Returns 0 when the key is missing or holds anything that is not an unsigned
	            // integer; callers treat 0 as no saved user.
	            ulong dest = 0;
	            string userIdStr = PlayerPrefs.GetString(KEY_USER_ID);
				if (!ulong.TryParse(userIdStr, out dest)) {
	                Debug.LogWarning("UserIdはPlayerPrefsに永続化されていない.\n");
	                dest = 0;
	            }
	            return dest;
	        }
	        set {
	            string userIdStr = value.ToString();
	            // ToString on a ulong never returns null, so this branch always runs.
	            if (userIdStr != null) {
	                PlayerPrefs.SetString(KEY_USER_ID, userIdStr);
	                Debug.Log(string.Format("<color=lime>UserId:{0}を永続化.</color>\n", userIdStr));
	                Save();
	            }
	        }
	    }
		/// <summary>
		/// ログインボーナス受取可能時間.
		/// </summary>
		/// <value>The login bonus next check time.</value>
	    public static double LoginBonusNextCheckTime {
	        // Reads go through PlayerPrefsUtils because PlayerPrefs has no double accessor.
	        get { return PlayerPrefsUtils.GetDouble(KEY_LOGIN_BONUS_NEXT_CHECK_TIME); }
	        set {
                // The setter writes without calling Save, so the value reaches disk only on the
                // next Save or normal app exit.
                Debug.Log("次回ログインボーナスへアクセスする時間を永続化.\n" + KEY_LOGIN_BONUS_NEXT_CHECK_TIME);
				PlayerPrefsUtils.SetDouble(KEY_LOGIN_BONUS_NEXT_CHECK_TIME, value);
			}
	    }

		/// <summary>
		/// お知らせ最終確認時刻.
		/// </summary>
		/// <value>The news checked time.</value>
		public static double NewsCheckedTime {
			get { return PlayerPrefsUtils.GetDouble(KEY_NEWS_CHECKED_TIME); }
			set {
				Debug.Log("News 最終確認時刻を永続化.\n" + KEY_NEWS_CHECKED_TIME);
				PlayerPrefsUtils.SetDouble(KEY_NEWS_CHECKED_TIME, value);
			}
		}		

		/// <summary>
		/// リバーシチャンネル最終確認時刻.
		/// </summary>
		/// <value>The reversi channel checked time.</value>
		public static double ReversiChCheckedTime {
		    get { return PlayerPrefsUtils.GetDouble(KEY_REVERSI_CH_CHECKED_TIME); }
		    set {
		        Debug.Log("ReversiCH 最終確認時刻を永続化.\n" + KEY_REVERSI_CH_CHECKED_TIME);
		        PlayerPrefsUtils.SetDouble(KEY_REVERSI_CH_CHECKED_TIME, value);
		    }
		}

		/// <summary>
		/// PvPの対戦相手検索入力時のUserId
		/// </summary>
		/// <value>対戦相手ユーザーUQID入力欄の値.</value>
		public static string InputPvPOpponentUserUqId {
			get { return PlayerPrefs.GetString(KEY_INPUT_PVP_OPPENENT_USER_UQID, string.Empty); }
			set {
				Debug.Log("PvPの対戦相手検索入力時のUserIdを永続化.\n" + KEY_INPUT_PVP_OPPENENT_USER_UQID);
				PlayerPrefs.SetString(KEY_INPUT_PVP_OPPENENT_USER_UQID, value);
				Save();
			}
		}

		/// <summary>
		/// 最終使用デッキ番号 (the one kept without a deck suffix).
		/// </summary>
		public static int LastUseDeckNo {
			get { return GetLastUseDeckNo(string.Empty); }
			set { SaveLastUseDeckNo(string.Empty, value); }
		}

		/// <summary>
		/// The serial code deep-link URLs that SerialCodeHelper keeps, comma-joined.
		/// </summary>
		public static string SerialCodeURLs {
			get { return PlayerPrefs.GetString(KEY_SERIAL_CODE_URLS, string.Empty); }
			set {
				PlayerPrefs.SetString(KEY_SERIAL_CODE_URLS, value);
				Save();
			}
		}

		/// <summary>
		/// デッキ毎の最終使用デッキ番号の取得
		/// </summary>
		/// <param name="suffixKey">Suffix key.</param>
		/// <returns>The last use deck no.</returns>
		public static int GetLastUseDeckNo(string suffixKey){
			// A null suffix maps to the bare key, so null and "" share one stored deck number.
			if (suffixKey == null) {suffixKey = string.Empty;}	
			var key = KEY_LAST_USE_DECK_NO + suffixKey;
			// Defaults to deck 1 when nothing was saved for this suffix.
			return PlayerPrefs.GetInt (key, 1);
		}

		/// <summary>
		/// 最終使用デッキ番号を保存
		/// </summary>
		/// <param name="suffixKey">Suffix key.</param>
		/// <param name="deckNo">Deck no.</param>
		public static void SaveLastUseDeckNo(string suffixKey, int deckNo){
			if (suffixKey == null) {suffixKey = string.Empty;}
			var key = KEY_LAST_USE_DECK_NO + suffixKey;
			PlayerPrefs.SetInt (key, deckNo);
		}

		/// <summary>
		/// 公開されているクエスト全エリアクリア通知時のエリア数.
		/// </summary>
		public static int ClearedQuestAllAreasCount {
			get { return PlayerPrefs.GetInt(KEY_CLEARED_QUEST_ALL_AREAS_COUNT, 0); }
			set
			{
				Debug.Log("公開されているクエストの全エリアクリア時のエリア数を永続化.\n" + KEY_CLEARED_QUEST_ALL_AREAS_COUNT);
				PlayerPrefs.SetInt(KEY_CLEARED_QUEST_ALL_AREAS_COUNT, value);
				UserPrefs.Save();
			}
		}

		/// <summary>
		/// 機種変更コード発行時に発行されたトークン.
		/// </summary>
		public static string ChangeDeviceActivateToken {
			// Returns null, not an empty string, when no token was issued.
			get { return PlayerPrefs.GetString(KEY_CHANGE_DEVICE_ACTIVATE_TOKEN, null); }
			set { 
				Debug.Log("機種変更時にAPIから発行されたActivateTokenを永続化.\n");
				PlayerPrefs.SetString(KEY_CHANGE_DEVICE_ACTIVATE_TOKEN, value);
				Save();
			}
		}

		/// <summary>
		/// 機種変更コード保持しているか否か.
		/// </summary>
		public static bool ExistChangeDeviceActivateToken{ 
			get{ return !string.IsNullOrEmpty(ChangeDeviceActivateToken); } 
		}

		/// <summary>
		/// 機種変更コードを削除.
		/// </summary>
		public static void DeleteChangeDeviceActivateToken()
		{
			Debug.Log("機種変更時にAPIから発行されたActivateTokenを削除.\n");
			PlayerPrefs.DeleteKey(KEY_CHANGE_DEVICE_ACTIVATE_TOKEN);
			UserPrefs.Save();
		}

		/// <summary>
		/// サカショ側で機種変更が開始することを保持
		/// </summary>
		public static void SaveSakashoChangeDeviceStartedFlag()
		{
			Debug.Log("Sakashoの機種変更開始フラグを永続化.\n");
			// Only presence matters; ExistSakashoChangeDeviceStartedFlag tests for a non-empty
			// value, not for "true".
			PlayerPrefs.SetString(KEY_SAKASHO_CHANGE_DEVICE_STARTED_FLAG, "true");
			UserPrefs.Save();
		}

		/// <summary>
		/// サカショ側の機種変更開始フラグを削除
		/// </summary>
		public static void DeleteSakashoChangeDeviceStartedFlag()
		{
			Debug.Log("Sakashoの機種変更開始フラグを削除.\n");
			PlayerPrefs.DeleteKey(KEY_SAKASHO_CHANGE_DEVICE_STARTED_FLAG);
			UserPrefs.Save();
		}

		/// <summary>
		/// サカショ側で機種変更が開始することを保持しているか否か
		/// </summary>
		public static bool ExistSakashoChangeDeviceStartedFlag{
			get { 
				var flag = PlayerPrefs.GetString(KEY_SAKASHO_CHANGE_DEVICE_STARTED_FLAG, null);
				return !string.IsNullOrEmpty(flag);
			}
		}

		/// <summary>
		/// 未完了購入同期の復帰JSON
		/// </summary>
		public static JSONNode UncompletePurchaseSyncJSON {
			get { 
				try{
					// Missing key gives null, which returns null below without parsing.
					var t = PlayerPrefs.GetString(KEY_UNCOMPLETE_PURCHASE_SYNC_JSON, null);
					if (t != null)
						return JSONNode.Parse(t);
				}catch (Exception e){
					// Stored text that fails to parse is deleted so the same error is not raised
					// on every read.
					Debug.LogError(e);
					DeleteUncompletePurchaseSyncJSON();
					return null;
				}

				return null;
			}
			set{ 
				// Assigning null is ignored and does not clear the data; use
				// DeleteUncompletePurchaseSyncJSON to remove it.
				if (value == null)return;

				Debug.Log("未完了の購入同期データを永続化.\n");
				PlayerPrefs.SetString(KEY_UNCOMPLETE_PURCHASE_SYNC_JSON, value.ToString());
				Save();
			}
		}

		/// <summary>
		/// 未完了購入同期の復帰JSON削除
		/// </summary>
		public static void DeleteUncompletePurchaseSyncJSON()
		{
			Debug.Log("未完了の購入同期データを削除.\n");
			PlayerPrefs.DeleteKey(KEY_UNCOMPLETE_PURCHASE_SYNC_JSON);
			UserPrefs.Save();
		}

		/// <summary>
		/// バトルIDを保持
		/// </summary>
		/// <param name="battleId">Battle identifier.</param>
		public static void SaveEventDeckRuleAlert(string battleId) {
			// Only one battle id is kept; saving a new one replaces the previous alert record.
			PlayerPrefs.SetString(KEY_EVENT_DECK_RULE_ALERT, battleId);
		}

		/// <summary>
		/// バトルIDを保持しているか否か
		/// </summary>
		/// <returns><c>true</c>, if event deck rule alert was existed, <c>false</c> otherwise.</returns>
		/// <param name="battleId">Battle identifier.</param>
		public static bool ExistEventDeckRuleAlert(string battleId) {
			var id = PlayerPrefs.GetString(KEY_EVENT_DECK_RULE_ALERT, string.Empty);
			// Compares with an empty default, so asking with "" returns true when nothing has been
			// saved.
			return id == battleId;
		}

		/// <summary>
		/// 最後に使ったトライアルデッキIDを取得
		/// </summary>
		public static string GetLastUseTrialDeckId() {
			return PlayerPrefs.GetString(KEY_LAST_USE_TRIAL_DECK_ID, null);
		}
			
		/// <summary>
		/// 最後に使ったトライアルデッキIDを保存
		/// </summary>
		/// <param name="trialDeckId">Last trial deck identifier.</param>
		public static void SaveLastUseTrialDeckId(string trialDeckId) {
			PlayerPrefs.SetString(KEY_LAST_USE_TRIAL_DECK_ID, trialDeckId);
		}


		/// <summary>
		/// 最後に使ったデッキタイプを取得
		/// </summary>
		public static DeckType GetLastUseDeckType() {
			// An unsaved value reads as 0 and is cast straight to DeckType without range checking.
			return (DeckType)PlayerPrefs.GetInt(KEY_LAST_USE_DECK_TYPE);
		}

		/// <summary>
		/// 最後に使ったデッキタイプを保存
		/// </summary>
		/// <param name="deckType">Last deck type.</param>
		public static void SaveLastUseDeckType(DeckType deckType) {
			PlayerPrefs.SetInt(KEY_LAST_USE_DECK_TYPE, (int)deckType);
		}


		/// <summary>
		/// 最後に使ったミッション種類を取得
		/// </summary>
		public static int GetLastDisplayMissionType() {
			// Returned as a raw int while the saver takes MissionType; 0 means nothing saved.
			var type = PlayerPrefs.GetInt(KEY_LAST_DISPLAY_MISSION_TYPE);
			return type;
		}

		/// <summary>
		/// 最後に使ったミッション種類を保存
		/// </summary>
		/// <param name="type">Last mission type.</param>
		public static void SaveLastDisplayMissionType(MissionType type) {
			PlayerPrefs.SetInt(KEY_LAST_DISPLAY_MISSION_TYPE, (int)type);
		}


		/// <summary>
		/// 最後にミッションの強制表示を許可した時刻を取得
		/// </summary>
		public static double GetLastForceDisplayMissionTime() {
			return PlayerPrefsUtils.GetDouble(KEY_LAST_FORCE_DISPLAY_MISSION_TIME);
	    }

		/// <summary>
		/// 最後にミッションの強制表示を許可した時刻を保存
		/// </summary>
		/// <param name="time">Time.</param>
		public static void SaveLastForceDisplayMissionTime(double time) {
			PlayerPrefsUtils.SetDouble(KEY_LAST_FORCE_DISPLAY_MISSION_TIME, time);
		}


		/// <summary>
		/// 最後に使ったソート方法を取得
		/// </summary>
		/// <returns>最後に使ったソート方法</returns>
		/// <param name="validCardSortList">ソート方法の合法リスト</param>
		public static CardSort GetShopCardCardSort(List<CardSort> validCardSortList) {
			// An unsaved value reads as 0; any value not in the allowed list falls back to its
			// first entry.
			CardSort cardSort = (CardSort)PlayerPrefs.GetInt(KEY_SHOP_CARD_CARD_SORT);
			if (validCardSortList.Contains (cardSort)) {
				return cardSort;
			}
			// The list must hold at least one entry, otherwise indexing throws.
			return validCardSortList [0];
		}

		/// <summary>
		/// 最後に使ったソート方法を保存
		/// </summary>
		/// <param name="cardSort">Card sort.</param>
		public static void SaveShopCardCardSort(CardSort cardSort) {
			PlayerPrefs.SetInt(KEY_SHOP_CARD_CARD_SORT, (int)cardSort);
		}

		/// <summary>
		/// 最後に使ったソート方法を取得
		/// </summary>
		public static StockDeckSort GetStockDeckSort() {
			return (StockDeckSort)PlayerPrefs.GetInt(KEY_STOCK_DECK_SORT);
		}

		/// <summary>
		/// 最後に使ったソート方法を保存
		/// </summary>
		public static void SaveStockDeckSort(StockDeckSort sortType) {
			PlayerPrefs.SetInt(KEY_STOCK_DECK_SORT, (int)sortType);
		}

		/// <summary>
		/// お気に入りカードを取得
		/// </summary>
		public static string GetFavoriteCardUqId() {
			return PlayerPrefs.GetString(KEY_FAVORITE_CARD_UQID, string.Empty);
		}

		/// <summary>
		/// お気に入りカードを保存
		/// </summary>
		public static void SaveFavoriteCardUqId(string uqid) {
			PlayerPrefs.SetString(KEY_FAVORITE_CARD_UQID, uqid);
		}


		/// <summary>
		/// PlayerPrefs.Save
		/// </summary>
		public static void Save() {
			PlayerPrefs.Save();
		}

		/// <summary>
		/// 特定のキーのみ削除
		/// </summary>
		public static void DeleteUnimpotantPrefs() {
			// Clears only the news and login bonus check times, so both are rechecked on the next
			// query; user id and tokens stay.
			DeleteKey(KEY_NEWS_CHECKED_TIME);
			DeleteKey(KEY_LOGIN_BONUS_NEXT_CHECK_TIME);
			Save();
		}
		/// <summary>
		/// すべて削除 ( Back up に使用されているので 慎重な処理 は必要 ).
		/// </summary>
		public static void DeleteAll() {
			// Wipes every PlayerPrefs key, including the user id, change-device token and pending
			// purchase data.
			PlayerPrefs.DeleteAll();
			Save();
		}
		/// <summary>
		/// 引数で指定されたキーを削除 ( Back up に使用されているので 慎重な処理 は必要 ).
		/// </summary>
		private static void DeleteKey(string key) {
			// HasKey guard keeps the log line limited to keys that actually existed.
			if (PlayerPrefs.HasKey(key)) { 
				PlayerPrefs.DeleteKey(key);
				Debug.Log (key + ": PlayerPrefs Deleted.\n");
			}
		}

	}
}
