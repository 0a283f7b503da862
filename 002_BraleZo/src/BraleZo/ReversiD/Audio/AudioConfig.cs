/*
 * Holds the parsed audio definitions as static lookup tables and answers queries from playback
 * code. Ready takes the project from AudioControlManager, has AudioConfigParser fill the five
 * dictionaries from the JSON file, then builds the Stats summary. Events is keyed first by the
 * prefix before the dot and then by the full event name, Resources by resource name and Banks by
 * bank enum, so each typed Data overload and each voice lookup builds a name and then does a
 * dictionary lookup. Call ClearAll before any second Ready, because the parser adds into the
 * existing dictionaries and rejects resource names already present.
 */
using DnSystem.DeAL;
using SimpleJSON;
using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

namespace BraleZo.ReversiD.Audio {
	/// <summary>
	/// オーディオ設定のデータを定義しているクラスです..
	/// 静的クラスなので、 AudioControlManagerから値を取得することができます。
	/// </summary>
	public static class AudioConfig {
		/// <summary>
		/// 外部ファイル型のバンクに含まれるオーディオ情報リスト
		/// </summary>
		public static Dictionary<string, bool> BankNames = new Dictionary<string, bool>();
		/// <summary>
		/// プロジェクトに含まれるバンクの定義
		/// </summary>
		public static Dictionary<AUDIO_BANK, List<AudioData>> Banks = new Dictionary<AUDIO_BANK, List<AudioData>>();
		/// <summary>
		/// プロジェクト設定に含まれるオーディオの定義
		/// </summary>
		public static Dictionary<string, Dictionary<string, AudioData>> Events = new Dictionary<string, Dictionary<string, AudioData>>();
		/// <summary>
		/// リソース毎にまとめたオーディオ定義
		/// </summary>
		public static Dictionary<string, AudioData> Embeds = new Dictionary<string, AudioData>();
		/// <summary>
		/// Every parsed event keyed by its resource name across all banks; the voice lookups and
		/// BundleJingles read from here.
		/// </summary>
		public static Dictionary<string, AudioData> Resources = new Dictionary<string, AudioData>();
		/// <summary>
		/// Lazily built cache behind BundleJingles; null means it has not been built yet.
		/// </summary>
		static List<AudioData> mBundleJingles;

		/// <summary>
		/// Replaces every table with a new empty instance rather than clearing it, so a reference
		/// taken earlier keeps the old contents; resetting mBundleJingles makes the jingle list
		/// rebuild on next access.
		/// </summary>
		public static void ClearAll() {
			BankNames = new Dictionary<string, bool>();
			Banks = new Dictionary<AUDIO_BANK, List<AudioData>>();
			Events = new Dictionary<string, Dictionary<string, AudioData>>();
			Embeds = new Dictionary<string, AudioData>();
			Resources = new Dictionary<string, AudioData>();

			mBundleJingles = null;
		}

		private static AudioProject mProject;

		public static AudioProject Project {
			get { return mProject; }
		}

		public static string Stats { get; private set; }

		public static void Ready( string persistanceProjectJSONPath ) {
			Debug.Log( "--------------------------------------\n<color=lime>AudioConfigの初期化 - 開始</color>." );

			// Taken before parsing so that Channel works once Ready has run; until then Project is
			// null and Channel returns null.
			mProject = AudioControlManager.AudioProject;

			//audioconfig.jsonをもとにして静的データにパースする
			AudioConfigParser.Parse( persistanceProjectJSONPath, BankNames, Banks, Events, Embeds, Resources );

			//StatsにBank数、イベント数、リソース数、EMBED数を文字列にして格納する
			var eventsCount = 0;
			// For example, prefixes BGM with 3 events and SE_MAIN with 5 give eventsCount 8 and
			// eventsStats "BGM【3】SE_MAIN【5】"; the two B figures count JSON bank names and bank
			// enums, which can differ because all voice banks share VOICE_BANKS.
			var eventsStats = string.Empty;
			Events.Keys.ToList().ForEach( ( enumName => {
				var count = Events[enumName].Count;
				eventsCount += count;
				eventsStats = eventsStats + enumName + "【" + count + "】";
				return;
			} ) );
			Stats = string.Format( "B【{0}/{1}】E【{2}】R【{3}】Embed【{4}】\n{5}", BankNames.Count, Banks.Count, eventsCount, Resources.Count, Embeds.Count, eventsStats );
			Debug.Log( Stats );

			Debug.Log( "<color=lime>AudioConfigの初期化 - 終了</color>.\n--------------------------------------" );
			return;
		}

		public static List<AudioData> BundleJingles {
			get {
				// Built once from Resources on first access, keeping entries whose resource name
				// contains JINGLE (case-sensitive) and that do not come from an EMBED bank; later
				// changes to Resources are not seen until ClearAll resets the cache.
				if ( mBundleJingles == null ) {
					mBundleJingles = new List<AudioData>();
					var resList = Resources.Values.ToList();
					resList.ForEach( ( audio => {
						if ( audio.ResourceName.IndexOf( "JINGLE" ) >= 0 && !audio.Embed ) {
							mBundleJingles.Add( audio );
						}
						return;
					} ) );
				}
				return mBundleJingles;
			}
		}

		/// <summary>
		/// enumで指定したキー情報からチャンネル名を返します
		/// </summary>
		/// <returns></returns>
		/// <param name="name">Channel name.</param>
		public static string ChannelName( AUDIO_CHANNEL name ) {
			// The project channel is looked up by this uppercased enum name.
			return name.ToString().ToUpper();
		}

		public static AudioChannel Channel( AUDIO_CHANNEL name ) {
			// Null before Ready has assigned the project, which lets SetBGMVolume return without
			// doing anything.
			if ( Project == null ) {
				return null;
			}
			return Project.GetChannel( AudioConfig.ChannelName( name ) );
		}

		/// <summary>
		/// enumで指定したキー情報からバンク名を返します
		/// </summary>
		/// <returns></returns>
		/// <param name="name">Bank name name.</param>
		public static string BankName( AUDIO_BANK name ) {
			return name.ToString().ToUpper();
		}


		public static string EventName( BGM name ) {
			return AudioConfig.Data( name ).EventName;
		}

		public static AudioData Data( BGM name ) {
			var e = "BGM";
			return AudioConfig.Data( e, name.ToString() );
		}

		public static AudioData Data( SE_MAIN name ) {
			var e = "SE_MAIN";
			return AudioConfig.Data( e, name.ToString() );
		}

		public static AudioData Data( SE_BATTLE name ) {
			var e = "SE_BATTLE";
			return AudioConfig.Data( e, name.ToString() );
		}

		public static AudioData Data( JINGLE name ) {
			var e = "JINGLE";
			return AudioConfig.Data( e, name.ToString() );
		}

		public static AudioData Data( NA name ) {
			var e = "NA";
			return AudioConfig.Data( e, name.ToString() );
		}

		public static AudioData Data( DIAGNOSIS name ) {
			var e = "DIAGNOSIS";
			return AudioConfig.Data( e, name.ToString() );
		}

		/// <summary>
		/// The indexer is used without a check, so this throws KeyNotFoundException if no voice
		/// bank event was parsed.
		/// </summary>
		public static List<AudioData> Voices { get { return Banks[AUDIO_BANK.VOICE_BANKS]; } }

		public static AudioData Data( string enumName, string enumValue ) {
			// Builds the full key, e.g. enumName BGM and value X give "BGM.X", the same form the
			// parser stores under Events["BGM"].
			var eventName = enumName + "." + enumValue.ToString();
			// A missing prefix or event logs an error and returns null; AudioManager.Play treats
			// null as nothing to play.
			if ( Events == null || !Events.ContainsKey( enumName ) || !Events[enumName].ContainsKey( eventName ) ) {
				Debug.LogError( eventName + "\n該当のイベントはJSONファイルに定義されていません.\nJSONファイルが古い可能性があります。" );
				return null;
			}
			return Events[enumName][eventName];
		}

		public static List<string> EventNames( AUDIO_BANK bank ) {
			var names = new List<string>();
			if ( Banks.ContainsKey( bank ) ) {
				Banks[bank].ForEach( ( data => {
					names.Add( data.EventName );
					return;
				} ) );
			}
			return names;
		}

		public static List<string> EventNames( string bankName ) {
			// Null maps to UNKNOWN before reaching IsVoiceBankName, which would throw on a null
			// string.
			if ( bankName == null ) {
				return EventNames( AUDIO_BANK.UNKNOWN );
			}
			if ( IsVoiceBankName( bankName ) ) {
				return EventNames( AUDIO_BANK.VOICE_BANKS );
			}
			// Uppercases before Enum.Parse, which throws ArgumentException for a name that is not
			// an AUDIO_BANK member.
			var bank = ( AUDIO_BANK ) Enum.Parse( typeof( AUDIO_BANK ), bankName.ToUpper() );
			return EventNames( bank );
		}

		public static bool IsVoiceBankName( string bankName ) {
			// Case-insensitive substring test, so "Voice_123_main" and "VOICE" both count; the
			// parser uses the same rule to group voice banks.
			return bankName.ToLower().Contains( "voice" );
		}

		public static string GetMainVoiceResourceName( string cardId, string voiceId ) {
			// For voiceId 123 this gives "voice_123_main/123_detail", the resource name key used
			// by MainVoiceData.
			return "voice_" + voiceId + "_main/" + voiceId + "_detail";
		}

		public static string GetBattleVoiceResourceName( string cardId, string voiceId, VOICE type ) {
			string t = null;
			switch ( type ) {
			case VOICE.COMBO:
				t = "combo";
				break;
			case VOICE.FLIPPED:
				t = "damage";
				break;
			case VOICE.LAST_SHOOT:
				t = "lastShoot";
				break;
			case VOICE.SKILL:
				t = "skill";
				break;
			case VOICE.WON_AS_ENEMY:
				t = "wonAsEnemy";
				break;
			case VOICE.LOST_AS_ENEMY:
				t = "lostAsEnemy";
				break;
			case VOICE.UNDER_25_AS_ENEMY:
				t = "under25AsEnemy";
				break;
			case VOICE.UNDER_50_AS_ENEMY:
				t = "under50AsEnemy";
				break;
			case VOICE.ON_DECK:
				t = "onDeck";
				break;
			case VOICE.ON_DECK_2:
				t = "onDeck2";
				break;
			case VOICE.ON_BOARD:
				t = "onBoard";
				break;
			default:
				// t stays null, so the result ends in a bare underscore, e.g.
				// "voice_123_battle/123_", and the lookup in BattleVoiceData then misses.
				Debug.LogError( type + " is invalid.\n" );
				break;
			}
			// For voiceId 123 and FLIPPED this gives "voice_123_battle/123_damage".
			return "voice_" + voiceId + "_battle/" + voiceId + "_" + t;
		}

		public static string GetVoiceBankName( string cardId, string voiceId, bool isMain ) {
			var t = isMain ? "_main" : "_battle";
			return "voice_" + voiceId + t;
		}

		public static string GetVoiceBundleName( string cardId, string voiceId, bool isMain ) {
			return GetVoiceBankName( cardId, voiceId, isMain );
		}

		/// <summary>
		/// Reverses GetBattleVoiceResourceName: requires a '/' in ResourceName, takes the part
		/// after it and drops everything up to the first underscore, so
		/// "voice_123_battle/123_damage" becomes "damage" and maps to FLIPPED; unmatched text logs
		/// an error and returns UNKNOWN.
		/// </summary>
		public static VOICE ConvertVoiceType( AudioData data ) {
			var type = VOICE.UNKNOWN;
			var splits = data.ResourceName.Split( '/' );
			var str = splits[1];
			str = str.Substring( str.IndexOf( '_' ) + 1 );
			switch ( str ) {
			case "combo":
				type = VOICE.COMBO;
				break;
			case "damage":
				type = VOICE.FLIPPED;
				break;
			case "lastShoot":
				type = VOICE.LAST_SHOOT;
				break;
			case "skill":
				type = VOICE.SKILL;
				break;
			case "wonAsEnemy":
				type = VOICE.WON_AS_ENEMY;
				break;
			case "lostAsEnemy":
				type = VOICE.LOST_AS_ENEMY;
				break;
			case "under25AsEnemy":
				type = VOICE.UNDER_25_AS_ENEMY;
				break;
			case "under50AsEnemy":
				type = VOICE.UNDER_50_AS_ENEMY;
				break;
			case "onDeck":
				type = VOICE.ON_DECK;
				break;
			case "onDeck2":
				type = VOICE.ON_DECK_2;
				break;
			case "onBoard":
				type = VOICE.ON_BOARD;
				break;
			default:
				Debug.LogError( str + " is invalid.\n" );
				break;
			}
			return type;
		}

		public static AudioData MainVoiceData( string cardId, string voiceId ) {
			var key = GetMainVoiceResourceName( cardId, voiceId );
			// A voice whose resource was not in any parsed bank logs an error and returns null.
			if ( !Resources.ContainsKey( key ) ) {
				Debug.LogError( key + " not found resource.\n" );
				return null;
			}
			return AudioConfig.Resources[key];
		}

		public static AudioData BattleVoiceData( string cardId, string voiceId, VOICE type ) {
			var key = GetBattleVoiceResourceName( cardId, voiceId, type );
			if ( !Resources.ContainsKey( key ) ) {
				Debug.LogError( key + " not found resource.\n" );
				return null;
			}
			return AudioConfig.Resources[key];
		}
	}

}
