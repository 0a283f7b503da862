/*
 * Declares a model that refreshes everything, lists in-session battle areas of a chosen subtype,
 * and updates one area.
 */
using BraleZo.ReversiD.Common;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Main.Models
{
	public interface IVsModel
	{
		void UpdateAll();
		List<T> GetEventListInSession<T>() where T : BattleAreaModel;
		void UpdateBattleArea(BattleAreaModel battleArea);
	}

	// ポイントの名前
	// 数は固定ですが、名前それぞれの意味が強く結びついているので目視にも使えるようなenumにしておいた方がよいかと思います。
	public enum PointDetailEnum
	{
		/// <summary>
		/// WIN is 0, so the point kinds run 0 to 4 in order.
		/// </summary>
		WIN= 0,
		LOSE,
		CONTINUOUS_WIN_CNT,
		RANKING_DIFF,
		FIRST_LOSE_OFFSET,
	};
}
