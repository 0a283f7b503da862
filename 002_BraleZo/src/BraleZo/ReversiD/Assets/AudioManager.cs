/*
 * Holds the audio system's state in static fields and runs its setup. Initialize, a coroutine,
 * creates the storage folders and downloads the global settings JSON when the server's hash
 * differs from the saved one or no hash is saved. It then loads the saved version map, sets the
 * sample rate, and waits for the project and every type/channel-type channel before registering
 * three finished-operation handlers. Those handlers group resource settings by bank, record
 * versions of unpacked files, save the version map and cache loaded banks. PlayAudioEvent only
 * plays from a bank already in that cache, and tracks each event per AudioType until a completion
 * callback removes it. TearDown unregisters the handlers and clears the state.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using DnSystem.DeAL;
using BraleZo.ReversiD.Common;
using System.Collections.Generic;
using System.Collections;
using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Utils;
using System.IO;
using BraleZo.ReversiD.Models;
using UnityEngine.Events;

namespace BraleZo.ReversiD.Assets
{
	/// <summary>
	/// アセット上のVersionsの管理クラス
	/// </summary>
	[Serializable]
	public class UnzippedAudioVersions : ISerializationCallbackReceiver
	{
		/// <summary>
		/// 解凍済みの音ファイルのPathとそのバージョン
		/// </summary>
		internal Dictionary<string, string> m_Versions = new Dictionary<string, string>();

		/// <summary>
		/// These two lists are the stored form of m_Versions: the name at index i pairs with the
		/// version at index i.
		/// </summary>
		[SerializeField] List<string> names = new List<string>();
		[SerializeField] List<string> versions = new List<string>();

		/// <summary>
		/// パース元の配列へ書き込む
		/// </summary>
		public void OnBeforeSerialize()
		{
			// Clearing first means each serialization rebuilds both lists from the dictionary
			// instead of appending to the previous contents.
			names.Clear();
			versions.Clear();

			foreach (var pair in m_Versions)
			{
				// Entries whose version is null are not written, so they are gone after a save and
				// reload.
				if (pair.Value != null)
				{
					names.Add(pair.Key);
					versions.Add(pair.Value);
				}
			}
		}

		/// <summary>
		/// パース元の配列から復元する
		/// </summary>
		public void OnAfterDeserialize()
		{
			m_Versions.Clear();
			// Only the shorter length is used, so a name or version without a partner is dropped.
			// A name that appears twice makes Dictionary.Add throw.
			var count = Mathf.Min(names.Count, versions.Count);
			for (var i = 0; i < count; i++)
			{
				m_Versions.Add(names[i], versions[i]);
			}
		}
	}

	/// <summary>
	/// 音周りの管理クラス
	/// </summary>
	public class AudioManager : MonoBehaviour
	{
		/// <summary>
		/// Paths below are joined by plain concatenation onto the base path, which ends in
		/// "audio/", so base + "projectfiles" gives ".../audio/projectfiles".
		/// </summary>
		const string kAudioBasePath = "audio/";
		const string kAudioFileDirectory = "cache";
		const string kAudioProjectFileDirectory = "projectfiles";
		const string kGlobalSettingFileName = "globalsetting";
		const string kGlobalSettingHashFileName = "globalsettinghash";
		const string kVersionsFileName = "versions";
		/// <summary>
		/// Passed to AudioControlManager.SetSampleRate during Initialize.
		/// </summary>
		const int kSampleRate = 44100;

		/// <summary>
		/// Null until Initialize reaches InitializeAudioProject and again after TearDown.
		/// OnApplicationPause and TearDown test it before use.
		/// </summary>
		static AudioProject m_AudioProject;

		/// <summary>
		/// Overwritten in place from versions.json by LoadUnzippedAudioVersions, and replaced by a
		/// new empty instance in DeleteVersionsFile and TearDown.
		/// </summary>
		static UnzippedAudioVersions m_UnzippedAudioVersions = new UnzippedAudioVersions();

		/// <summary>
		/// AssetBundle上の全ResourcesのSettingのディクショナリ
		/// </summary>
		static Dictionary<string, AudioResourceSetting> m_ResourceSettings = new Dictionary<string, AudioResourceSetting>();

		/// <summary>
		/// AssetBundle上の全ResourcesのSettingをBank単位に紐づけたディクショナリ
		/// </summary>
		internal static Dictionary<string, List<AudioResourceSetting>> m_BankSettings = new Dictionary<string, List<AudioResourceSetting>>();

		/// <summary>
		/// ロード済みのBankのディクショナリ
		/// </summary>
		internal static Dictionary<string, AudioBank> m_LoadedAudioBanks = new Dictionary<string, AudioBank>();

		/// <summary>
		/// ロードしたBankのロード参照カウンタ
		/// </summary>
		internal static Dictionary<string, int> m_AudioBankReferencedCounts = new Dictionary<string, int>();

		/// <summary>
		/// AudioTypeで分けた再生途中のAudioEvent一覧
		/// </summary>
		internal static Dictionary<AudioType, List<AudioEvent>> m_PlayingChannels = new Dictionary<AudioType, List<AudioEvent>>();

		/// <summary>
		/// 再生途中のAudioEvent一覧
		/// </summary>
		internal static List<AudioEvent> m_PlayingEvents = new List<AudioEvent>();

		/// <summary>
		/// AudioTypeで分けた音量のキャッシュ
		/// </summary>
		internal static Dictionary<AudioType, float> m_VolumeSettings = new Dictionary<AudioType, float>();

		/// <summary>
		/// AudioTypeで分けたミュートのキャッシュ
		/// </summary>
		internal static Dictionary<AudioType, bool> m_MuteSettings = new Dictionary<AudioType, bool>();


		// properties

		/// <summary>
		/// 音ファイルを保存するディレクトリ
		/// </summary>
		static string GetAudioFileBasePath()
		{
			return Path.Combine(ApplicationMain.PersistentDataPath, kAudioBasePath);
		}


		// public methods

		/// <summary>
		/// DNAudioの初期設定を行う
		/// </summary>
		public static IEnumerator Initialize(Action errorCallback = null)
		{
			// The lock-stage progress steps through fixed values from 75 to 87. The values 76 and
			// 78 are set only on the two download error paths.
			ApplicationUtils.SetProgressOnLockStage(75);

			// For any server type other than LOCAL, a "?t=" query with the current Unix time is
			// appended to both URLs, so each run requests a different URL.
			var salt = ApplicationSettings.AssetServerType != AssetServerType.LOCAL
				? "?t=" + DateTimeUtils.ToUtcUnixTime(DateTime.Now)
				: string.Empty;

			//音ファイル保存用ディレクトリをつくる
			SetAudioFileBasePath();

			//Streaming問題を踏む機種のチェック
			var deviceModel = SystemInfo.deviceModel;
			// A device needs the workaround if its model name is in the list either as it is or
			// with all spaces removed. An empty model name never matches.
			var needWorkAround = !string.IsNullOrEmpty(deviceModel) && (
				StaticData.Instance.DealStreamProblemDevices.Contains(deviceModel) ||
				StaticData.Instance.DealStreamProblemDevices.Contains(deviceModel.Replace(" ", string.Empty))
			);

			//globalsetting.jsonをDLする
			var globalSettingPath = kAudioProjectFileDirectory + "/" + kGlobalSettingFileName + ".json";
			// Workaround devices fetch "dealsettingswa.json" instead of "dealsettings.json".
			// Either file is saved locally as projectfiles/globalsetting.json.
			var globalSettingURL =
				StaticData.Instance.AssetBundlePath +
				Utility.GetPlatformName() +
				"/dealsettings" +
				(needWorkAround ? "wa.json" : ".json") +
				salt;
			var globalSettingHashPath = kAudioProjectFileDirectory + "/" + kGlobalSettingHashFileName;
			var globalSettingHashURL =
				StaticData.Instance.AssetBundlePath +
				Utility.GetPlatformName() +
				"/audiosettinghash" +
				salt;
			var globalSettingHash = string.Empty;

			var initializeCheckFilePath = GetAudioFileBasePath() + kAudioProjectFileDirectory + "/audioInitializing";
			// The marker file holds "initializing" while setup runs and is emptied at the end.
			// Finding it still set means the previous run stopped partway, so the saved hash is
			// deleted to force the settings to be downloaded again.
			if(File.Exists(initializeCheckFilePath) && File.ReadAllText(initializeCheckFilePath).Equals("initializing"))
			{
				//ゲームが落ちて流れているので最初からやり直す
				File.Delete(GetAudioFileBasePath() + globalSettingHashPath);
			}
			else
			{
				File.WriteAllText(initializeCheckFilePath, "initializing");
			}

			//DLするかどうか
			var shouldDownload = false;

			//hashを取得する
			using (var www = UnityWebRequest.Get(globalSettingHashURL))
			{
				// Both requests send Cache-Control: no-cache.
				www.SetRequestHeader("Cache-Control", "no-cache");
				yield return www.Send();

				//エラーハンドリング
				if (www.isError || www.responseCode != 200)
				{
					// On a network error or any status other than 200, the callback runs and the
					// coroutine ends. The marker file is left as "initializing".
					ApplicationUtils.SetProgressOnLockStage(76);
					if (errorCallback != null)
					{
						errorCallback();
					}
					yield break;
				}

				// The server hash is compared as text with the saved one. A missing hash file or
				// any difference sets shouldDownload.
				globalSettingHash = www.downloadHandler.text;

				//前回のhash(もしくはDLしたjson)が存在しないか、前回のhashとそもそも異なるものをサーバから持ってきた場合はDLする
				shouldDownload = !File.Exists(GetAudioFileBasePath() + globalSettingHashPath) ||
											!File.ReadAllText(GetAudioFileBasePath() + globalSettingHashPath).Equals(globalSettingHash);
			}

			ApplicationUtils.SetProgressOnLockStage(77);

			if (shouldDownload)
			{
				//jsonをDLする
				using (var www = UnityWebRequest.Get(globalSettingURL))
				{
					www.SetRequestHeader("Cache-Control", "no-cache");
					yield return www.Send();

					//エラーハンドリング
					if (www.isError || www.responseCode != 200)
					{
						ApplicationUtils.SetProgressOnLockStage(78);
						if (errorCallback != null)
						{
							errorCallback();
						}
						yield break;
					}

					//jsonを解凍してから保存する
					var ungzipLength = lzip.gzipUncompressedSize(www.downloadHandler.data);
					// The response is gzip data. Its uncompressed size sizes the buffer, and the
					// inflated bytes are decoded as UTF-8 before being written.
					var bufferDecompressed = new byte[ungzipLength];
					lzip.unGzip(www.downloadHandler.data, bufferDecompressed, true, true);
					var jsontext = System.Text.Encoding.UTF8.GetString(bufferDecompressed);

					File.WriteAllText(GetAudioFileBasePath() + globalSettingPath, jsontext);
				}

				// The hash is written only after the JSON has been saved. A download that fails or
				// stops therefore leaves the old hash or none, and the next start downloads again.
				File.WriteAllText(GetAudioFileBasePath() + globalSettingHashPath, globalSettingHash);
			}

			ApplicationUtils.SetProgressOnLockStage(80);

			//保存済みのアセットバージョンを読み込む
			yield return LoadUnzippedAudioVersions();

			ApplicationUtils.SetProgressOnLockStage(81);

			//サンプリングレートを設定する
			yield return SetSampleRate();

			ApplicationUtils.SetProgressOnLockStage(84);

			//AudioProjectを初期化する
			DeALSetting.ProjectFileName = globalSettingPath;
			// ProjectFileName is the relative path of the saved settings. It resolves against the
			// base path that SetAudioFileBasePath gave DeALSetting.
			yield return InitializeAudioProject();

			ApplicationUtils.SetProgressOnLockStage(87);

			//AudioType単位のチャンネルやVolumeやMuteの準備をする
			foreach (AudioType audioType in Enum.GetValues(typeof(AudioType)))
			{
				// PlayAudioEvent, SetVolume, SetMute, StopAudioEventsWithType and
				// IsPlayingWithType index these dictionaries directly. Without these entries those
				// calls would throw KeyNotFoundException. Each type starts at volume 1 and
				// unmuted.
				m_PlayingChannels[audioType] = new List<AudioEvent>();
				m_VolumeSettings[audioType] = 1.0f;
				m_MuteSettings[audioType] = false;
			}

			yield return InitializeAudioChannels();

			//読み込み完了を待機する
			AssetOperationManager.AddFinishedEventListener<AudioSetupProjectOperation>(OnSetupProjectOperationFinished);
			// These handlers fill m_BankSettings, m_UnzippedAudioVersions and m_LoadedAudioBanks
			// as operations finish. TearDown removes the same three handlers.
			AssetOperationManager.AddFinishedEventListener<AudioLoadBankOperation>(OnLoadBankOperationFinished);
			AssetOperationManager.AddFinishedEventListener<AudioLoadResourceOperation>(OnLoadResourceOperationFinished);

			//初期化完了
			File.WriteAllText(initializeCheckFilePath, string.Empty);
		}

		public static void CleanCache()
		{
			// Deletes the whole audio folder, including the saved hash. The next Initialize
			// therefore finds no hash and downloads the settings again.
			var audioBasePath = GetAudioFileBasePath();

			if (Directory.Exists(audioBasePath))
			{
				Directory.Delete(audioBasePath, true);
			}
		}

		/// <summary>
		/// 音ファイル保存用ディレクトリをつくる
		/// </summary>
		static void SetAudioFileBasePath()
		{
			var audioBasePath = GetAudioFileBasePath();

			// Giving the base path to DeALSetting first lets the relative paths used later, such
			// as the project file and versions.json, resolve under it.
			DeALSetting.AudioFileBasePath = audioBasePath;
			if (!Directory.Exists(audioBasePath))
			{
				Directory.CreateDirectory(audioBasePath);
			}

			var audioProjectPath = audioBasePath + kAudioProjectFileDirectory;
			if (!Directory.Exists(audioProjectPath))
			{
				Directory.CreateDirectory(audioProjectPath);
			}

			var cachePath = audioBasePath + kAudioFileDirectory;
			if (!Directory.Exists(cachePath))
			{
				Directory.CreateDirectory(cachePath);
			}
		}

		/// <summary>
		/// Jsonファイルを解凍する
		/// </summary>
		internal static AudioUnzipOperation UnzipJson(string relativePath, object obj)
		{
			// The object is converted to JSON here, and the operation receives the full path with
			// ".json" appended. Unlike UnzipAudio, which adds no extension, this adds ".json"
			// itself.
			var path = DeALSetting.AudioFileBasePath + relativePath + ".json";
	
			var operation = new AudioUnzipOperation(path, JsonUtility.ToJson(obj, false));

			return operation;
		}

		/// <summary>
		/// 音ファイルを解凍する
		/// </summary>
		internal static AudioUnzipOperation UnzipAudio(string relativePath, TextAsset textAsset)
		{
			var path = DeALSetting.AudioFileBasePath + relativePath;

			var operation = new AudioUnzipOperation(path, textAsset.bytes);

			return operation;
		}

		/// <summary>
		/// バージョン管理用Jsonファイルを削除する
		/// </summary>
		internal static void DeleteVersionsFile()
		{
			// File.Delete does not throw when the file is missing, so the map is reset in that
			// case too. Any other exception is swallowed and leaves the map unchanged.
			try
			{
				var path = DeALSetting.AudioFileBasePath + kVersionsFileName + ".json";
				File.Delete(path);
				m_UnzippedAudioVersions = new UnzippedAudioVersions();
			}
			catch
			{
			}
		}

		/// <summary>
		/// バージョン管理用Jsonファイルを読み込んで対応する配列を上書きする
		/// </summary>
		static IEnumerator LoadUnzippedAudioVersions()
		{
			var path = DeALSetting.AudioFileBasePath + kVersionsFileName + ".json";

			if (File.Exists(path))
			{
				var json = File.ReadAllText(path);
				// JsonUtility fills the names and versions lists and then calls
				// OnAfterDeserialize, which rebuilds m_Versions from them.
				JsonUtility.FromJsonOverwrite(json, m_UnzippedAudioVersions);
			}

			// The work above runs synchronously. The yield only lets Initialize await this method
			// like its other steps.
			yield break;
		}


		// functions for MonoBehaviour

		/// <summary>
		/// アプリ一時停止時処理
		/// </summary>
		void OnApplicationPause(bool pauseStatus)
		{
			// Pausing after setup saves the version map as versions.json. This instance method
			// only runs while an AudioManager component exists.
			if (pauseStatus && m_AudioProject != null)
			{
				// バージョン管理用Json保存
				UnzipJson(kVersionsFileName, m_UnzippedAudioVersions);
			}
		}


		// functions for Initialize

		/// <summary>
		/// サンプリングレートを設定する
		/// </summary>
		static CustomYieldInstruction SetSampleRate()
		{
			var setSampleRate = AudioControlManager.SetSampleRate(kSampleRate);
			// WaitUntil checks the predicate every frame until the sample-rate request reports
			// available.
			return new WaitUntil(() => setSampleRate.IsAvailable);
		}

		/// <summary>
		/// aprojファイルを取得する
		/// </summary>
		static CustomYieldInstruction InitializeAudioProject()
		{
			m_AudioProject = AudioControlManager.AudioProject;
			return new WaitUntil(() => m_AudioProject.IsAvailable);
		}

		/// <summary>
		/// aprojに記載されているBusを一つずつ呼出すことでチャンネル作成を行う
		/// </summary>
		static CustomYieldInstruction InitializeAudioChannels()
		{
			var channels = new List<AudioChannel>();

			foreach (AudioType audioType in Enum.GetValues(typeof(AudioType)))
			{
				foreach (AudioChannelType audioChannelType in Enum.GetValues(typeof(AudioChannelType)))
				{
					// Channel names use the same "<AudioType>_<AudioChannelType>" tag format that
					// AudioGlobalSetting writes for its mix groups. SetVolume builds the same
					// names.
					var channel = m_AudioProject.GetChannel(audioType.ToString() + "_" + audioChannelType.ToString());
					channels.Add(channel);
				}
			}

			return new WaitUntil(() =>
				{
					// The index advances only while the channel is still unavailable, because
					// RemoveAt shifts the next channel into slot i. The wait ends when the list is
					// empty.
					for (var i = 0; i < channels.Count; )
					{
						var channel = channels[i];
						if (channel.IsAvailable)
						{
							channels.RemoveAt(i);
							continue;
						}
						i++;
					}
					return channels.Count == 0;
				});
		}


		// private methods

		/// <summary>
		/// AudioResourceSettingアセットロード完了時処理
		/// </summary>
		static void OnLoadResourceOperationFinished(AssetAsyncOperation operation)
		{
			var resourceOperation = operation as AudioLoadResourceOperation;

			// A successful load stores its version under filePath, so a later LoadResourceAsync
			// with the same version returns null. A failed load records nothing.
			if (resourceOperation.error == null)
			{
				// バージョンを記録
				m_UnzippedAudioVersions.m_Versions[resourceOperation.filePath] = resourceOperation.version;
			}
		}

		/// <summary>
		/// 再生情報アセットロード完了時処理
		/// </summary>
		static void OnSetupProjectOperationFinished(AssetAsyncOperation operation)
		{
			var projectOperation = operation as AudioSetupProjectOperation;

			if (projectOperation.error == null)
			{
				//ここで、assetbundle上の全ResourcesのSettingを取得し&Bank単位に割り当てる
				foreach (var resourceSetting in projectOperation.resourceSettings)
				{
					// AssetBundleからAudioResourceSettingを取り出す
					m_ResourceSettings[resourceSetting.name] = resourceSetting;
					// Settings are grouped by GetBankName, and a bank's list is created the first
					// time that bank appears. Bank lists are appended to, while m_ResourceSettings
					// entries are replaced by name.
					var bankName = resourceSetting.GetBankName();
					List<AudioResourceSetting> resourceSettings;
					if (!m_BankSettings.TryGetValue(bankName, out resourceSettings))
					{
						resourceSettings = new List<AudioResourceSetting>();
						m_BankSettings[bankName] = resourceSettings;
					}
					resourceSettings.Add(resourceSetting);
				}

				// Every bank list is re-sorted with NaturalStringComparer after each setup.
				foreach (var resourceSettings in m_BankSettings.Values)
				{
					// ファイル順ソートする
					resourceSettings.Sort(new NaturalStringComparer());
				}
			}

			// Runs whether or not the setup succeeded.
			Resources.UnloadUnusedAssets();
		}

		/// <summary>
		/// AudioBankアセットロード完了時処理
		/// </summary>
		static void OnLoadBankOperationFinished(AssetAsyncOperation operation)
		{
			var bankOperation = operation as AudioLoadBankOperation;

			// On success the version map is saved first. The bank is then cached under its own
			// BankName, which is the key PlayAudioEvent and UnloadBank look up.
			if (bankOperation.error == null)
			{
				// バージョン管理用Jsonをセーブ
				UnzipJson(kVersionsFileName, m_UnzippedAudioVersions);

				// ロードしたBankをキャッシュ
				var bankName = bankOperation.bank.BankName;
				m_LoadedAudioBanks[bankName] = bankOperation.bank;
			}
		}

		/// <summary>
		/// AudioEventの再生完了時処理
		/// </summary>
		static void OnPlayEventCompleted(AudioEvent audioEvent, AudioType audioType, string status = null)
		{
			// 再生中キャッシュから削除
			List<AudioEvent> audioEvents;
			// Removes the event from its type's list and from the global list. Any
			// IsPlayingWithType wait from StopAudioEventsWithType depends on this removal.
			if (m_PlayingChannels.TryGetValue(audioType, out audioEvents))
			{
				audioEvents.Remove(audioEvent);
			}
			m_PlayingEvents.Remove(audioEvent);

			// Only the failure callback passes a status, so only a failure logs a warning.
			if (status != null)
			{
				Debug.LogWarning("音の再生に失敗 status=" + status);
			}
		}


		// APIs

		/// <summary>
		/// 再生情報アセットのロード開始
		/// </summary>
		public static AudioSetupProjectOperation SetupDownloadProjectAsync()
		{
			var bundleOperation = AssetBundleUtils.LoadAudioResourceSettings();
			var operation = new AudioSetupProjectOperation(bundleOperation);

			return operation;
		}

		/// <summary>
		/// APIから取り出したDLしたaprojの上書き
		/// </summary>
		public static IWaitObject UpdateProjectAsync(string projectFilePath)
		{
			// 上書き
			return m_AudioProject.UpdateProject(projectFilePath + ".json");
		}

		/// <summary>
		/// 音ファイルのロード開始
		/// </summary>
		public static AudioLoadResourceOperation LoadResourceAsync(AudioResourceSetting resourceSetting)
		{
			//ダウンロードは行っていないのでassetbundle上の相対パス、ローカルキャッシュには"cache/"を付加したもの
			var filePath = kAudioFileDirectory + "/" + resourceSetting.name + "." + resourceSetting.format.ToExtension();

			//newVersionと既存バージョンのチェック
			var newVersion = AssetBundleUtils.GetAudioVersion(resourceSetting.directory, resourceSetting.name);

			// The cache key is "cache/<name>.<ext>", for example "cache/se01.ogg" for format index
			// 1. If that key already holds this version, the method returns null, so callers get
			// no operation.
			if (IsUnzipped(filePath, newVersion))
			{
				return null;
			}

			// 非同期処理をセット
			var loadOperation = AssetBundleUtils.LoadAudioTextAsset(resourceSetting.directory, resourceSetting.name, resourceSetting.format.ToExtension());

			// 取り出した結果を書き込む為に必要な情報を合わせて渡す
			var operation = new AudioLoadResourceOperationFull(filePath, newVersion, loadOperation);

			return operation;
		}

		/// <summary>
		/// 解凍済みかどうか確認する
		/// </summary>
		static bool IsUnzipped(string name, string newVersion)
		{
			string oldVersion = null;
			// A missing entry or any difference in version counts as not unpacked.
			var isUnzipped = m_UnzippedAudioVersions.m_Versions.TryGetValue(name, out oldVersion) && oldVersion == newVersion;
			return isUnzipped;
		}

		/// <summary>
		/// 音ファイルの書かれたBankファイルのロード開始
		/// </summary>
		public static AudioLoadBankOperation LoadBankAsync(string bankName)
		{
			//エラー用
			string error = null;

			//AssetBundle上のAudioBankリソースのファイルサイズを取得するためにパスが必要
			List<AudioResourceSetting> resourceSettings = null;
			// An unknown bank still gets an operation, created with null settings and the error
			// message. Its reference count is still increased.
			if (!m_BankSettings.TryGetValue(bankName, out resourceSettings))
			{
				error = string.Format("指定のBank「{0}」は存在しないか、割り当てられた音ファイルがありません", bankName);
			}

			//参照カウンタを増やす
			if (m_AudioBankReferencedCounts.ContainsKey(bankName))
			{
				m_AudioBankReferencedCounts[bankName]++;
			}
			else
			{
				m_AudioBankReferencedCounts[bankName] = 1;
			}

			// 非同期処理をセット
			var operation = new AudioLoadBankOperation(bankName, resourceSettings, error);

			return operation;
		}

		/// <summary>
		/// AudioBankの破棄
		/// </summary>
		public static void UnloadBank(string bankName)
		{
			AudioBank audioBank;
			// A bank that is not in m_LoadedAudioBanks is ignored, and its reference count is left
			// unchanged.
			if (!m_LoadedAudioBanks.TryGetValue(bankName, out audioBank))
			{
				return;
			}

			//参照カウンタを減らす
			m_AudioBankReferencedCounts[bankName] = Mathf.Max(0, --m_AudioBankReferencedCounts[bankName]);

			// The count is floored at 0, and the bank is unloaded only when it reaches 0. For
			// example, two loads and one unload leave a count of 1 and the bank still loaded.
			if (m_AudioBankReferencedCounts[bankName] == 0)
			{
				audioBank.Unload();
				m_LoadedAudioBanks.Remove(bankName);
			}
		}

		/// <summary>
		/// 指定のAudioBankの取得
		/// </summary>
		internal static AudioBank GetAudioBank(string bankName)
		{
			AudioBank audioBank;
			if (!m_LoadedAudioBanks.TryGetValue(bankName, out audioBank))
			{
				// If the bank is not cached here, the project itself is asked for it.
				audioBank = m_AudioProject.GetBank(bankName);
			}

			return audioBank;
		}

		/// <summary>
		/// AssetBundleからロードした全ResourcesのSettingから、指定のBankに紐づくSettingの取得
		/// </summary>
		public static bool TryGetAudioResourceSettings(string bankName, out List<AudioResourceSetting> resourceSettings)
		{
			return m_BankSettings.TryGetValue(bankName, out resourceSettings);
		}

		/// <summary>
		/// Bank単位に紐づけた全ResourcesのSettingの取得
		/// </summary>
		public static Dictionary<string, List<AudioResourceSetting>> GetBankSettings()
		{
			// Returns the live dictionary, so changes made by callers affect the manager's state.
			return m_BankSettings;
		}

		/// <summary>
		/// AssetBundleからロードした全ResourcesのSettingから、指定のResourcesが含まれるBank名を取得
		/// </summary>
		public static bool TryGetAudioBankName(string eventName, out string bankName)
		{
			AudioResourceSetting resourceSetting;
			// The null check comes first because Dictionary.TryGetValue throws on a null key.
			if (eventName == null || !m_ResourceSettings.TryGetValue(eventName, out resourceSetting))
			{
				bankName = null;
				return false;
			}

			bankName = resourceSetting.GetBankName();
			return true;
		}

		/// <summary>
		/// AssetBundleからロードした全ResourcesのSettingから、指定のResourcesを再生
		/// </summary>
		public static AudioEvent PlayAudioEvent(string eventName)
		{
			AudioResourceSetting resourceSetting;
			if (!m_ResourceSettings.TryGetValue(eventName, out resourceSetting))
			{
				Debug.LogWarningFormat("「{0}」という音ファイルは存在しません", eventName);
				return null;
			}

			AudioBank audioBank;
			if (!m_LoadedAudioBanks.TryGetValue(resourceSetting.GetBankName(), out audioBank))
			{
				Debug.LogWarningFormat("「{0}」が含まれるBank「{1}」が未ロードです", eventName, resourceSetting.GetBankName());
				return null;
			}

			// 再生開始
			AudioEvent audioEvent = null;
			// Both callbacks read audioEvent through the closure, so they see the value assigned
			// by this statement. The second one passes the event's Status, which
			// OnPlayEventCompleted logs as a failure.
			audioEvent = audioBank.PlayEvent(eventName, notice => OnPlayEventCompleted(audioEvent, resourceSetting.audioType),
				null, () => OnPlayEventCompleted(audioEvent, resourceSetting.audioType, audioEvent.Status.ToString()), false);

			// 再生中キャッシュに追加
			m_PlayingChannels[resourceSetting.audioType].Add(audioEvent);
			// The event is added to both lists only after PlayEvent returns. OnPlayEventCompleted
			// removes it from both.
			m_PlayingEvents.Add(audioEvent);

			// 再生データの作成
			new AudioPlayOperation(resourceSetting.audioType, audioEvent);

			return audioEvent;
		}

		/// <summary>
		/// 指定のAudioTypeだけVolumeの設定を行う
		/// </summary>
		public static void SetVolume(AudioType audioType, float volume)
		{
			// A volume outside 0..1 is ignored without touching the cache. For example, 1.5 leaves
			// the previous volume in place.
			if (volume < 0f || 1f < volume)
			{
				return;
			}

			//キャッシュに保存しておく
			m_VolumeSettings[audioType] = volume;

			foreach (AudioChannelType audioChannelType in Enum.GetValues(typeof(AudioChannelType)))
			{
				var channel = m_AudioProject.GetChannel(audioType.ToString() + "_" + audioChannelType.ToString());
				// A muted type sends 0 to every channel while its stored volume is kept.
				// SetMute(false) then restores that volume.
				channel.SetVolume(m_MuteSettings[audioType] ? 0f : m_VolumeSettings[audioType]);
			}
		}

		/// <summary>
		/// 指定のAudioTypeだけMuteの設定を行う
		/// </summary>
		public static void SetMute(AudioType audioType, bool mute)
		{
			//キャッシュに保存しておく
			m_MuteSettings[audioType] = mute;

			//Volumeの更新処理を行う
			SetVolume(audioType, m_VolumeSettings[audioType]);
		}

		/// <summary>
		/// 指定のAudioTypeで再生している音をすべて停止する
		/// </summary>
		public static CustomYieldInstruction StopAudioEventsWithType(AudioType audioType)
		{
			// The count is read once before the loop. Every event of the type is asked to stop,
			// but it stays listed until its completion callback removes it.
			for (int i = 0, playingCount = m_PlayingChannels[audioType].Count; i < playingCount; i++)
			{
				m_PlayingChannels[audioType][i].Stop();
			}

			// Waits until completion callbacks have emptied this type's list.
			return new WaitWhile(() => IsPlayingWithType(audioType));
		}

		/// <summary>
		/// 指定のAudioTypeで音を再生しているか
		/// </summary>
		public static bool IsPlayingWithType(AudioType audioType)
		{
			return m_PlayingChannels[audioType].Count > 0;
		}

		/// <summary>
		/// 指定のResourceを再生中かどうか
		/// </summary>
		public static bool IsPlaying(string eventName, out AudioEvent audioEvent)
		{
			// Returns the first playing event with that name, or null.
			audioEvent = m_PlayingEvents.Find(playingEvent => playingEvent.EventName == eventName);

			return audioEvent != null;
		}

		/// <summary>
		/// 指定のAudioEventを再生中かどうか
		/// </summary>
		public static bool IsPlaying(AudioEvent audioEvent)
		{
			return m_PlayingEvents.Contains(audioEvent);
		}

		/// <summary>
		/// 破棄
		/// </summary>
		public static CustomYieldInstruction TearDown()
		{
			// Returns null when the manager is not initialized or is already torn down.
			if(m_AudioProject == null)
			{
				return null;
			}

			AssetOperationManager.RemoveFinishedEventListener<AudioSetupProjectOperation>(OnSetupProjectOperationFinished);
			AssetOperationManager.RemoveFinishedEventListener<AudioLoadBankOperation>(OnLoadBankOperationFinished);
			AssetOperationManager.RemoveFinishedEventListener<AudioLoadResourceOperation>(OnLoadResourceOperationFinished);

			// Volume and mute caches are kept. Initialize resets them.
			m_UnzippedAudioVersions = new UnzippedAudioVersions();
			m_BankSettings.Clear();
			m_ResourceSettings.Clear();
			m_LoadedAudioBanks.Clear();
			m_AudioBankReferencedCounts.Clear();
			m_PlayingChannels.Clear();
			m_PlayingEvents.Clear();
			m_AudioProject.TearDown();

			// A local copy keeps the project reachable after the field is cleared, so the wait can
			// poll it until it reports Unloaded or Error.
			var lastAudioProject = m_AudioProject;
			m_AudioProject = null;

			return new WaitUntil(() =>
			{
				var status = lastAudioProject.Status;
				return status == AudioPartStatus.Unloaded || status == AudioPartStatus.Error;
			});
		}
	}
}
