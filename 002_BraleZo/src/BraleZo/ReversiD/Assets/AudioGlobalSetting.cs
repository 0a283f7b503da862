using System;
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Assets
{
	/// <summary>
	/// 全体定数の設定クラス
	/// </summary>
	[Serializable]
	public class GlobalConstants
	{
		/// <summary>
		/// システムが扱えるノード数
		/// </summary>
		[Tooltip("基本的には32を使用して下さい")]
		public int maxNodeCount;

		/// <summary>
		/// システムが扱えるストリーム数（同時再生数の上限）
		/// </summary>
		[Tooltip("基本的には2を利用して下さい")]
		public int maxStreams;

		/// <summary>
		/// ロード時の音声周りのデコード
		/// </summary>
		[Tooltip("true にした場合バンクロード完了に時間がかかるため、基本的にはfalseを指定して下さい")]
		public bool decodeAtLoading;
	}

	/// <summary>
	/// ミキサーの設定クラス
	/// </summary>
	[Serializable]
	public class AudioMixer
	{
		/// <summary>
		/// ミキサーのデフォルトボリューム
		/// </summary>
		public double startVolume = 1.0;

		/// <summary>
		/// AudioMixerGroupのリスト
		/// </summary>
		[HideInInspector]
		public List<AudioMixGroup> audioMixGroups = new List<AudioMixGroup>();
	}

	/// <summary>
	/// AudioMixerGroupの設定クラス
	/// </summary>
	[Serializable]
	public class AudioMixGroup
	{
		/// <summary>
		/// 識別用タグ
		/// </summary>
		public string tag = "TAG";

		/// <summary>
		/// そのBussのデフォルトボリューム
		/// </summary>
		public double startVolume = 1.0;

		/// <summary>
		/// 出力チャンネル数
		/// </summary>
		public int channelCount = 1;
	}

	/// <summary>
	/// 上記Globalの設定以外をまとめたクラス
	/// </summary>
	[Serializable]
	public class AdditionalConfiguration
	{
		/// <summary>
		/// リミット
		/// </summary>
		public LimitGroup[] limitGroups = new LimitGroup[0];

		/// <summary>
		/// ダッキング
		/// </summary>
		public DuckingInfo[] duckingInfo = new DuckingInfo[0];
	}

	/// <summary>
	/// サウンドのリミット設定クラス
	/// </summary>
	[Serializable]
	public class LimitGroup
	{
		/// <summary>
		/// Limit group entry, holding a name and a limit value.
		/// </summary>
		public string name;
		public int limit;
	}

	/// <summary>
	/// サウンドのダッキング設定クラス
	/// </summary>
	[Serializable]
	public class DuckingInfo
	{
		/// <summary>
		/// Ducking entry, holding its name, target, percentage and fade times.
		/// </summary>
		public string name;
		public string target;
		public int percentage;
		public float fadeIn;
		public float fadeOut;
	}

	/// <summary>
	/// 全体定数
	/// </summary>
	[Serializable]
	public class AudioGlobalSetting : ScriptableObject, ISerializationCallbackReceiver
	{
		public GlobalConstants globalConstants;
		public AudioMixer audioMixer;
		public AdditionalConfiguration additionalConfiguration;

		/// <summary>
		/// audioMixerにデフォルトのAudioMixerGroupを書き込む
		/// </summary>
		public void OnBeforeSerialize()
		{
			// The mixer groups are rebuilt from the enums on every save, so hand edits to
			// audioMixGroups are lost and new enum values appear automatically.
			audioMixer.audioMixGroups.Clear();

			var audioTypes = (AudioType[])Enum.GetValues(typeof(AudioType));
			var audioChannelTypes = (AudioChannelType[])Enum.GetValues(typeof(AudioChannelType));

			foreach (var audioType in audioTypes)
			{
				foreach (var audioChannelType in audioChannelTypes)
				{
					var audioMixGroup = new AudioMixGroup();
					// The tag is built as "<AudioType>_<AudioChannelType>"; AudioManager looks
					// channels up with the same format, so both must change together.
					audioMixGroup.tag = audioType.ToString() + "_" + audioChannelType.ToString();
					// Every group starts at the mixer-wide start volume; per-group start volumes
					// are overwritten.
					audioMixGroup.startVolume = audioMixer.startVolume;
					audioMixGroup.channelCount = audioChannelType.ToChannelCount();
					audioMixer.audioMixGroups.Add(audioMixGroup);
				}
			}
		}

		/// <summary>
		/// 何もしない
		/// </summary>
		public void OnAfterDeserialize()
		{
		}
	}
}
