using SimpleJSON;
using BraleZo.ReversiD.Models;


namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// Appのトップ画面で一度取得する各機能の更新情報.
	/// </summary>
	public class ImmutableSummaryModel : AppModel
	{

		public ImmutableSummaryModel(JSONNode jsonNode)
		{
			// A missing key reads as the default bool, false.
			NewsUpdate = ParseJSONValue<bool>(jsonNode, "news_update");
			ReversiChannelUpdate = ParseJSONValue<bool>(jsonNode, "reversi_ch_update");
			NewsEventUpdate = ParseJSONValue<bool>(jsonNode, "newsevent_update");
		}

		/// <summary>
		/// お知らせ情報に更新があるかどうか.
		/// </summary>
		/// <value><c>true</c> if news update; otherwise, <c>false</c>.</value>
		public bool NewsUpdate { get; protected set; }

		/// <summary>
		/// リバーシチャンネル情報に更新があるかどうか.
		/// </summary>
		/// <value><c>true</c> if reversi channel update; otherwise, <c>false</c>.</value>
		public bool ReversiChannelUpdate { get; protected set; }

		/// <summary>
		/// ニュースイベント情報に更新があるかどうか.
		/// </summary>
		/// <value><c>true</c> if new event update; otherwise, <c>false</c>.</value>
		public bool NewsEventUpdate { get; protected set; }
	}
}
