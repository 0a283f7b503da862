/*
 * Holds the grid of cell views and places each one under the board transform. Initialize must run
 * before any cell is assigned, because the indexer setter throws while the array is null.
 * Highlighting goes through a tracked list: HighlightCells and BlinkCells record the cells they
 * mark, and RevertHighlights clears exactly those. Pieces and charas are routed to a cell by
 * column and row. AllCells walks the grid and skips empty slots.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Models;
using UniLinq;

namespace BraleZo.ReversiD.Views
{
    using UnityEngine;

    public class GameBoardView : MonoBehaviour
    {
        private GameBoardCellView[,] cells;
        
        /// <summary>
        /// Holds the cells marked by the last HighlightCells or BlinkCells call; RevertHighlights
        /// clears this list.
        /// </summary>
        private List<GameBoardCellView> highlits = new List<GameBoardCellView>();

        void Awake()
        {
            // The static Instance points at the most recently awakened board.
            GameBoardView.Instance = this;
            this.gameObject.name = "GameBoardView[" + Time.time + "]";
        }
        
        public static GameBoardView Instance
        {
            get;
            private set;
        }

        public void Initialize(int cols, int rows)
        {
            cells = new GameBoardCellView[cols, rows];
        }
        
        //CellView自体がないかもしれないので…
        public void InitializeCell(int col, int row, Common.Tribe tribe, Common.SpecialCellType special, Common.Region owner, bool isNullCell, bool isCorner)
        {
            // A null cell leaves its slot empty, so the indexer getter returns null there and
            // AllCells skips it.
            if (isNullCell) { return; }
            string name = string.Format("({0},{1})",col, row);
            var pool = Presentations.BattleObjectPool.CellPool;
            GameBoardCellView cell = pool.New();
            cell.Initialize(tribe, name, special, owner, isCorner);
            this[col, row] = cell;
        }

        public void HighlightCells(IEnumerable<GameBoardCellView> cells)
        {
            if (cells == null) { return; }
            // Replaces the tracked list without clearing earlier highlights. Cells from a previous
            // call that are not repeated here keep their highlight and are no longer reverted.
            highlits = cells.ToList();
            highlits.ForEach((cell) => { cell.Highlight(CellHighlight.FLAT); });
        }
        
        public void BlinkCells(IEnumerable<GameBoardCellView> blue, IEnumerable<GameBoardCellView> orange, IEnumerable<GameBoardCellView> red)
        {
            // A cell in more than one list ends with the last colour applied, red over orange over
            // blue, because Highlight replaces a highlight of a different kind.
            highlits = blue.Concat(orange).Concat(red).ToList();
            blue.ToList().ForEach((cell) => { cell.Highlight(CellHighlight.BLINK_BLUE); });
            orange.ToList().ForEach((cell) => { cell.Highlight(CellHighlight.BLINK_ORANGE); });
            red.ToList().ForEach((cell) => { cell.Highlight(CellHighlight.BLINK_RED); });
        }
        
        public void RevertHighlights()
        {
            foreach(GameBoardCellView cell in this.highlits)
            {
                cell.RemoveHighlight();
            }
            this.highlits = new List<GameBoardCellView>();
        }
        
        void OnDestroy()
        {
            this.cells = null;
            this.highlits = null;
            GameObject.Destroy(gameObject);
        }

        public void PutPieceWithChara(ILocation location, GamePiece piece)
        {
            this.PutPieceWithChara(location.Col, location.Row, piece);
        }

        public void PutPieceWithChara(int col, int row, GamePiece piece)
        {
            // Only the piece is placed here; the chara is attached separately through AttachChara.
            this[col, row].Piece = piece;
        }

        public void AttachChara(ILocation location, GameChara chara, SubstanceMode mode)
        {
            // The cell setter applies its fixed placement first, so ValidateRotation runs
            // afterwards and its changes are not overwritten by that setter.
            this.GetCellByLocation(location).Chara = chara;
            chara.ValidateRotation(mode);
        }
        
        public GameBoardCellView this[int col, int row]
        {
            get
            {
                return this.cells[col, row];
            }
            set
            {
                if (this.cells == null)
                {
                    throw new System.Exception("not initialized:" + this.gameObject.name);
                }
                GameBoardCellView currenctView = (this.cells[col, row] = value);
                currenctView.Col = col;
                currenctView.Row = row;
                currenctView.transform.parent = transform;
                // Rows spread along x and columns along z in steps of 3.16, offset by half a step:
                // col 0, row 0 gives (-7.9, 0, -7.9) and col 3, row 3 gives (1.58, 0, 1.58). The
                // vector is then turned 90 degrees about Y.
                Vector3 pos = new Vector3((row - 3) * 3.16f + 1.58f, 0,
                                          (col - 3) * 3.16f + 1.58f);

                currenctView.transform.localPosition = Quaternion.Euler(0, 90 ,0) * pos;
                currenctView.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            }
        }
        
        public GameBoardCellView GetCellByLocation(ILocation location)
        {
            return this[location.Col, location.Row];
        }
        
        public IEnumerable<GameBoardCellView> AllCells
        {
            get
            {
                return new Iterator<GameBoardCellView>(_AllCells());
            }
        }

        private IEnumerator<GameBoardCellView> _AllCells()
        {
            // Yields nothing before Initialize. Otherwise it walks column by column, so a 2 by 2
            // grid yields (0,0), (0,1), (1,0), (1,1), skipping null slots.
            if (this.cells == null) { yield break; }
            GameBoardCellView[,] temp = this.cells;
            int cols = temp.GetLength(0);
            int rows = temp.GetLength(1);
            for (int col = 0; col < cols; col++)
            {
                for (int row = 0; row < rows; row++)
                {
                    GameBoardCellView cell = temp[col, row];
                    if (cell == null) { continue; }
                    yield return cell;
                }
            }
        }
    }
}
