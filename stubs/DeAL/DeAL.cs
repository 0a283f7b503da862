// Stand-in for DeAL (DnSystem.DeAL), the sound engine that the game plays its music, effects and voices with.
// Sound does nothing here: the project, its banks and channels are ready at once, and an event plays silently
// for no time: it ends on the next frame (a looping one when it is stopped), and then its callbacks run.
// Both forms of the engine that the game's two audio managers call are here.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DnSystem.DeAL
{
	public enum AudioPartStatus
	{
		UNKNOWN,
		UNINITALIZED,
		Doing,
		Enabled,
		ErrorAlreadyLoaded,
		ErrorInitialize,
		ERROR,
		SETUP_FAILED,
		RELEASE_FAILED,
		RELEASED,
		// The newer engine's names for the same states.
		Unloaded = UNINITALIZED,
		Error = ERROR,
	}

	public interface IWaitObject
	{
		bool IsAvailable { get; }
	}

	public static class DeALSetting
	{
		public static string ProjectFileName { get; set; }

		public static string AudioFileBasePath { get; set; }
	}

	public static class AudioControlManager
	{
		class Ready : IWaitObject
		{
			public bool IsAvailable { get { return true; } }
		}

		static AudioProject sProject;

		public static AudioProject AudioProject
		{
			get
			{
				if (sProject == null || sProject.Status == AudioPartStatus.UNINITALIZED) sProject = new AudioProject();
				return sProject;
			}
		}

		public static IWaitObject SetSampleRate(int sampleRate)
		{
			return new Ready();
		}

		// Events that are playing; each ends on a frame after the one it started or was stopped on.
		static readonly List<AudioEvent> sPlaying = new List<AudioEvent>();
		static Updater sUpdater;

		class Updater : MonoBehaviour
		{
			void Update()
			{
				foreach (var audioEvent in sPlaying.ToArray())
				{
					if (audioEvent.DueToEnd(Time.frameCount))
					{
						sPlaying.Remove(audioEvent);
						audioEvent.End();
					}
				}
			}
		}

		internal static void Add(AudioEvent audioEvent)
		{
			if (sUpdater == null)
			{
				var go = new GameObject("DeAL");
				UnityEngine.Object.DontDestroyOnLoad(go);
				sUpdater = go.AddComponent<Updater>();
			}
			sPlaying.Add(audioEvent);
		}
	}

	public class AudioProject : IWaitObject
	{
		readonly Dictionary<string, AudioBank> mBanks = new Dictionary<string, AudioBank>();
		readonly Dictionary<string, AudioChannel> mChannels = new Dictionary<string, AudioChannel>();

		public AudioProject()
		{
			Status = AudioPartStatus.Enabled;
		}

		public AudioPartStatus Status { get; private set; }

		public bool IsAvailable { get { return Status == AudioPartStatus.Enabled; } }

		// A bank that was unloaded is set up again when it is asked for.
		public AudioBank GetBank(string bankName)
		{
			AudioBank bank;
			if (!mBanks.TryGetValue(bankName, out bank) || bank.Status == AudioPartStatus.RELEASED)
			{
				bank = new AudioBank(bankName);
				mBanks[bankName] = bank;
			}
			return bank;
		}

		public AudioChannel GetChannel(string channelName)
		{
			AudioChannel channel;
			if (!mChannels.TryGetValue(channelName, out channel))
			{
				channel = new AudioChannel();
				mChannels[channelName] = channel;
			}
			return channel;
		}

		// Takes another project file; there is nothing to read, so it is done at once.
		public IWaitObject UpdateProject(string projectFilePath)
		{
			return this;
		}

		public void TearDown()
		{
			foreach (var bank in mBanks.Values) bank.Unload();
			mBanks.Clear();
			mChannels.Clear();
			Status = AudioPartStatus.UNINITALIZED;
		}
	}

	public class AudioChannel
	{
		public bool IsAvailable { get { return true; } }

		public void SetVolume(float volume)
		{
		}
	}

	public class AudioBank
	{
		public AudioBank(string bankName)
		{
			BankName = bankName;
			Status = AudioPartStatus.Enabled;
		}

		public string BankName { get; private set; }

		public AudioPartStatus Status { get; private set; }

		public bool IsAvailable { get { return Status == AudioPartStatus.Enabled; } }

		// Enabled and released are the states a bank stays in; loading is over at once.
		public bool IsEternalStatus { get { return Status == AudioPartStatus.Enabled || Status == AudioPartStatus.RELEASED; } }

		public AudioEvent PlayEvent(string eventName)
		{
			return Play(new AudioEvent(eventName, false, null, null));
		}

		public AudioEvent PlayEvent(string eventName, float fadeInTime)
		{
			return PlayEvent(eventName);
		}

		public AudioEvent PlayEvent(string eventName, Action<string> onCompleted, Action onStarted, Action onFailed, bool loop)
		{
			return Play(new AudioEvent(eventName, loop, onStarted, onCompleted));
		}

		AudioEvent Play(AudioEvent audioEvent)
		{
			AudioControlManager.Add(audioEvent);
			return audioEvent;
		}

		public void Unload()
		{
			Status = AudioPartStatus.RELEASED;
		}
	}

	public class AudioEvent
	{
		readonly Action<string> mOnCompleted;
		int mEndFrame;

		internal AudioEvent(string eventName, bool loop, Action onStarted, Action<string> onCompleted)
		{
			EventName = eventName;
			mOnCompleted = onCompleted;
			mEndFrame = loop ? int.MaxValue : Time.frameCount + 1;
			Status = AudioPartStatus.Enabled;
			if (onStarted != null) onStarted();
		}

		public string EventName { get; private set; }

		public AudioPartStatus Status { get; private set; }

		public bool PlayCompleted { get; private set; }

		public void Stop()
		{
			if (!PlayCompleted) mEndFrame = Math.Min(mEndFrame, Time.frameCount + 1);
		}

		public void Stop(float fadeOutTime)
		{
			Stop();
		}

		internal bool DueToEnd(int frame)
		{
			return frame >= mEndFrame;
		}

		internal void End()
		{
			PlayCompleted = true;
			Status = AudioPartStatus.RELEASED;
			if (mOnCompleted != null) mOnCompleted(EventName);
		}
	}
}
