/*
 * Maps audio format enum values to file extensions by their position in one shared array, maps
 * extensions back to formats, and turns a channel type into a channel count.
 */
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Assets
{
	/// <summary>
	/// アセット上に存在するファイルの拡張子の文字列配列
	/// </summary>
	public static class AudioDefinition
	{
		/// <summary>
		/// アセット上に存在するファイルの拡張子の文字列配列
		/// </summary>
		public static readonly string[] AudioResourceFormatExtensions = new string[]
			{
				"wav",
				"ogg"
			};

		/// <summary>
		/// AudioResourceFormatを拡張子文字列に変換する
		/// </summary>
		public static string ToExtension(this AudioResourceFormat audioResourceFormat)
		{
			return AudioResourceFormatExtensions[(int)audioResourceFormat];
		}

		/// <summary>
		/// 拡張子文字列をAudioResourceFormatに変換する
		/// </summary>
		public static AudioResourceFormat FromExtension(string extension)
		{
			// IndexOf gives -1 for an unknown extension, which is clamped to 0, so the first
			// format comes back.
			var index = Mathf.Max(Array.IndexOf(AudioResourceFormatExtensions, extension), 0);
			return (AudioResourceFormat)index;
		}

		/// <summary>
		/// AudioChannelTypeをチャンネル数に変換する
		/// </summary>
		public static int ToChannelCount(this AudioChannelType audioChannelType)
		{
			// Value 0 gives 1 channel and value 1 gives 2.
			return (int)audioChannelType + 1;
		}
	}
}
