/*
 * Holds the server-sent startup settings in one lazily created shared instance. RegisterStaticData
 * takes a single JSON node and copies URLs, sub-domains, reminder settings, timeouts and gacha ids
 * into properties. Along the way it derives some values: asset bundle locations chosen by
 * ApplicationSettings.AssetServerType, news show times, and the channel hours for each weekday.
 * Time-limited data is handled in two ways: special banks are filtered once, during registration,
 * against APIClock, while banners, title calls and the campaign flag are checked against APIClock
 * on each call. IsReady becomes true only after a registration pass reaches its end.
 */
namespace BraleZo.ReversiD.Models
{
	using BraleZo.ReversiD.Common;
	using BraleZo.ReversiD.Main.Helpers;
	using BraleZo.ReversiD.Main.Models;
	using BraleZo.ReversiD.Utils;
	using SimpleJSON;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	/// <summary> 静的情報(全体設定、カード、新着情報、広告等) </summary>
	public class StaticData
	{
		/// <summary>
		/// Backing field for Instance; it stays null until the getter is first read.
		/// </summary>
		static StaticData mInstance;
		/// <summary>
		/// Created on first access through the private constructor, so every caller shares one
		/// object that RegisterStaticData fills in.
		/// </summary>
		public static StaticData Instance
		{
			get
			{
				if (mInstance == null) {
					mInstance = new StaticData ();
				}
				return mInstance;
			}
		}
		private StaticData () {}
		
		//MARK: JSONから生成 ////////////////////////////////////////////////
		
		/// <summary>
		/// API通信から取得した初期データを登録します
		/// </summary>
		/// <param name="node">JSON</param>
		public void RegisterStaticData (JSONNode node)
		{
			// いろんなゲットするだけのやつ
			ApiSubDomain = node ["api_sub_domain"].Value;
			MatchSubDomain = node ["match_sub_domain"].Value;
			ExtSubDomain = node ["ext_sub_domain"].Value;
			
			Banners = node ["banner"].AsArray;
			StoreURL = node ["store_url"].Value;
			HelpURL = node ["help_url"].Value;
			LawURL = node ["law_url"].Value;
			PurchaseLawURL = node ["purchaselaw_url"].Value;
			PrivacyPolicyURL = node ["pp_url"].Value;
			RuleURL = node ["rule_url"].Value;
			WikiURL = node ["wiki_url"].Value;
			WebsiteURL = node ["website_url"].Value;
			TwitterURL = node ["twitter_url"].Value;
			LineURL = node ["line_url"].Value;
			CopyrightsURL = node ["copyrights_url"].Value;
			FriendIncentiveURL = node ["friend_incentive_url"].Value;
			
			AssetBundleVersion = node ["asset_bundle_ver"].Value;
			// Three-way choice. LOCAL uses the local asset server plus a fixed json path.
			// Otherwise the main "asset_bundle" URL is used unless the server type is SUB and
			// "asset_bundle_data_sub" is non-empty, in which case "asset_bundle_sub" is used. The
			// version is appended as a query string, so version "12" gives "<url>?12".
			AssetBundleVersionURL = ApplicationSettings.AssetServerType == AssetServerType.LOCAL
				? ApplicationSettings.LocalAssetServer + "assets/assets.json"
					: ApplicationSettings.AssetServerType != AssetServerType.SUB || string.IsNullOrEmpty (node ["asset_bundle_data_sub"].Value) 
					? node ["asset_bundle"].Value + "?" + AssetBundleVersion 
					: node ["asset_bundle_sub"].Value + "?" + AssetBundleVersion;

			// Same choice as AssetBundleVersionURL, also keyed on "asset_bundle_data_sub", so the
			// version URL and the data path always come from the same server.
			AssetBundlePath = ApplicationSettings.AssetServerType == AssetServerType.LOCAL
				? ApplicationSettings.LocalAssetServer 
					: ApplicationSettings.AssetServerType != AssetServerType.SUB || string.IsNullOrEmpty (node ["asset_bundle_data_sub"].Value) 
					? node ["asset_bundle_data_5"].Value 
					: node ["asset_bundle_data_sub"].Value;
			
			AssetBundleMB = node ["asset_bundle_mb"].AsFloat;
			
			// Kept as the raw child sequence; CardVersions.InitWithJSON reads the same sequence
			// further down.
			AllCardsAssetList = node ["card_asset_version"].Childs;
			MenuTopBannerList = new ImmutableMenuTopBannerListModel (node);
			CardTypeString = node ["cardtype_string"];
			RemindSetting = node ["remind_setting"];
			FirstPlayRemindSetting = node ["firstplay_remind_setting"];
			PvPPromoRemindSetting = node ["pvppromo_remind_setting"];
			MissionRewardRemindSetting = node ["missionreward_remind_setting"];
			MissionBeginnerRemindSetting = node ["mission_beginner_remind_setting"];
			BeginnerLoginBonusRemindSetting = node ["beginner_loginbonus_remind_setting"]; // 新規アカウント2日目ログインボーナス通達
			WeeklyRemindSetting = node ["weekly_remind_setting"];
			GiftExpiredRemindSetting = node ["gift_expired_remind_setting"];
			ClassMatchStockMaxRemindSetting = node ["classmatch_stock_max_remind_setting"];
			ClassMatchSeasonRemindSetting = node ["classmatch_season_remind_setting"];
			// The float is cast to int, which truncates, so 12.7 becomes 12; the quick and
			// colosseum timeouts below fall back to this value.
			ClassMatchingTimeoutSeconds = (int)node ["class_matching_timeout_seconds"].AsFloat;
			ClassMatchStamina = node ["class_match_stamina"].AsInt;
			this.QuickBattleMatchingTimeoutSeconds = (int)node ["quick_matching_timeout_seconds"].AsFloat;
			// A zero or negative quick timeout uses the class match timeout instead, e.g. quick 0
			// with class 30 gives 30.
			if (this.QuickBattleMatchingTimeoutSeconds <= 0) {
				this.QuickBattleMatchingTimeoutSeconds = this.ClassMatchingTimeoutSeconds;
			}
			this.ColosseumMatchingTimeoutSeconds = (int)node ["colosseum_matching_timeout_seconds"].AsFloat;
			if (this.ColosseumMatchingTimeoutSeconds <= 0) {
				this.ColosseumMatchingTimeoutSeconds = this.ClassMatchingTimeoutSeconds;
			}
			FriendNearTimeoutSeconds = (int)node ["friend_near_timeout_seconds"].AsFloat;
			
			ChangeDeviceTitleURL = node ["change_device_url_title"].Value;
			ChangeDeviceMenuURL = node ["change_device_url_menu"].Value;
			ChangeDeviceAlertURL = node ["change_device_alert_url"].Value;
			ChangeDeviceAlertURL_NoBackButton = node ["change_device_alert_nobackbtn_url"].Value;

			// Terms has no key of its own and always points at the rule URL.
			TermsURL = RuleURL;
			
			var incentiveInfo = node ["training_match_incentive_info"];
			TrainingMatchIncentiveURL = incentiveInfo ["url"].Value;
			TrainingMatchIncentiveBannerURL = incentiveInfo ["banner_url"].Value;
			TrainingMatchIncentiveHomeBannerURL = incentiveInfo ["home_banner_url"].Value;
			
			this.ClassMatchURL = node ["classmatch_url"].Value;
			this.ClassMatchBannerURL = node ["class_match_incentive"].Value;

			EnabledDebugMode = node ["debug_mode"].AsBool;
			
			// カード情報生成
			CardVersions.InitWithJSON (AllCardsAssetList);
			AssetLastModified = node ["asset_last_modified"].AsDouble;
			CardAssetLastModified = node ["card_asset_last_modified"].AsDouble;
			BoardLastModified = node ["board_last_modified"].AsDouble;
			
			//お知らせ
			ParseNews (node ["news"]);
			TitleCalls = node ["title_calls"].AsArray;

			//期間限定開放(endが設定されていない場合は永久開放)
			SpecialBanks = new List<string>();
			// The list is filtered only here, so a bank whose window opens or closes later is not
			// picked up or dropped until RegisterStaticData runs again.
			var specialBanks = node["special_banks"];
			if(specialBanks != null)
			{
				var now = APIClock.Instance.Now;
				for(int index = 0, count = specialBanks.Count; index < count; index++)
				{
					var node_ = specialBanks[index];
					// Missing "begin" or "end" is passed to IsDuration as null.
					var begin = AppModel.ParseJSONValue<string>(node_, "begin", null);
					var end = AppModel.ParseJSONValue<string>(node_, "end", null);
					if(DateTimeUtils.IsDuration(now, begin, end))
					{
						var str = AppModel.ParseJSONValue<string>(node_, "bank_key", null);
						//なんか、効果時間やカードレアリティ等も設定されているがクライアントでは使われていないので無視
						this.SpecialBanks.Add(str);
					}
				}
			}

			//SWキャンペーン
			var sum2016 = node["sw_campaign_2016"];
			if(sum2016 != null)
			{
				// The string is parsed as a time at offset +09:00 and stored as UTC unix time, so
				// InSWCampaign can compare it with APIClock.Instance.Now.
				SWCampaign_Begin = DateTimeUtils.ToUtcUnixTime(System.DateTime.Parse(sum2016["start"].Value + "+09:00"));
				SWCampaign_End = DateTimeUtils.ToUtcUnixTime(System.DateTime.Parse(sum2016["end"].Value + "+09:00"));
				SWCampaign_BannerURL = sum2016["banner_url"].Value;
				SWCampaign_DetailURL = sum2016["detail_url"].Value;
			}

			ProblemReportURL = node ["problem_report_url"].Value;
			NPCChat = node["npc_chat"].AsArray;
			ExistanceConfirmingVersion = (int)node ["existance_confirming_version"].AsFloat;

			this.PvPCutin3Layer = new SystemInfoModel(node["pvp_cutin_3layer"]);
			this.GachaMixItemRatio = node["gacha_mix_item"];
			this.GachaVibeRatio = node["gacha_vibe"];

			var dealStreamProblemDevicesArray = node["deal_stream_problem_devices"].AsArray;
			// Rebuilt on each registration; duplicate device names collapse into one entry.
			this.DealStreamProblemDevices = new HashSet<string> ();
			for (int i = 0; i < dealStreamProblemDevicesArray.Count; i++) {
				this.DealStreamProblemDevices.Add (dealStreamProblemDevicesArray[i].Value);
			}
			
			ReversiChannelURL = node ["reversi_ch_url"].Value;
			ReversiChRegularShowTime = new Dictionary<DayOfWeek, List<int>>();
			
			// Each entry has a three-letter day code and an hour; several entries for the same day
			// add to that day's list in order, e.g. mon/20 and mon/21 give Monday [20, 21].
			var chRegularShowTimes = node ["reversi_ch"]["regular_show_time"].AsArray;
			for (var i = 0; i < chRegularShowTimes.Count; i++) {
				DayOfWeek key;
				switch ((string)chRegularShowTimes [i] ["day"]) {
				case "mon":
					key = DayOfWeek.Monday;
					break;
				case "tue":
					key = DayOfWeek.Tuesday;
					break;
				case "wed":
					key = DayOfWeek.Wednesday;
					break;
				case "thu":
					key = DayOfWeek.Thursday;
					break;
				case "fri":
					key = DayOfWeek.Friday;
					break;
				case "sat":
					key = DayOfWeek.Saturday;
					break;
				case "sun":
					key = DayOfWeek.Sunday;
					break;
				// An unknown day code is logged and only that entry is skipped; the loop goes on
				// with the next one.
				default:
					Debug.LogError ("invalid day of week data found:" + (string)chRegularShowTimes [i] ["day"]);
					continue;
				}
					
				if (!ReversiChRegularShowTime.ContainsKey (key)) {
					ReversiChRegularShowTime [key] = new List<int> ();
				}
				// The hour is read as a float and truncated to int.
				ReversiChRegularShowTime [key].Add ((int)chRegularShowTimes [i] ["hour"].AsFloat);
			}
			
			var expFeatureArray = node["experimental_feature"].AsArray;
			ExperimentalFeature = new HashSet<string> ();
			for (int i = 0; i < expFeatureArray.Count; i++) {
				this.ExperimentalFeature.Add (expFeatureArray[i].Value);
			}

			//開催中のイベント
			EventScheduleURL = node["event_schedule_url"].Value;
			EventDetailURL = node["event_detail_url"].Value;

			ClassMatchClosedInfo = node["classmatch_closed_info"];

			ClassMatchBgmMap = new Dictionary<ClassMatchId, string> ();
			var bgmMap = node ["classmatch_bgm"];
			// One lookup per entry in CommonDefinition.classMatchIdMap, using its string key in
			// the JSON and its ClassMatchId as the dictionary key. A failing lookup is logged and
			// only that id is left out of the map.
			foreach(var pair in CommonDefinition.classMatchIdMap) {
				try {
					ClassMatchBgmMap [pair.Value] = bgmMap [pair.Key];
				}
				catch(Exception e) {
					Debug.LogError (e);
				}
			}

			CountdownGachaIds = node["countdown_gacha_id"].AsArray.Childs.Select(source => source.Value).ToList();
			// Always holds three entries in the fixed order god, evil, dragon, so callers can rely
			// on index 0, 1 and 2 meaning these.
			MiracleGachaIds = new List<string>();
			MiracleGachaIds.Add(node["miracle_gacha_id"]["god"]);
			MiracleGachaIds.Add(node["miracle_gacha_id"]["evil"]);
			MiracleGachaIds.Add(node["miracle_gacha_id"]["dragon"]);

			MenuHighlightScheduler.Update(node["menu_highlight"]);

			// Set last: if anything above throws, a first registration leaves IsReady false.
			IsReady = true;
		}
		/// <summary>
		/// True once RegisterStaticData has run to its end at least once; it is never set back to
		/// false.
		/// </summary>
		public bool IsReady
		{
			get;
			private set;
		}

		#region アセットバンドル関係
		public string AssetBundleVersion {
			get;
			private set;
		}
		public string AssetBundleVersionURL {
			get;
			private set;
		}
		public string AssetBundlePath {
			get;
			private set;
		}
		public float AssetBundleMB {
			get;
			private set;
		}
		public double AssetLastModified {
			get;
			private set;
		}
		public double CardAssetLastModified {
			get;
			private set;
		}
		public double BoardLastModified {
			get;
			private set;
		}

		public string ResourceBaseDir { 
			get;
			private set;
		}

		#endregion
		
		#region お知らせバナー
		/// <summary>
		/// Raw banner array, filtered by GetActiveBanners each time it is called.
		/// </summary>
		SimpleJSON.JSONArray Banners {
			get;
			set;
		}

		/// <summary>
		/// Returns an empty list when no banners are registered. Otherwise it keeps the banners
		/// whose window contains the current APIClock time: with neither bound always; with only a
		/// begin from that time on; with only an end until that time (exclusive); with both via
		/// DateTimeUtils.IsDuration. Bounds are read at offset +09:00.
		/// </summary>
		public List<JSONNode> GetActiveBanners()
		{
			if(Banners == null)
			{
				return new List<JSONNode>();
			}
			return Banners.Childs.Where (node => {
				string begin = AppModel.ParseJSONValue<string> (node, "begin", null);
				string end = AppModel.ParseJSONValue<string> (node, "end", null);
				if (begin == null && end == null)
				{
					return true;
				}
				else if(end == null)
				{
					return APIClock.Instance.Now >= DateTimeUtils.ToUtcUnixTimeFromString(begin, "+09:00");
				}
				else if(begin == null)
				{
					return APIClock.Instance.Now < DateTimeUtils.ToUtcUnixTimeFromString(end, "+09:00");
				}
				else
				{
					return DateTimeUtils.IsDuration(APIClock.Instance.Now, begin, end);
				}
			}).ToList();
		}
		#endregion
		#region リバチャリンク
		public string ReversiChannelURL {
			get;
			private set;
		}
		#endregion
		
		#region 開催中のイベント

		//---このゲーム特有の「イベント」。リバチャ配信やサーバー訓練は含まれない
		public string EventScheduleURL {
			get;
			private set;
		}
		public string EventDetailURL {
			get;
			private set;
		}
		/// <summary>
		/// False for both null and empty, so an unregistered or blank URL counts as absent.
		/// </summary>
		public bool ExistsScheduleURL {
			get { return !string.IsNullOrEmpty(EventScheduleURL); }
		}
		public bool ExistsDetailURL {
			get { return !string.IsNullOrEmpty(EventDetailURL); }
		}
		#endregion
		
		#region 各種リンク
		public string StoreURL
		{
			get;
			private set;
		}
		public string TermsURL
		{
			get;
			private set;
		}
		public string LawURL
		{
			get;
			private set;
		}
		public string PurchaseLawURL
		{
			get;
			private set;
		}
		public string PrivacyPolicyURL
		{
			get;
			private set;
		}
		public string RuleURL
		{
			get;
			private set;
		}
		public string WikiURL
		{
			get;
			private set;
		}
		public string CopyrightsURL
		{
			get;
			private set;
		}
		public string FriendIncentiveURL
		{
			get;
			private set;
		}
		public string HelpURL
		{
			get;
			private set;
		}
		public string WebsiteURL
		{
			get;
			private set;
		}
		public string TwitterURL
		{
			get;
			private set;
		}
		public string LineURL
		{
			get;
			private set;
		}
		public string TrainingMatchIncentiveURL
		{
			get;
			private set;
		}
		public string TrainingMatchIncentiveBannerURL {
			get;
			private set;
		}
		public string TrainingMatchIncentiveHomeBannerURL {
			get;
			private set;
		}
		public string ClassMatchURL {
			get;
			private set;
		}
		public string ClassMatchBannerURL {
			get;
			private set;
		}
		public string ChangeDeviceTitleURL
		{
			get;
			private set;
		}
		public string ChangeDeviceMenuURL
		{
			get;
			private set;
		}
		public string ChangeDeviceAlertURL
		{
			get;
			private set;
		}
		public string ChangeDeviceAlertURL_NoBackButton
		{
			get;
			private set;
		}
		public int ClassMatchStamina {
			get;
			private set;
		}
		/// <summary>
		/// Whole seconds.
		/// </summary>
		public int ClassMatchingTimeoutSeconds {
			get;
			private set;
		}
		public int QuickBattleMatchingTimeoutSeconds {
			get;
			private set;
		}
		public int ColosseumMatchingTimeoutSeconds {
			get;
			private set;
		}   
		public int FriendNearTimeoutSeconds {
			get;
			private set;
		}
		#endregion
		
		#region カードリストやカードアイコン用のアセット
		/// <summary>
		/// The sequence of children of "card_asset_version" that card version data is built from.
		/// </summary>
		public IEnumerable<JSONNode> AllCardsAssetList {
			get;
			private set;
		}

		#endregion
		
		#region メニューTOPに表示する告知関係
		
		public ImmutableMenuTopBannerListModel MenuTopBannerList { //告知バナー
			get;
			private set;
		}
		public JSONNode CardTypeString { //カード名
			get;
			private set;
		}
		/// <summary>
		/// A fixed value, not read from the JSON.
		/// </summary>
		public int ReinforceCardType { // 補強カード
			get { 
				return 1;
			}
		}
		
		#endregion
		
		#region プッシュ通知
		public JSONNode RemindSetting {
			get;
			private set;
		}

		public JSONNode FirstPlayRemindSetting {
			get;
			private set;
		}

		public JSONNode PvPPromoRemindSetting {
			get;
			private set;
		}

		public JSONNode MissionRewardRemindSetting {
			get;
			private set;
		}

		public JSONNode MissionBeginnerRemindSetting {
			get;
			private set;
		}

		public JSONNode BeginnerLoginBonusRemindSetting { // 新規アカウント2日目ログインボーナス通達
			get;
			private set;
		}

		public JSONNode WeeklyRemindSetting { // ログインボーナス通達
			get;
			private set;
		}
		
		public JSONNode GiftExpiredRemindSetting {
			get;
			private set;
		}

		//定員オーバー時の通知
		public JSONNode ClassMatchStockMaxRemindSetting { // クラス別対戦ストック上限満タン通知
			get;
			private set;
		}
		//年間王座戦開催時の通知
		public JSONNode ClassMatchSeasonRemindSetting {
			get;
			private set;
		}
		#endregion

		#region 開発者用モード
		
		/// <summary>開発者用モード フラグ</summary>
		public bool EnabledDebugMode {
			get;
			private set;
		}
		#endregion
		//承認URL
		public string ApiSubDomain {
			get;
			private set;
		}

		public string MatchSubDomain {
			get;
			private set;
		}

		public string ExtSubDomain {
			get;
			private set;
		}
		#region お知らせ
		/// <summary>
		/// The raw "news" node; the two show-time getters below read from it, so ParseNews sets it
		/// before using them.
		/// </summary>
		private JSONNode News {
			get;
			set;
		}
		/// <summary>
		/// Null when no news node is stored; otherwise the "regular_show_time" field as a string.
		/// </summary>
		private string NewsRegularShowTime {
			get {
				if (this.News == null) {
				
					return null;
				} 
				return News["regular_show_time"];
			}
		}
		/// <summary>
		/// Filled by ParseNews. "21:30" gives 21 and 30; a missing value or one without exactly two
		/// parts around ':' gives -1 for both.
		/// </summary>
		public int NewsRegularShowTimeHours { get; private set; }
		public int NewsRegularShowTimeMinutes { get; private set; }

		private string NewsSpecialShowTime {
			get {
				if (this.News == null) {
					return null;
				}
				return News["special_show_time"];
			}
		}

		/// <summary>
		/// Unix time of the special news time, or 0 when the value is missing or fails to parse.
		/// </summary>
		public double NewsSpecialShowUnixTime {
			get;
			private set;
		}

		public JSONArray TitleCalls {
			get;
			private set;
		}

		//期間限定開放リスト
		public List<string> SpecialBanks {
			get;
			private set;
		}

		/// <summary>
		/// Returns null when there are no title calls. Otherwise it takes the first entry, in array
		/// order, whose begin/end window contains the current APIClock time, and reads its
		/// "event_name".
		/// </summary>
		public string GetTitleCallEventName() {
			if(TitleCalls == null || TitleCalls.Count == 0) {
				return null;
			}
			var now = APIClock.Instance.Now;
			var node = TitleCalls.Childs.FirstOrDefault(item => {
				var begin = AppModel.ParseJSONValue<string>(item, "begin", null);
				var end = AppModel.ParseJSONValue<string>(item, "end", null);
				return DateTimeUtils.IsDuration(now, begin, end);
			});
			return AppModel.ParseJSONValue<string>(node, "event_name", null);
		}

		/// <summary>
		/// Stores the node first because NewsRegularShowTime and NewsSpecialShowTime read from
		/// News. Then it sets the hour/minute pair and the special unix time, using -1 and 0 as the
		/// "not set" values.
		/// </summary>
		void ParseNews(JSONNode newsNode) {
			News = newsNode;

			if (NewsRegularShowTime != null) {
				var splited = NewsRegularShowTime.Split (':');
				if (splited.Length == 2) {
					NewsRegularShowTimeHours = int.Parse (splited [0]);
					NewsRegularShowTimeMinutes = int.Parse (splited [1]);
				} else {
					NewsRegularShowTimeHours = NewsRegularShowTimeMinutes = -1;
				}
			} else {
				NewsRegularShowTimeHours = NewsRegularShowTimeMinutes = -1;
			}

			if (NewsSpecialShowTime != null) {
				try												//日本標準時+09:00 
				{
					// The offset is appended so the text is read as +09:00 local time before it is
					// converted to UTC unix time; a parse failure is logged and leaves 0.
					DateTime dateTime = DateTime.Parse(NewsSpecialShowTime+ "+09:00");
					NewsSpecialShowUnixTime = DateTimeUtils.ToUtcUnixTime(dateTime);
				} catch (Exception e) {
					NewsSpecialShowUnixTime = 0;
					Debug.LogError(e);
				}
			} else {
				NewsSpecialShowUnixTime = 0;
			}
		}
		#endregion

		#region SWキャンペーン
		//SWキャンペーン
		public double SWCampaign_Begin {get; private set;}
		public double SWCampaign_End {get; private set;}
		public string SWCampaign_BannerURL {get; private set;}
		public string SWCampaign_DetailURL {get; private set;}
		/// <summary>
		/// True only while Begin &lt;= now &lt; End. A Begin of 0, which is the value when no
		/// campaign was registered, never counts as active.
		/// </summary>
		public bool InSWCampaign
		{
			get 
			{
				var now = APIClock.Instance.Now;
				return SWCampaign_Begin > 0 && SWCampaign_Begin <= now && SWCampaign_End > now;
			}
		}
		#endregion

		#region 問題報告
		public string ProblemReportURL { get; private set; }	//問題報告
		#endregion
		
		#region NPCチャット

		public JSONArray NPCChat { get; private set; }
		
		#endregion

		#region 存在確認 
		public int ExistanceConfirmingVersion {
			get; 
			private set;
		}
		#endregion 

		#region 3層対戦演出

		public SystemInfoModel PvPCutin3Layer {
			get;
			private set;
		}

		#endregion

		#region 魔術書ミックス演出

		public SimpleJSON.JSONNode GachaMixItemRatio {
			get;
			private set;
		}

		public SimpleJSON.JSONNode GachaVibeRatio {
			get;
			private set;
		}

		#endregion

		#region ぶっちゃけの出来ないデバイス 

		public HashSet<string> DealStreamProblemDevices {
			get;
			private set;
		}

		#endregion 

		#region リバチャ定時変更時間

		/// <summary>
		/// Maps each weekday to the hours listed for it; days that are absent from the data have no
		/// key.
		/// </summary>
		public Dictionary<DayOfWeek, List<int>> ReversiChRegularShowTime {
			get;
			private set;
		}

		#endregion

		#region 実験中機能

		public HashSet<string> ExperimentalFeature {
			get;
			private set;
		}

		#endregion
		
		#region クラス別対戦に関する設定
		public SimpleJSON.JSONNode ClassMatchClosedInfo {
			get;
			private set;
		}
		
		/// <summary>
		/// Only ids whose lookup succeeded during registration are present.
		/// </summary>
		public Dictionary<ClassMatchId, string> ClassMatchBgmMap {
			get;
			private set;
		}
		#endregion

		#region ガチャ関連

		public List<string> CountdownGachaIds { get; private set; }
		public List<string> MiracleGachaIds { get; private set; }

		#endregion ガチャ関連
	}
}
