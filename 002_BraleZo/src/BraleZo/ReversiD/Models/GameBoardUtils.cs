/*
 * Classifies positions on the 6x6 board as corners, non-corner border cells, border lines holding
 * no pieces, or cells touching a corner.
 */
namespace BraleZo.ReversiD.Models
{
    public class GameBoardUtils
    {
        /// <summary>
        /// True only for (0,0), (5,0), (0,5) and (5,5).
        /// </summary>
        internal static bool IsCorner(int col, int row)
        {
            if (col == 0 && row == 0) { return true; }
            if (col == GameBoardModel.COLS - 1 && row == 0) { return true; }
            if (col == 0 && row == GameBoardModel.ROWS - 1) { return true; }
            if (col == GameBoardModel.COLS - 1 && row == GameBoardModel.ROWS - 1) { return true; }
            return false;
        }

        /// <summary>
        /// Border cells other than corners, such as (0,3) or (2,5); corners return false.
        /// </summary>
        internal static bool IsEdge(int col, int row)
        {
            if (IsCorner(col, row)) { return false; }
            if (col == 0) { return true; }
            if (col == GameBoardModel.COLS - 1) { return true; }
            if (row == 0) { return true; }
            if (row == GameBoardModel.ROWS - 1) { return true; }
            return false;
        }

        /// <summary>
        /// For a non-corner border cell, true only when every cell on its whole border line,
        /// corners included, is empty; (0,3) checks column 0, rows 0 to 5. A non-corner border cell
        /// lies on one border line only, so just one loop runs, and other cells return false.
        /// </summary>
        internal static bool IsEmptyEdge(GameBoardModel gameBoard, int col, int row)
        {
            bool isEmpty = IsEdge(col, row);
			if (!isEmpty)
			{
				return isEmpty;
			}
			if (col == 0 || col == GameBoardModel.COLS - 1)
			{
				for (int ti = 0; ti < GameBoardModel.ROWS; ti++)
				{
					isEmpty &= gameBoard[col, ti].IsEmpty;
				}
			}
			if (row == 0 || row == GameBoardModel.ROWS - 1)
			{
				for (int ti = 0; ti < GameBoardModel.COLS; ti++)
				{
					isEmpty &= gameBoard[ti, row].IsEmpty;
				}
			}
            return isEmpty;
        }

        /// <summary>
        /// True for exactly the twelve cells that touch a corner orthogonally or diagonally, such
        /// as (0,1), (1,0) and (1,1) around (0,0); corners themselves return false.
        /// </summary>
        internal static bool IsCornerAround(int col, int row)
        {
            if (col == 0)
            {
                if (row == 1) { return true; }
                if (row == GameBoardModel.ROWS - 2) { return true; }
            }
            else if (col == 1)
            {
                if (row == 0) { return true; }
                if (row == 1) { return true; }
                if (row == GameBoardModel.ROWS - 1) { return true; }
                if (row == GameBoardModel.ROWS - 2) { return true; }
            }
            else if (col == GameBoardModel.COLS - 1)
            {
                if (row == 1) { return true; }
                if (row == GameBoardModel.ROWS - 2) { return true; }
            }
            else if (col == GameBoardModel.COLS - 2)
            {
                if (row == 0) { return true; }
                if (row == 1) { return true; }
                if (row == GameBoardModel.ROWS - 1) { return true; }
                if (row == GameBoardModel.ROWS - 2) { return true; }
            }
            return false;
        }

    }
}
