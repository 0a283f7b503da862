using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
	/// <summary>
	/// GridCell 共通インターフェース
	/// </summary>
	public interface IGridCell
	{
		/// <summary>
		/// Settable so cells can be reused and assigned a new position in the grid.
		/// </summary>
		int Index { get; set; }

		Vector2 CellSize { get;}
	}
}
