/*
 * Defines sound event ids, diagnosis character ids, and the asynchronous audio operations built on
 * AssetAsyncOperation. AudioLoadBanksOperation hands out one AudioLoadBankOperation per bank name
 * through GetNext and weights progress by resource count. Each bank operation asks AudioManager
 * for one AudioLoadResourceOperation per resource setting, waiting on each in turn, then fetches
 * the AudioBank and watches its status. The full resource operation waits for an asset bundle
 * request to yield a TextAsset, then has AudioManager unzip it into an AudioUnzipOperation that
 * writes the file to disk.
 */
namespace BraleZo.ReversiD.Assets
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using DnSystem.DeAL;
	
	/// <summary>
	/// サウンド識別用定数
	/// </summary>
	public static class SE
	{
		// Start of sfx_sys
		public const string TAP_SUBMIT = "sfx_sys001";					// 決定タップ
		public const string TAP_SELECT = "sfx_sys002";					// 選択タップ
		public const string TAP_UNSELECTABLE = "sfx_sys003";			// 選択不可タップ
		public const string TAP_CANCEL = "sfx_sys004";					// キャンセルタップ
		public const string DIALOG = "sfx_sys005";						// 大ダイアログ表示
		public const string PAGING = "sfx_sys006";						// ページング（キャラ一覧カードのスクロール汎用）
		public const string EXP = "sfx_sys007";							// EXP
		public const string PURCHASE = "sfx_sys008";					// 購入
		public const string SOLD = "sfx_sys009";						// 売却
		public const string REQUIRED = "sfx_sys010";					// 硬貨
		public const string GACHA_INSERT_5 = "sfx_sys011";				// ガチャチケット投入（最低 5 秒の長さ）
		public const string GACHA_ENV_NOISE = "sfx_sys013";				// ガチャ環境音（ノイズ含む）
		public const string GACHA_ENV_LEVER = "sfx_sys014";				// ガチャ環境音（レバー含む）のため必要
		public const string GACHA_ENV_PULSE = "sfx_sys017";				// ガチャ環境音（パルス波のみ）ガチャ演出レバーを回す演出のため必要
		public const string GACHA_ENV_STEAM = "sfx_sys018";				// ガチャ環境音（蒸気など）
		public const string GACHA_ENV_BELT = "sfx_sys021";				// ガチャ環境音（ベルトコンベアなど）
		public const string GACHA_ENV_COUNTER = "sfx_sys022";			// ガチャ環境音（カウンター音、パルス波）
		public const string UPGRADE_SUCCESS = "sfx_sys029";				// 強化通常成功
		public const string UPGRADE_SUCCESS_BETTER = "sfx_sys030";		// 強化大成功
		public const string UPGRADE_SUCCESS_GREAT = "sfx_sys031";		// 強化特大成功
		public const string UPGRADE_SUCCESS_EXCELLENT = "sfx_sys032";	// 強化特大成功2
		public const string EVO_IN_ITEMS = "sfx_sys033";				// 進化演出（飛んでくるマテリアル）必要
		public const string EVO_OUT_ITEMS = "sfx_sys034";				// 進化演出（大型消滅音）
		public const string CHARA_GET = "sfx_sys035";					// ガチャ演出終了時のキャラ入手時の SE
		public const string POWERUP_BASE_CARD = "sfx_sys037";			// 強化合成演出（台座のカード）
		public const string POWERUP_MATERIAL_CARDS = "sfx_sys038";		// 強化合成演出（カードが消える演出で使われる、複数枚ある）
		public const string POWERUP_LIGHT = "sfx_sys039";				// 強化合成演出（ラストの光る演出で使われる、カードが消える演出と同じ長さ）
		public const string POWERUP_LEVEL_UP_PROGRESS = "sfx_sys040";	// レベルアップ演出（+S）
		public const string POWERUP_SKILL_UP_TITLE = "sfx_sys041";		// スキルレベルアップ演出（+S）
		public const string GACHA_COLOR_TRANS_NONE = "sfx_sys042";		// ガチャ：色変化なし 演出SE拡充対応　(パルス波)
		public const string GACHA_COLOR_COPER_SILVER = "sfx_sys043";	// ガチャ：銅→銀
		public const string GACHA_COLOR_SILVER_GOLD = "sfx_sys044";		// ガチャ：銀→金
		public const string GACHA_COLOR_SILVER_GOLD2 = "sfx_sys045";	// ガチャ：確定演出のとき
		public const string GACHA_WHITE_OUT = "sfx_sys046";				// ガチャのホワイトアウトに対応する sag4 のワンショット SE（俺コレと音が似てる）
		public const string GACHA_TURN_ON = "sfx_sys047";				// ガチャ画面遷移時の SE
		public const string CHAT = "sfx_sys048";
		public const string PvP = "sfx_sys049";							// PvP警告
		public const string DIAGNOSIS = "sfx_me004";					// 俺、このキャラになりたいかも？ ファンファーレ（ME仕様）
		public const string COMMON_1 = "sfx_sys060_s";					// キャラ緊急ボイスパス
		public const string TOPBANNER_OPEN = "sfx_sys057_s";			// ボイス再生のSE
		public const string TOPBANNER_CLOSE = "sfx_sys058_s";			// ボイスを半分も聞いてないときSE
		public const string TOPBANNER_EYES = "sfx_sys059_s";			// コレクション終了のSE
		public const string COLOSSEUM_WIN = "sfx_sys061_s";				// 闘技場勝利のSE
		public const string COLOSSEUM_GOT1 = "sfx_sys062_s";			// 闘技場報酬獲得SE1
		public const string COLOSSEUM_GOT2 = "sfx_sys063_s";			// 闘技場報酬獲得SE2
		public const string COLOSSEUM_ALREADYGOTTEN = "sfx_sys064_s";	// 闘技場既に報酬獲得しているSE
		public const string COLOSSEUM_BORDER = "sfx_sys065_s";			// 闘技場境界線、状態SE
		public const string LILIA_WELCOME_PLATE = "sfx_sys066_s";		// リリィ登場時の音
		public const string LILIA_REWARD_ALERT = "sfx_sys067_s";		// リリィに報酬を当てる音
		public const string LILIA_MISSION_HIGHLIGHT = "sfx_sys068_s";	// リリィミッションクリア時に赤いバーが光る音
		public const string LILIA_MISSION_ALL_CLEAR = "sfx_sys069_s";	// リリィミッション全達成時
		public const string LILIA_MISSION_PLATE = "sfx_sys066_2";		// リリィミッションオープンの音
		public const string GACHA_BINGO_CURSOR = "sfx_sys070";			// ビンゴ_カーソルSE
		public const string GACHA_BINGO_GET = "sfx_sys071_s";			// 獲得SE
		public const string GACHA_BINGO_REACH = "sfx_sys072_s";			// リーチSE 
		public const string GACHA_BINGO_BINGO = "sfx_sys073_s";			// ビンゴSE
		public const string GACHA_BINGO_CHECKED = "sfx_sys074_s";       // 読み込み時にボタンにカーソルが合っている時のSE
		public const string MISSION_ALERT = "sfx_sys075_s";             // ミッションアラートSE
		public const string TOP_SUMMON = "sfx_sys076_s";                // トップ→合成への遷移時SE
		// End of sfx_sys

		// Start of sfx_btl
		public const string PIECE_ENTRY = "sfx_btl001";			// コマ登場音
		public const string PIECE_SELECT = "sfx_btl002";		// コマ：選択
		public const string PIECE_PLACE = "sfx_btl003";			// コマ：配置
		public const string PIECE_FLIP = "sfx_btl004";			// コマ：ひっくり返る一瞬（レア度不定）

		public const string CHARA_SUBSTANCE = "sfx_btl005";		// キャラ：実体化音（共通）
		public const string CHARA_SHOOT_L = "sfx_btl006_l";		// キャラ：射撃音 L
		public const string CHARA_SHOOT_M = "sfx_btl006_m";		// キャラ：射撃音 M
		public const string CHARA_SHOOT_S = "sfx_btl006_s";		// キャラ：射撃音 S

		public const string HP_SMALL = "sfx_btl007";			// HP 減少（小）
		public const string HP_MIDDLE = "sfx_btl008";			// HP 減少（中）
		public const string HP_LARGE = "sfx_btl009";			// HP 減少（大）

		public const string SKILL = "sfx_btl011";				// スキル発動時
		public const string HEAL = "sfx_btl012";				// 回復（毒の回復とかも）
		public const string SKILL_PROTECTION = "sfx_btl013";	// バリア系スキル発動時（バリア、封印されない）

		public const string INCREASE = "sfx_btl014";			// パラメータ上昇

		// sfx_btl015 は sfx_btl010_02 と同じ実装だったので欠番扱いにした。

		public const string PIECE_ENTRY_STARTUP = "sfx_btl016";	// コマ登場演出：土台出現演出
		public const string CHARA_SUBSTANCE2 = "sfx_btl017";	// キャラ実体化音（SE）：電気音のジリリ＝＝という音

		public const string POISON = "sfx_btl018";				// 毒スキル発動（ローポリ青血噴水）

		// sfx_btl020 は sfx_btl017 と同じだったので欠番扱い

		public const string BREAK = "sfx_btl019";				// 破壊バフ発動（割る音）
		public const string HP_COUNTER = "sfx_btl021";			// HP減少カウンター（セピア音）

		public const string SET_TRAP = "sfx_btl022";			// トラップ設置
		public const string FIRE_TRAP = "sfx_btl023";			// トラップ発動浪漫（発火音）
		public const string AURA = "sfx_btl024";				// オーラ
		public const string AVOID = "sfx_btl025";				// 回避（ディストーションのワープ音）
		public const string LOCK = "sfx_btl026";				// ロック（コレを引いた時の音みたいな硬い金属音）

		public const string RESIST_HP1 = "sfx_btl027";			// HP減少2回目以降
		public const string EXPAND_HP = "sfx_btl028";			// ふくらむ

		public const string DRAIN = "sfx_btl029";				// ドレイン（吸う音）

		public const string CELL_POSITIVE = "sfx_btl031";		// マスに付与した効果が正の場合
		public const string CELL_NEGATIVE = "sfx_btl032";		// マスに付与した効果が負の場合

		// sfx_btl033 は sfx_btl019 と同じだったので欠番扱い

		public const string FIRST_CLEAR_REWARD = "sfx_btl034";	// 領域マス初回突入時の報酬獲得

		public const string DISAPPEAR_PIECE = "sfx_btl035";     // 味方ピース消滅音

		public const string DECREASE = "sfx_btl036";            // パラメータ下降頭跳ね返り音

        public const string SKILL_CC = "sfx_btl037";            // CC系（状態異常付与）スキルの音

        public const string SKILL_DISENABLE = "sfx_btl038";     // スキル全般を使えなくした時の音

        public const string UNDEAD_EXCHANGE = "sfx_btl039";     // 不老の効果時の音

        public const string PENETRATE = "sfx_btl040";			// 貫通の効果時の音

        public const string SUMMON = "sfx_btl041";              // 召喚の効果時の音（SAFマーク捨て時の音）

        public const string SACRIFICE = "sfx_btl042";           // 捨て駒の音

        public const string CLOCKBOMB_FIRE = "sfx_btl043";      // 時限爆弾発動時の音

        public const string CLOCKBOMB_EXEC = "sfx_btl044";      // 時限爆弾起爆時の音

        public const string CONFUSION_EXEC = "sfx_btl045";      // 混乱の設置・発動時の音

        public const string CONFUSION_ROULETTE = "sfx_btl046";  // 混乱の判定時の音

        public const string CHARGE = "sfx_btl047";              // charge攻撃の音

        public const string CHARGE_MAX = "sfx_btl048";          // charge攻撃Max時

        public const string YOUR_TURN = "sfx_btl049";           // 自分の番の時

        public const string CURSE = "sfx_btl050";               // CURSE付与時

        public const string CURSE_STAY = "sfx_btl051";          // CURSE维持

        public const string CURSE_MORE = "sfx_btl052";          // CURSE追加付与
        // End of sfx_btl

        // START of sfx_me
        public const string TITLE = "sfx_me001";                 // タイトルで鳴るＭＥ
        public const string LOSE = "sfx_me002";                  // 負けたときに鳴るME
        public const string BOSS_WARNING = "sfx_me003";          // ボスを出現させる際警告
        public const string EXTRA_BATTLE = "sfx_me005_s";           // ハードモード
                                                             // END of sfx_me

        // START of btl_1000
        public const string FIRST_BATTLE_VOICE1 = "sfx_btl1000";                // 初回バトルボイス
        public const string FIRST_BATTLE_VOICE2 = "sfx_btl1001";                // 初回バトルボイス
        public const string FIRST_BATTLE_ON_DECK = "g809b_onDeck2";             // デッキに飛んでくる音(俺コレ流用)
        public const string FIRST_BATTLE_LAST_SHOOT = "g809b_onBoard";          // 盤面に飛んでくる音(俺コレ流用)
                                                                                // END of btl_1000

        // START of sys_50
        public const string CLASSMATCH_GOTSTAR = "sfx_sys051_s";    // 「〜 Sabbathで ⭐︎ GET?」シーンのfail2.wav
        public const string CLASSMATCH_COUNTUP = "sfx_sys052";      // 〜，Sabbathで ⭐︎が3回貯まった時
        public const string CLASSMATCH_CLASSUP = "sfx_sys053_s";    // Sabbathで⭐︎のNEXTをタップして、「Sabbathに昇格?」シーンのSE_CONFIRM_03.wav
        public const string CLASSMATCH_GOTPROOF = "sfx_sys054_s";   // 猫娘がゲットウインドウを消して、「ステージがオープン!」シーンで，Sabbathになった時のfinish_pad6.wav
        public const string CLASSMATCH_LOSTSTAR = "sfx_sys055";     // 過去のダンバ演出を保持
        public const string CLASSMATCH_CLASSDOWN = "sfx_sys056_s";  // 猫娘がゲットウインドウを消して、「ステージがロック!」シーンで，Sabbathを卒業の時cancel1.wav
                                                                    // END of sys_50

        /// <summary>
        /// コンボ数に対応する SE を文字列で取得する
        /// </summary>
        private static readonly string[] SKILL_COMBO =
        {
			"sfx_btl010_01",
			"sfx_btl010_02",
			"sfx_btl010_03",
			"sfx_btl010_04",
		};

		/// <summary>
		/// n 枚目のピースを決めるときの SE を文字列で取得する
		/// </summary>
		private static readonly string[] COUNT_PIECE =
		{
			"sfx_btl030_01",
			"sfx_btl030_02",
			"sfx_btl030_03",
			"sfx_btl030_04",
			"sfx_btl030_05",
			"sfx_btl030_06",
			"sfx_btl030_07",
			"sfx_btl030_08",
			"sfx_btl030_09",
			"sfx_btl030_10",
		};

		/// <summary>
		/// コンボ数に対応する SE を文字列で取得する
		/// </summary>
		public static string GetComboSE(int count)
        {
            // Counts below 1 use the first combo sound and counts above 4 the last, e.g. 0 gives
            // "sfx_btl010_01" and 7 gives "sfx_btl010_04"; subtracting 1 turns the clamped count
            // into an array index.
            count = Mathf.Clamp(count, 1, 4);

            return SKILL_COMBO[count - 1];
        }

        /// <summary>
        /// n 枚目のピースを決めるときの SE を文字列で取得する
        /// </summary>
        public static string GetPieceCountSE(int count)
        {
            // The same clamping over ten entries: 3 gives "sfx_btl030_03" and 15 gives
            // "sfx_btl030_10".
            count = Mathf.Clamp(count, 1, 10);

            return COUNT_PIECE[count - 1];
        }
    }

    public static class Diagnosis
	{
		/// <summary>
		/// Suffixes that AudioUtils.PlayDiagnosisVoice appends to the character id.
		/// </summary>
		public const string SELECT = "select";
		public const string DECISION = "decision";

		/// <summary>
		/// Maps diagnosis result ids 1 through 9 to character ids used as voice event prefixes; any
		/// other id, including 0 and negatives, returns an empty string.
		/// </summary>
		public static string GetCharaId(int resultId)
		{
			string charaId = string.Empty;

			switch (resultId)
			{
				case 1: // s
					charaId = "g714"; // リリンウッド（GLAS）
					break;
				case 2: // a
					charaId = "g712"; // カミラ（VAMPY）
					break;
				case 3 : // b
					charaId = "g713"; // マリス（FAIRY）
					break;
				case 4: // c
					charaId = "e717"; // ディアズ（KIKI）
					break;
				case 5: // d
					charaId = "e715"; // バーグ（ARTO）
					break;
				case 6: // e
					charaId = "e716"; // フォルム（LUID）
					break;
				case 7: // f
					charaId = "d716"; // ゲドー（MEKA）
					break;
				case 8: // g
					charaId = "d718"; // ルゼ（NEON）
					break;
				case 9: // h
					charaId = "d717"; // ラスティー（CROW）
					break;
			}

			return charaId;
		}
	}

	/// <summary>
	/// All writing happens in the constructor; the operation itself then only counts updates before
	/// it reports done.
	/// </summary>
	public class AudioUnzipOperation : AssetAsyncOperation
	{
		const int kRequiredFrameCount = 1;
		int m_FrameCount = 0;
		string m_Path;

		/// <summary>
		/// Overwrites any existing file at path, and any IO exception surfaces from the
		/// constructor.
		/// </summary>
		public AudioUnzipOperation(string path, string text)
		{
			m_Path = path;
			System.IO.File.WriteAllText(path, text);
		}

		public AudioUnzipOperation(string path, byte[] bytes)
		{
			m_Path = path;
			System.IO.File.WriteAllBytes(path, bytes);
		}


		protected override bool IsDone()
		{
			// Done only after OnUpdate has raised the count past kRequiredFrameCount, that is,
			// after two updates.
			return m_FrameCount > kRequiredFrameCount;
		}

		protected override void OnUpdate()
		{
			++m_FrameCount;
		}

		public override string name
		{
			get { return m_Path + "\nファイル書き込み中"; }
		}
	}

	// プロジェクト設定が必要なものをセットアップするためのオペレーション
	public class AudioSetupProjectOperation : AssetAsyncOperation
	{
		AssetBundleLoadAssetOperation m_ResourceSettingsRequest;
		bool isDone = false;

		public AudioSetupProjectOperation(AssetBundleLoadAssetOperation resourceSettingsRequest)
		{
			m_ResourceSettingsRequest = resourceSettingsRequest;
		}

		public AudioResourceSetting[] resourceSettings { get; protected set; }

		protected override bool IsDone()
		{
			return isDone;
		}

		/// <summary>
		/// While the settings request exists, this operation only polls it; the base update runs
		/// only after the request has been dropped.
		/// </summary>
		protected override void OnUpdate()
		{
			if (m_ResourceSettingsRequest != null)
			{
				if (!m_ResourceSettingsRequest.keepWaiting)
				{
					// The error is copied before the request is released, and
					// FinishDownloadBankSettings must run before the field is nulled because it
					// reads assets from that request.
					m_Error = m_ResourceSettingsRequest.error;
					if (m_Error == null)
					{
						FinishDownloadBankSettings();
					}
					m_ResourceSettingsRequest = null;
				}
				return;
			}
			base.OnUpdate();
		}

		void FinishDownloadBankSettings()
		{
			// Marks the operation done and exposes every AudioResourceSetting found in the bundle
			// request.
			isDone = true;
			resourceSettings = m_ResourceSettingsRequest.GetAssets<AudioResourceSetting>();
		}
	}

	public class AudioLoadResourceOperation : AssetAsyncOperation
	{
		/// <summary>
		/// Set by a subclass once the source text is available; its presence is what triggers the
		/// unzip step.
		/// </summary>
		protected TextAsset m_TextAsset = null;
		/// <summary>
		/// Created once by OnUpdate; its completion decides IsDone.
		/// </summary>
		AudioUnzipOperation m_UnzipRequest;

		public AudioLoadResourceOperation(string filePath, string version)
		{
			this.filePath = filePath;
			this.version = version;
		}

		public string filePath { get; private set; }
		public string version { get; private set; }

		/// <summary>
		/// Starts the unzip exactly once: after m_UnzipRequest is set, later updates return
		/// immediately.
		/// </summary>
		protected override void OnUpdate()
		{
			if (m_UnzipRequest != null) return;
			if (m_TextAsset != null)
			{
				m_UnzipRequest = AudioManager.UnzipAudio(filePath, m_TextAsset);
				return;
			}
		}

		protected override void OnUpdateEnd()
		{
			Resources.UnloadAsset(m_TextAsset);
		}

		protected override bool IsDone()
		{
			// Completes when the unzip operation exists and has stopped waiting, so it cannot
			// complete before m_TextAsset is set.
			return m_UnzipRequest != null && !m_UnzipRequest.keepWaiting;
		}
	}

	public class AudioLoadResourceOperationFull : AudioLoadResourceOperation
	{
		/// <summary>
		/// Asset bundle request that supplies the TextAsset; it is nulled after it completes.
		/// </summary>
		AssetBundleLoadAssetOperation m_Request;

		public AudioLoadResourceOperationFull(string filePath, string version, AssetBundleLoadAssetOperation request) : base(filePath, version)
		{
			m_Request = request;
		}

		/// <summary>
		/// Polls the bundle request first; once it is done, this records its error, takes the
		/// TextAsset and drops the request, so later updates fall through to the base unzip logic.
		/// </summary>
		protected override void OnUpdate()
		{
			if (m_Request != null)
			{
				if (!m_Request.keepWaiting)
				{
					m_Error = m_Request.error;
					m_TextAsset = m_Request.GetAsset<TextAsset>();
					m_Request = null;
				}
				return;
			}
			base.OnUpdate();
		}
	}
		
	/// <summary>
	/// Loads one bank's resources one at a time, then obtains the bank from AudioManager and
	/// reports done once the bank is available.
	/// </summary>
	public class AudioLoadBankOperation : AssetAsyncOperation
	{
		List<AudioResourceSetting> m_RequiredResources;
		AudioLoadResourceOperation m_ResourceRequest;
		/// <summary>
		/// Resource count at construction, the fixed denominator of progress.
		/// </summary>
		int m_RequiredTotalCount;

		public AudioLoadBankOperation(string bankName, List<AudioResourceSetting> resourceSettings, string error = null)
		{
			this.bankName = bankName;
			m_Error = error;
			if (m_Error == null)
			{
				// A non-null error skips the resource list entirely; otherwise the settings are
				// copied into a new list, so the removals below leave the caller's list untouched.
				m_RequiredResources = new List<AudioResourceSetting>(resourceSettings);
				m_RequiredTotalCount = m_RequiredResources.Count;
			}
		}

		public AudioBank bank { get; private set;}
		public string bankName { get; private set; }
		public bool bankStatusError { get; private set; }

		protected override bool IsDone()
		{
			// Requires both a fetched bank and its IsAvailable flag; an error by itself does not
			// finish the operation.
			return (bank != null && bank.IsAvailable);
		}

		protected override void OnUpdate()
		{
			if(m_RequiredResources != null)
			{
				// While a resource request is outstanding, only its completion is checked, and its
				// error replaces m_Error.
				if (m_ResourceRequest != null)
				{
					if (!m_ResourceRequest.keepWaiting)
					{
						m_Error = m_ResourceRequest.error;
						m_ResourceRequest = null;
					}
					return;
				}

				// The loop index never advances: an entry is removed only when LoadResourceAsync
				// returns null, and a non-null request is stored and waited on before the list is
				// walked again from index 0.
				for(int i = 0; i < m_RequiredResources.Count;)
				{
					m_ResourceRequest = AudioManager.LoadResourceAsync(m_RequiredResources[i]);
					if(m_ResourceRequest == null)
					{
						m_RequiredResources.RemoveAt(i);
					}
					else
					{
						return;
					}
				}

				// Reached once every entry has been removed; the list is nulled so this phase runs
				// only once and progress reads as complete.
				bank = AudioManager.GetAudioBank(bankName);
				m_RequiredResources = null;
			}

			// Each update re-checks the status of the fetched bank: setup or release failures
			// become error messages, and a released bank flagged eternal is fetched again.
			if(bank != null)
			{
				if (bank.Status == AudioPartStatus.SETUP_FAILED)
				{
					m_Error = "AudioBank「" + bankName + "」の初期化処理失敗";
				}
				else if (bank.Status == AudioPartStatus.RELEASE_FAILED)
				{
					m_Error = "AudioBank「" + bankName + "」の終了処理失敗";
				}
				else if (bank.Status == AudioPartStatus.RELEASED && bank.IsEternalStatus)
				{
					// bankの状態が終了処理済みで、 EternalStatus がtrueになっている場合、
					// 取り直すことで再初期化された状態になる。
					bank = AudioManager.GetAudioBank(bankName);
				}
	
				// bankStatusError flags any error present while the bank exists, including one
				// left by a resource request.
				if (!string.IsNullOrEmpty(m_Error))
				{
					bankStatusError = true;
				}
			}
		}

		public override float progress
		{
			get
			{
				// Progress counts removed resource entries, e.g. 2 of 5 removed gives 0.4, and it
				// reads 1 once the list is nulled.
				int processingCount = m_RequiredResources != null ?
					m_RequiredTotalCount - m_RequiredResources.Count : m_RequiredTotalCount;
				return (float)processingCount / (float)m_RequiredTotalCount; 
			}
		}

		public override string name
		{
			get { return "DeALのAudioBank「"+bankName+"」をロード中"; }
		}
	}
		

	/// <summary>
	/// サウンドを１つ再生するオペレーション
	/// </summary>
	public class AudioPlayOperation : AssetAsyncOperation
	{
		public AudioPlayOperation(AudioType audioType, AudioEvent audioEvent)
		{
			this.audioType = audioType;
			this.audioEvent = audioEvent;
		}

		public AudioType audioType { get; private set; }
		public AudioEvent audioEvent { get; private set; }

		protected override bool IsDone()
		{
			return !AudioManager.IsPlaying(audioEvent);
		}

		/// <summary>
		/// Each update turns a failed setup or release status into an error message; completion
		/// depends only on whether the event is still playing.
		/// </summary>
		protected override void OnUpdate()
		{
			if (audioEvent.Status == AudioPartStatus.SETUP_FAILED)
			{
				m_Error = "AudioEvent「" + audioEvent.EventName + "」の再生初期化処理失敗";
			}
			else if (audioEvent.Status == AudioPartStatus.RELEASE_FAILED)
			{
				m_Error = "AudioEvent「" + audioEvent.EventName + "」の再生終了処理失敗";
			}
		}
	}

	/// <summary>
	/// 指定した複数のサウンドデータをロードする処理の
	/// オペレーション
	/// </summary>
	public class AudioLoadBanksOperation : ParallelOperation
	{
		/// <summary>
		/// Pending bank names in request order; GetNext consumes them from the front.
		/// </summary>
		List<string> m_BankNames;

		/// <summary>
		/// m_ProgressTotal sums the resource counts of each known bank and counts 1 for a null or
		/// unknown bank, e.g. banks with 3 and 2 resources plus one null give 6.
		/// </summary>
		public AudioLoadBanksOperation(IEnumerable<string> bankNames) : base(4)
		{
			m_BankNames = new List<string>(bankNames);
			m_ProgressTotal = 0;

			foreach (var bankName in bankNames)
			{
				List<AudioResourceSetting> resourceSettings;
				if (bankName == null || !AudioManager.TryGetAudioResourceSettings(bankName, out resourceSettings))
				{
					++m_ProgressTotal;
					continue;
				}
				m_ProgressTotal += resourceSettings.Count;
			}
		}

		/// <summary>
		/// Takes names from the front: a null name is removed and credits 1 to m_Completed,
		/// matching the 1 counted in the constructor. The first non-null name is removed and its
		/// bank load returned, with rate set to its resource count, or left at 1 if the lookup
		/// fails. Returns null once the list is empty.
		/// </summary>
		protected override AssetAsyncOperation GetNext(out int rate)
		{
			rate = 1;
			AudioLoadBankOperation bankRequest = null;
			for (int i = 0; i < m_BankNames.Count;)
			{
				string bankName = m_BankNames[i];
				m_BankNames.RemoveAt(i);
				if (bankName == null)
				{
					m_Completed += rate;
					continue;
				}
				bankRequest = AudioManager.LoadBankAsync(bankName);
				List<AudioResourceSetting> resourceSettings;
				if(AudioManager.TryGetAudioResourceSettings(bankName, out resourceSettings))
				{
					rate = resourceSettings.Count;
				}
				break;
			}
			return bankRequest;
		}
	}
}
