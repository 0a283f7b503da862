/*
 * Classifies positions on the 6×6 board for placement decisions: corners, non-corner edges, edges
 * whose whole line is still empty, and the cells next to corners. IsEmptyEdge combines IsEdge with
 * reading the board's cells, while the other checks depend only on coordinates and the COLS/ROWS
 * constants.
 */
namespace BraleZo.ReversiD.Battles.Models
{
    using BraleZo.ReversiD.Common;

    public class GameBoardUtils
    {
        /// <summary>
        /// Only the four positions (0,0), (5,0), (0,5) and (5,5) on a 6×6 board return true.
        /// </summary>
        internal static bool IsCorner(int col, int row)
        {
            if (col == 0 && row == 0)
            {
                return true;
            }

            if (col == GameBoardModel.COLS - 1 && row == 0)
            {
                return true;
            }

            if (col == 0 && row == GameBoardModel.ROWS - 1)
            {
                return true;
            }

            if (col == GameBoardModel.COLS - 1 && row == GameBoardModel.ROWS - 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true for border cells only, with corners excluded. Example: (0,2) and (3,5) are
        /// edges, while (0,0) and (2,2) are not.
        /// </summary>
        internal static bool IsEdge(int col, int row)
        {
            if (IsCorner(col, row))
            {
                return false;
            }

            if (col == 0)
            {
                return true;
            }

            if (col == GameBoardModel.COLS - 1)
            {
                return true;
            }

            if (row == 0)
            {
                return true;
            }

            if (row == GameBoardModel.ROWS - 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only for a non-corner edge cell whose entire border line is empty, corners
        /// included. For (0,2) that means all of column 0, rows 0 to 5. A non-corner edge cell sits
        /// on just one border, so only one of the two loops applies.
        /// </summary>
        internal static bool IsEmptyEdge(GameBoardModel gameBoard, int col, int row)
        {
            var isEmptyEdge = IsEdge(col, row);
            if (!isEmptyEdge)
            {
                return isEmptyEdge;
            }

            if (col == 0 || col == GameBoardModel.COLS - 1)
            {
                for (var r = 0; r < GameBoardModel.ROWS; r++)
                {
                    isEmptyEdge = isEmptyEdge && gameBoard[col, r].IsEmpty;
                }
            }

            if (row == 0 || row == GameBoardModel.ROWS - 1)
            {
                for (var c = 0; c < GameBoardModel.COLS; c++)
                {
                    isEmptyEdge = isEmptyEdge && gameBoard[c, row].IsEmpty;
                }
            }

            return isEmptyEdge;
        }

        /// <summary>
        /// Matches the cells touching a corner: (0,1), (1,0) and (1,1) for the top-left corner,
        /// mirrored for the other three. That gives 12 cells on a 6×6 board.
        /// </summary>
        internal static bool IsCornerAround(int col, int row)
        {
            if (col == 0)
            {
                if (row == 1)
                {
                    return true;
                }

                if (row == GameBoardModel.ROWS - 2)
                {
                    return true;
                }
            }
            else if (col == 1)
            {
                if (row == 0)
                {
                    return true;
                }

                if (row == 1)
                {
                    return true;
                }

                if (row == GameBoardModel.ROWS - 1)
                {
                    return true;
                }

                if (row == GameBoardModel.ROWS - 2)
                {
                    return true;
                }
            }
            else if (col == GameBoardModel.COLS - 1)
            {
                if (row == 1)
                {
                    return true;
                }

                if (row == GameBoardModel.ROWS - 2)
                {
                    return true;
                }
            }
            else if (col == GameBoardModel.COLS - 2)
            {
                if (row == 0)
                {
                    return true;
                }

                if (row == 1)
                {
                    return true;
                }

                if (row == GameBoardModel.ROWS - 1)
                {
                    return true;
                }

                if (row == GameBoardModel.ROWS - 2)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
