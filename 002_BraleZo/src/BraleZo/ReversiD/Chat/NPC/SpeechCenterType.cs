namespace BraleZo.ReversiD.Chat.NPC {
	public enum SpeechCenterType
	{
		/// <summary>
		/// Values are explicit, 0 to 2, from talkative to reticent.
		/// </summary>
		TALKATIVE = 0,//お喋り
		NORMAL = 1,//ノーマル
		RETICENT = 2//無口
	}
}
