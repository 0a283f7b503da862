using UnityEngine;
using DnSystem.DeAL;

namespace BraleZo.ReversiD.Audio {
	/// <summary>
	/// オーディオリソースの定義を持つクラスです
	/// </summary>
	public class AudioData {
		/// <summary>
		/// 埋め込みリソースかどうかのフラグ
		/// </summary>
		public bool Embed;
		/// <summary>
		/// バンク名を入れる。
		/// バンクをダウンロードしたりクリーンするときに使用する。
		/// </summary>
		public string BankName;
		/// <summary>
		/// イベント名を入れる.
		/// イベントを再生する。
		/// </summary>
		public string EventName;
		/// <summary>
		/// リソース名を入れる.
		/// Bytesファイルのコピーなどに使用する。
		/// </summary>
		public string ResourceName;
		/// <summary>
		/// チャンネル定義名を入れる。
		/// </summary>
		public AUDIO_CHANNEL Channel;
		/// <summary>
		/// バンク名を入れる。
		/// </summary>
		public AUDIO_BANK Bank;
		/// <summary>
		/// フォーマット名を入れる。
		/// </summary>
		public string Format;

		public AudioData( bool embed, string bankName, string eventName, string resourceName, string format, AUDIO_CHANNEL channel, AUDIO_BANK bank ) {
			this.Embed = embed;
			this.BankName = bankName;
			this.EventName = eventName;
			this.ResourceName = resourceName;
			this.Format = format;
			this.Channel = channel;
			this.Bank = bank;
		}

		public string ResourceNameWithExtension {
			// Any format other than "wave", including null, maps to ".ogg".
			get { return ResourceName + "." + ( Format == "wave" ? "wav" : "ogg" ); }
		}

		public override string ToString() {
			return string.Format( "Event = {0}, Embed = {1}, Channel = {2}, Bank = {3}, Resource = {4}.{5}", EventName, Embed, Channel, Bank, ResourceName, Format );
		}
	}
}
