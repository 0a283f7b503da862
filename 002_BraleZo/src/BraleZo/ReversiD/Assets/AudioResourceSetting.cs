/*
 * Holds per-sound export settings as a ScriptableObject, plus a static facade that turns bank and
 * event identifiers into AudioManager calls. AudioResourceSetting derives its channel string from
 * audioType and channelType. It takes its bank name from the fixed bank enum or, when that is
 * NONE, from dynamicBankKey and dynamicBank. AudioUtils builds bank and event names from enums and
 * ids with fixed suffixes, loads or unloads banks, and plays, stops and mutes sounds by AudioType.
 * Its BGM helpers stop every BGM-type event before starting a new one.
 */
using System.Collections;
using UnityEngine;
using DnSystem.DeAL;

namespace BraleZo.ReversiD.Assets
{
	/// <summary>
	/// AudioRource と AudioEvent のエクスポート設定データ
	/// </summary>
	public class AudioResourceSetting : ScriptableObject
	{
#pragma warning disable 0029
		[Tooltip("BGM は ogg で stream 設定・キャラボイスなどの短い音で ogg を使いたい場合は ogg で buffer を使用して下さい。")]
		public AudioResourceLoadType loadType;
		[Tooltip("import時にファイルの拡張子によって自動で入力されます")]
		public AudioResourceFormat format;

		[Range(0,1)]
		public float startVolume;
		public bool loop = false;
		[Tooltip("true -> MaxCount:10, false -> MaxCount:1 が自動入力されます")]
		public bool multiPlayable = false;

		public AudioType audioType;
		[Tooltip("音ファイルとここの設定が異なると音が鳴らないので注意")]
		public AudioChannelType channelType;

		public string ducking;
		public string limitGroup;

		[HideInInspector]
		public AudioBankType bank;
		[HideInInspector]
		public AudioDynamicBankType dynamicBank;
		[HideInInspector]
		public string dynamicBankKey;
		[HideInInspector]
		public string directory;

		[Space]
		[Tooltip("説明が書いてあるとわかりやすい。なくても実装上は影響なし")]
		[Multiline]
		public string				description;
#pragma warning restore 0029

		/// <summary>
		/// Joins the two enum names with an underscore, e.g. audioType BGM gives "BGM_" followed by
		/// the channelType name.
		/// </summary>
		public string GetChannel()
		{
			return audioType.ToString() + "_" + channelType.ToString();
		}

		/// <summary>
		/// True exactly when no fixed bank is chosen (bank is NONE), which switches GetBankName to
		/// the dynamic key.
		/// </summary>
		public bool useDynamicBank
		{
			get { return bank == AudioBankType.NONE; }
		}

		/// <summary>
		/// バンクの名前を取得する。
		/// </summary>
		/// <returns>バンクの名前</returns>
		public string GetBankName()
		{
			string bankName = string.Empty;
			if (useDynamicBank)
			{
				bankName = dynamicBankKey;
				// With key "c001" and dynamicBank BATTLE the result is "c001_BATTLE", the same
				// shape LoadBattleVoiceBanks and LoadMainVoiceBank build; with dynamicBank NONE
				// the bare key is used.
				if (dynamicBank != AudioDynamicBankType.NONE)
				{
					bankName += "_" + dynamicBank.ToString();
				}
			}
			else
			{
				bankName = bank.ToString();
			}
			return bankName;
		}
	}

	public static class AudioUtils
	{
		public static float DEFAULT_VOLUME = 1.0f;

		public static AudioLoadBankOperation LoadBank(AudioBankType bankType)
		{
			return AudioManager.LoadBankAsync(bankType.ToString());
		}

		public static AudioLoadBanksOperation LoadBanks(params AudioBankType[] bankTypes)
		{
			var len = bankTypes.Length;
			var bankNames = new string[len];
			for(int i = 0; i < len; ++i)
			{
				bankNames[i] = bankTypes[i].ToString();
			}
			return new AudioLoadBanksOperation(bankNames);
		}

		public static AudioLoadBanksOperation LoadBanks(params string[] bankNames)
		{
			return new AudioLoadBanksOperation(bankNames);
		}

		public static void UnloadBank(AudioBankType bankType)
		{
			AudioManager.UnloadBank(bankType.ToString());
		}

		public static void UnloadBanks(params AudioBankType[] bankTypes)
		{
			foreach (var bankType in bankTypes)
			{
				UnloadBank(bankType);
			}
		}

		public static void UnloadBanks(params string[] bankNames)
		{
			foreach (var bankName in bankNames)
			{
				AudioManager.UnloadBank(bankName);
			}
		}

		// 基本連呼ボイス
		public static AudioLoadBankOperation LoadTitleCall(string titleCallEventName)
		{
			// The bank is the text after the first '.', used unchanged; a name without '.' makes
			// index 1 out of range.
			var bankName = titleCallEventName.Split('.')[1];
			return AudioManager.LoadBankAsync(bankName);
		}

		public static AudioEvent PlayTitleCall(string titleCallEventName)
		{

			var eventNames = titleCallEventName.Split('.');

			// The event name is that same segment with underscores removed and lowercased, e.g.
			// "a.Ab_Cd" loads bank "Ab_Cd" but plays event "abcd".
			var eventName = eventNames[1].Replace("_",string.Empty).ToLower();

			return AudioManager.PlayAudioEvent(eventName);
		}

		public static void UnloadTitleCall(string titleCallEventName)
		{
			var bankName = titleCallEventName.Split('.')[1];
			AudioManager.UnloadBank(bankName);
		}

		// 戦闘通常ボイス
		public static AudioEvent PlayBattleVoice(string voiceId, string voiceType)
		{
			var eventId = $"{voiceId}_{voiceType}";
			return AudioManager.PlayAudioEvent(eventId);
		}

		public static AudioLoadBanksOperation LoadBattleVoiceBanks(params string[] voiceIds)
		{
			var len = voiceIds.Length;
			var bankIds = new string[len];
			for (int i = 0; i < len; ++i)
			{
				// Battle voice banks are named "<voiceId>_BATTLE", while PlayBattleVoice plays
				// events named "<voiceId>_<voiceType>".
				bankIds[i] = $"{voiceIds[i]}_{AudioDynamicBankType.BATTLE.ToString()}";
			}
			return new AudioLoadBanksOperation(bankIds);
		}

		public static void UnloadBattleVoiceBanks(params string[] voiceIds)
		{
			foreach (var voiceId in voiceIds)
			{
				var bankId = $"{voiceId}_{AudioDynamicBankType.BATTLE.ToString()}";
				AudioManager.UnloadBank(bankId);
			}
		}

		// 詳細画面ボイス
		public static AudioEvent PlayMainVoice(string voiceId)
		{
			var eventId = $"{voiceId}_detail";
			return AudioManager.PlayAudioEvent(eventId);
		}

		public static AudioLoadBankOperation LoadMainVoiceBank(string charaId)
		{
			var bankKey = $"{charaId}_{AudioDynamicBankType.MAIN.ToString()}";
			return AudioManager.LoadBankAsync(bankKey);
		}

		public static void UnloadMainVoiceBank(string charaId)
		{
			var bankKey = $"{charaId}_{AudioDynamicBankType.MAIN.ToString()}";
			AudioManager.UnloadBank(bankKey);
		}

		// 診断ボイス
		public static AudioEvent PlayDiagnosisVoice(int resultId, bool isDecision)
		{
			var charaId = Diagnosis.GetCharaId(resultId);

			var type = string.Empty;

			if(isDecision)
			{
				type = Diagnosis.DECISION;
			}
			else
			{
				type = Diagnosis.SELECT;
			}

			// resultId 2 with isDecision true gives "g712_decision"; a resultId outside 1 to 9
			// yields an empty chara id and so an event name starting with "_".
			string eventId = $"{charaId}_{type}";

			return AudioManager.PlayAudioEvent(eventId);
		}

		// BGMの再生
		public static AudioEvent PlayBGM(string bgmName)
		{
			AudioEvent bgmEvent;
			// If this BGM is already playing, that event is returned as is, so calling again does
			// not restart it.
			if (AudioManager.IsPlaying(bgmName, out bgmEvent))
			{
				return bgmEvent;
			}

			// Otherwise every BGM-type event is asked to stop and the new one starts at once,
			// without waiting for the stop to finish; StopAndPlayBGM is the waiting variant.
			StopBGM();
			return AudioManager.PlayAudioEvent(bgmName);
		}

		public static CustomYieldInstruction StopBGM()
		{
			return AudioManager.StopAudioEventsWithType(AudioType.BGM);
		}

		public static bool IsPlayingBGM()
		{
			return AudioManager.IsPlayingWithType(AudioType.BGM);
		}


		/// <summary>
		/// Coroutine form of PlayBGM: it yields until the stop request's keepWaiting turns false,
		/// so the new event is started only after the stop reports done.
		/// </summary>
		public static IEnumerator StopAndPlayBGM(string bgmName)
		{
			AudioEvent music;
			if (AudioManager.IsPlaying(bgmName, out music))
			{
				yield break;
			}

			if (IsPlayingBGM())
			{
				var stopRequest = StopBGM();
				while (stopRequest.keepWaiting)
				{
					yield return null;
				}
			}
			AudioManager.PlayAudioEvent(bgmName);
			yield break;
		}


		// BGMのみのミュートスイッチ
		public static void MuteBGM(bool mute)
		{
			AudioManager.SetMute(AudioType.BGM, mute);
		}

        /// <summary>
        /// Types muted together by MuteSE; StopSE stops only the SE type, not jingles or voices.
        /// </summary>
        static AudioType[] m_SEAudioTypes = { AudioType.SE, AudioType.JINGLE, AudioType.VOICE};

		// SEのみ（SE, Jingle, Voice）ミュートスイッチ
		public static void MuteSE(bool mute)
		{
			foreach(var type in m_SEAudioTypes)
			AudioManager.SetMute(type, mute);
		}

        public static CustomYieldInstruction StopSE()
		{
            return AudioManager.StopAudioEventsWithType(AudioType.SE);
        }

		public static CustomYieldInstruction StopJingle()
		{
			return AudioManager.StopAudioEventsWithType(AudioType.JINGLE);
		}

		public static CustomYieldInstruction StopVoice()
		{
			return AudioManager.StopAudioEventsWithType(AudioType.VOICE);
		}
	}
}
