/*
 * Sets up the DeAL audio system at startup and tears it down again. The static constructor fixes
 * DeAL's persistent-data paths. Init then chains coroutine steps through Routine.Serial: fetch the
 * assets JSON, load the project bundle, pass the project JSON path to AudioConfig, copy the
 * embedded sounds, wait for the project, and load the three embedded banks. Most steps poll once
 * per frame until a loader flag or status changes. LoadAudioBundles loads the regular banks later,
 * and TearDown undoes Init only while Inited is set.
 */
using System;
using System.Collections;
using DnSystem.DeAL;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Utils;
using UniLinq;

namespace BraleZo.ReversiD.Audio
{
	public static class AudioReady
	{
		/// <summary>
		/// Full path of the project JSON under DeALSetting.AudioFileBasePath; Init passes it to
		/// AudioConfig.Ready.
		/// </summary>
		public static readonly string PERSISTANT_PROJECT_JSON_PATH;
		public static bool Inited
		{
			get;
			private set;
		}

		private static Routine mReadyRoutine;

		static AudioReady()
		{
			// This must run first, because the path below combines the DeALSetting values that
			// InitDeALSetting assigns.
			AudioReady.InitDeALSetting();
			AudioReady.PERSISTANT_PROJECT_JSON_PATH = System.IO.Path.Combine(DeALSetting.AudioFileBasePath, DeALSetting.ProjectFileName);
		}

		public static void Init(string versionURL, Action completeCallback, Action<AudioErrorStatus> fatalErrorCallback)
		{
			UnityEngine.Debug.Log("<color=lime>Start AudioReady Init.</color>\n");
			// The steps run one after another, so each starts only when the previous coroutine
			// finishes.
			AudioReady.mReadyRoutine = Routine.Serial(new IEnumerator[]
			{
				AudioReady.LoadAssetsJSON(versionURL, fatalErrorCallback),
				AudioReady.LoadProjectBundle(fatalErrorCallback),
				Routine.Func(delegate
				{
					AudioConfig.Ready(AudioReady.PERSISTANT_PROJECT_JSON_PATH);
				}),
				AudioReady.CopyEmbedAudio(),
				AudioReady.ReadyProject(fatalErrorCallback),
				AudioBankLoader.Load(AUDIO_BANK.BGM_EMBED),
				AudioBankLoader.Load(AUDIO_BANK.GLOBAL_EMBED),
				AudioBankLoader.Load(AUDIO_BANK.OPENING_EMBED),
				Routine.Func(delegate
				{
					UnityEngine.Debug.Log("<color=lime>Complete AudioReady Init.</color>\n");
					// Inited is set only after all three embedded banks have loaded, and TearDown
					// checks it.
					AudioReady.Inited = true;
					completeCallback.Invoke();
				})
			});
			UnityUtils.StartCoroutine(AudioReady.mReadyRoutine);
		}

		public static void LoadAudioBundles(Action completeCallback)
		{
			// The primary bundles finish preloading before the GLOBAL and BGM banks load.
			Routine r = Routine.Serial(new IEnumerator[]
			{
				AudioReady._LoadAudioBundles(),
				AudioBankLoader.Load(AUDIO_BANK.GLOBAL),
				AudioBankLoader.Load(AUDIO_BANK.BGM),
				Routine.Func(delegate
				{
					completeCallback.Invoke();
				})
			});
			UnityUtils.StartCoroutine(r);
		}

		public static void TearDown(Action callback)
		{
			// Nothing was set up, so the callback fires at once without touching AudioConfig.
			if (!AudioReady.Inited)
			{
				callback.Invoke();
				return;
			}
			UnityUtils.StartCoroutine(Routine.Serial(new IEnumerator[]
			{
				AudioReady.TearDown(),
				Routine.Func(delegate
				{
					AudioConfig.ClearAll();
					AudioReady.Inited = false;
					callback.Invoke();
				})
			}));
		}

		private static IEnumerator TearDown()
		{
			AudioBankLoader.ClearAll();
			AudioProject project = AudioConfig.Project;
			project.TearDown();
			// Yields each frame until the project reports UNINITALIZED or UNKNOWN;
			// AudioConfig.ClearAll runs only after that.
			while (project.Status != AudioPartStatus.UNINITALIZED && project.Status != AudioPartStatus.UNKNOWN)
			{
				yield return null;
			}
			UnityEngine.Debug.Log("<color=orange>AudioProject.Status:" + project.Status + "</color>\n");
			yield break;
		}

		private static void InitDeALSetting()
		{
			UnityEngine.Debug.Log("DeALのパスを設定.\n");
			DeALSetting.ProjectFileName = "DeALConfig.json";
			string audioFileBasePath = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "audio/deal/");
			DeALSetting.AudioFileBasePath = audioFileBasePath;
			UnityEngine.Debug.Log("DeALSetting.AudioFileBasePath:\n" + DeALSetting.AudioFileBasePath);
			UnityEngine.Debug.Log("DeALSetting.ProjectFileName:\n" + DeALSetting.ProjectFileName);
		}

		private static IEnumerator CopyEmbedAudio()
		{
			int count = AudioConfig.Embeds.Count;
			UnityEngine.Debug.Log("<color=lime>" + count + "個の埋め込みサウンドのコピー - 開始.</color>\n");
			// ToList takes a snapshot of the embeds, so the loop does not walk the live dictionary
			// values.
			foreach (AudioData data in AudioConfig.Embeds.Values.ToList<AudioData>())
			{
				AudioFileCopy.CopyEmbedResource(data.ResourceNameWithExtension, delegate
				{
					// Each finished copy lowers the counter. For example, 3 embeds start the
					// counter at 3, and the wait ends after the third callback.
					count--;
				}, false);
			}
			// With zero embeds the counter starts at 0, and this step ends without yielding.
			while (count > 0)
			{
				yield return null;
			}
			UnityEngine.Debug.Log("<color=lime>" + "埋め込みサウンドのコピー - 完了." + "</color>\n");
			yield break;
		}

		private static IEnumerator ReadyProject(Action<AudioErrorStatus> errorCallback)
		{
			UnityEngine.Debug.Log("<color=lime>AudioConfig.Projectの準備 - 開始</color>\n");
			AudioProject project = AudioConfig.Project;
			while (!project.IsAvailable)
			{
				if (project.Status == AudioPartStatus.ERROR)
				{
					if (errorCallback != null)
					{
						errorCallback(AudioErrorStatus.ERROR_DEAL_INITIALIZE);
						// Clearing the callback means the error is reported only once, while the
						// loop keeps waiting for IsAvailable.
						errorCallback = null;
					}
				}
				yield return null;
			}
			UnityEngine.Debug.Log("<color=lime>AudioConfig.Projectの準備 - 終了</color>\n");
			yield break;
		}

		private static IEnumerator LoadAssetsJSON(string versionURL, Action<AudioErrorStatus> errorCallback)
		{
			AudioBundleLoader.LoadAssetsJSONFile(versionURL, delegate
			{
				if (errorCallback != null)
				{
					errorCallback(AudioErrorStatus.ERROR_ASSETS_JSON);
				}
			});
			// The error callback only reports the error; this step still ends only when
			// AssetsJSONCompleted turns true.
			while (!AudioBundleLoader.AssetsJSONCompleted)
			{
				yield return null;
			}
			yield break;
		}

		private static IEnumerator LoadProjectBundle(Action<AudioErrorStatus> errorCallback)
		{
			AudioBundleLoader.LoadProjectBundle(delegate(string error)
			{
				if (errorCallback != null)
				{
					errorCallback(AudioErrorStatus.ERROR_DEAL_SETTING_JSON);
				}
			});
			while (!AudioBundleLoader.ProjectCompleted)
			{
				yield return null;
			}
			yield break;
		}

		private static IEnumerator _LoadAudioBundles()
		{
			AudioBundleLoader.PreloadPrimaryAudioBundles();
			while (!AudioBundleLoader.PreloadPrimaryAudioCompleted)
			{
				yield return null;
			}
			yield break;
		}
	}
}
