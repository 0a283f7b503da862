/*
 * Three speech priorities. HIGH is declared first at zero, so the numeric order runs from the most
 * to the least urgent.
 */
namespace BraleZo.ReversiD.Chat {
	public enum ChatActionPriority {
		/// <summary>発言が可能になったら、他の発言を中断してでも割り込む(勝ち台詞、大ピンチ、治療等の演出を伴うもの。早口台詞や発言を整理する場で、演出を伴うものを起こさないために整理されない)</summary>
		HIGH,
		/// <summary>NPCの他の発言が終了していたら発言する(固有台詞)</summary>
		NORMAL,
		/// <summary>NPCの他の発言やマス台詞が終了していたら発言する(情報提供)</summary>
		LOW
	}
}
