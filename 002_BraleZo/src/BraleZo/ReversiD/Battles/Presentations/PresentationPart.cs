namespace BraleZo.ReversiD.Battles.Presentations {
	/// <summary>
	/// Part1 to Part3 are 0 to 2, so reordering changes each part's number.
	/// </summary>
	public enum PresentationPart {
		// タイトル
		Part1,
		// カード＆バトルボード
		Part2,
		// バトル盤面、特殊マス、駒配置演出系
		Part3
	}
}
