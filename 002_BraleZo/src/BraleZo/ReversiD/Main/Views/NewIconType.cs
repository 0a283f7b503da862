namespace BraleZo.ReversiD.Main.Views
{
	// NewIcon 表示種類
	public enum NewIconType
	{
        /// <summary>
        /// Zero is reserved as unset; the other values pick where the new icon sits.
        /// </summary>
        UNKNOWN = 0,
		CARD,	// Deck に含まれる Card 用
		TAB,	// Tab 用
		CELL,	// ListScrollTabCell 用
	}
}
