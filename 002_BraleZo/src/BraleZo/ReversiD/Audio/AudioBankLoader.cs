/*
 * Keeps two static caches, filled under the bank name: DeAL audio banks that reached Enabled
 * status, and voice asset bundles. LoadVoice makes sure a card's voice bundle is present,
 * downloading it through AudioBundleLoader when absent, then waits until the matching bank in
 * AudioControlManager's project is Enabled and caches it. Get reads only that cache, so it returns
 * null until a Load coroutine has finished. Unload and UnloadVoice remove entries and release the
 * bank and bundle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DnSystem.DeAL;
using System;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Models;
namespace BraleZo.ReversiD.Audio {
	public static class AudioBankLoader {
		/// <summary>
		/// Replaces both caches with empty ones without calling Unload on any bank or bundle they
		/// held.
		/// </summary>
		public static void ClearAll() {
			mLoadedVoiceBundle = new Dictionary<string, AssetBundle>();
			mLoadedBanks = new Dictionary<string, AudioBank>();
		}
		
		public static AudioBank Get(AUDIO_BANK name) {
			string bankName = AudioConfig.BankName(name);
			return Get(bankName);
		}
		
		public static AudioBank Get(string bankName) {
			if (bankName == null) {
				return null;
			}
			AudioBank bank = null;
			mLoadedBanks.TryGetValue(bankName, out bank);
			return bank;
		}
		
		/// <summary>
		/// Empty callback created once and reused, since LoadBattleVoice callers do not receive the
		/// bundle.
		/// </summary>
		private static Action<AssetBundle> brc;
		/// <summary>
		/// Battle voices are loaded as non-main, so LoadVoice unloads their bundle right after the
		/// bank step.
		/// </summary>
		public static IEnumerator LoadBattleVoice(string cardId, string voiceId) {
			string cardId2 = cardId;
			string voiceId2 = voiceId;
			bool isMain = false;
			if (brc == null) {
				brc = delegate (AssetBundle bundle) {
				};
			}
			return LoadVoice(cardId2, voiceId2, isMain, brc);
		}
		
		public static IEnumerator LoadVoice(string cardId, string voiceId, bool isMain, Action<AssetBundle> resultCallback) {
			string bankName = AudioConfig.GetVoiceBankName(cardId, voiceId, isMain);
			AssetBundle downloadedBundle = GetVoiceBundle(bankName);
			// The download reports back through a callback, so this flag is polled each frame
			// until the callback clears it; on an error the callback gets null.
			bool loading = true;
			if (downloadedBundle == null) {
				LoadVoiceBundle(cardId, voiceId, bankName, delegate(AssetBundle bundle) {
					downloadedBundle = bundle;
					loading = false;
				});
				while (loading) yield return null;
			}
			// A failed download reaches resultCallback as null and skips the bank load.
			if (downloadedBundle == null) {
				resultCallback(null);
				yield break;
			}
			// resultCallback still runs after Load gives up on an error status, so Get shows
			// whether the bank was actually cached.
			yield return UnityUtils.StartCoroutine(Load(bankName));
			resultCallback(downloadedBundle);
			// Non-main bundles are released with Unload(true), destroying assets loaded from them,
			// after resultCallback has run.
			if (isMain == false) {
				UnloadVoiceBundle(cardId, voiceId, false);
			}
		}
		
		public static IEnumerator Load(AUDIO_BANK bank) {
			yield return UnityUtils.StartCoroutine(Load(bank.ToString()));
		}
		
		public static void Unload(AUDIO_BANK bank) {
			Unload(bank.ToString());
		}
		
		/// <summary>
		/// Empty ids return early, before a bank name is built from them.
		/// </summary>
		public static void UnloadVoice(string cardId, string voiceId, bool isMain) {
			if (string.IsNullOrEmpty(cardId) || string.IsNullOrEmpty(voiceId)) {
				return;
			}
			string bankName = AudioConfig.GetVoiceBankName(cardId, voiceId, isMain);
			Unload (bankName);
			UnloadVoiceBundle(cardId, voiceId, isMain);
		}
		
		private static AssetBundle GetVoiceBundle(string bundleName) {
			if (mLoadedVoiceBundle.ContainsKey(bundleName)) {
				return mLoadedVoiceBundle[bundleName];
			}
			return null;
		}
		
		/// <summary>
		/// Ends without caching when the name is missing from AudioConfig.BankNames or the bank
		/// reaches an error status; only an Enabled bank is stored.
		/// </summary>
		private static IEnumerator Load(string bankName) {
			if (AudioConfig.BankNames.ContainsKey(bankName) == false) {
				Debug.LogError("バンク定義がJSONファイルにないのでキャンセル - " + bankName);
				Debug.LogError("ソースコードは新しいが、JSONファイルが古い可能性があります\n");
				yield break;
			}
			if (Get(bankName) != null) {
				yield break;
			}
			var project = AudioControlManager.AudioProject;
			var bank = project.GetBank(bankName);
			// A bank already being loaded is waited on until it settles, then fetched again from
			// the project.
			if (bank.Status == AudioPartStatus.Doing) {
				while (!bank.IsEternalStatus) yield return null;
				bank = project.GetBank(bankName);
			}
			while (bank.Status != AudioPartStatus.Enabled) {
				if (IsErrorStatus(bank)) {
					Debug.LogError("Bankのロード - " + bankName + " - エラーDealのJSON設定、もしくはバンドルに含まれるデータが不正でbankの初期化に失敗");
					yield break;
				}
				yield return null;
			}
			mLoadedBanks[bankName] = bank;
		}
		/// <summary>
		/// The bundle is stored before resultCallback runs, so GetVoiceBundle finds it on the next
		/// LoadVoice.
		/// </summary>
		private static void LoadVoiceBundle(string cardId, string voiceId, string voiceBankName, Action<AssetBundle> resultCallback) {
			string bundleName = voiceBankName;
			AudioBundleLoader.LoadVoiceBundle(bundleName, cardId, delegate(AssetBundle downloadBundle) {
				mLoadedVoiceBundle[bundleName] = downloadBundle;
				resultCallback(downloadBundle);
			}, delegate(string error) {
				if (resultCallback != null) {
					resultCallback(null);
				}
			});
		}
		private static void UnloadVoiceBundle(string cardId, string voiceId, bool isMain) {
			string bundleName = AudioConfig.GetVoiceBundleName(cardId, voiceId, isMain);
			if(mLoadedVoiceBundle.ContainsKey(bundleName)) {
				var existBundle = mLoadedVoiceBundle[bundleName];
				// A null entry is removed without an Unload call.
				if(existBundle != null) {
					mLoadedVoiceBundle[bundleName].Unload(true);
				}
				mLoadedVoiceBundle.Remove(bundleName);
			}
		}
		
		private static Dictionary<string, AudioBank> mLoadedBanks = new Dictionary<string, AudioBank>();
		
		private static Dictionary<string, AssetBundle> mLoadedVoiceBundle = new Dictionary<string, AssetBundle>();
		/// <summary>
		/// The entry is removed before bank.Unload runs; names not in the cache are ignored.
		/// </summary>
		private static void Unload(string bankName) {
			if (bankName == null) {
				return;
			}
			AudioBank bank = null;
			if (mLoadedBanks.TryGetValue(bankName, out bank)) {
				mLoadedBanks.Remove (bankName);
				bank.Unload ();
			}
		}
		private static bool IsErrorStatus(AudioBank bank) {
			return bank.Status == AudioPartStatus.ErrorAlreadyLoaded || bank.Status == AudioPartStatus.ErrorInitialize;
		}
	}
}
