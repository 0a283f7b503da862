/*
 * A MonoBehaviour that lays out pooled GameBoardCellView objects on a grid and tracks which of
 * them are highlighted. Initialize must create the array before InitializeCell or the indexer
 * setter place any cell. The setter records each cell's column and row and positions it under the
 * board. Null cells are never filled, so lookups on them return null and AllCells skips them.
 * Highlight calls record the affected cells so RevertHighlights can clear them together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Battles.Presentations;
using SkillType = BraleZo.ReversiD.Common.SkillType;
using Region = BraleZo.ReversiD.Common.Region;


namespace BraleZo.ReversiD.Battles.Views
{
    /// <summary>
    /// ゲーム盤をコンポジットしているクラス。64個のセルを含む。
    /// 8X8の座標を持ち、セルの管理は行わない。
    /// </summary>
    public class GameBoardView : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so it refers to the most recently awakened board.
        /// </summary>
        public static GameBoardView Instance { get; private set; }
        /// <summary>
        /// 8X8の配列で盤面のセルの状態を保持。添字はSubGameBoardと同じ[col][row]
        /// </summary>
        private GameBoardCellView[,] cells;
        
        /// <summary>
        /// Cells touched by the last HighlightCells or BlinkCells call; each such call replaces
        /// this list.
        /// </summary>
        private List<GameBoardCellView> highlits = new List<GameBoardCellView>();

        void Awake()
        {
            GameBoardView.Instance = this;
            gameObject.name = "GameBoardView[" + Time.time + "]";
        }

        /// <summary>
        /// Must run before any cell is placed, because the indexer setter throws while the array is
        /// null.
        /// </summary>
        public void Initialize(int cols, int rows)
        {
            cells = new GameBoardCellView[cols, rows];
        }

        public void InitializeCell(int col, int row, Tribe tribe, SpecialCellType special, Region owner, bool isNullCell, bool isCorner )
        {
            // Null cells stay null in the array and take nothing from the pool.
            if (isNullCell)
            {
                return; // ぬる
            }

            var cellName = string.Format("({0},{1})", col, row);
            // Taken from the shared cell pool; the cell's Initialize resets it before applying the
            // attributes.
            GameBoardCellView gcv = BattleObjectPool.CellPool.New();
            gcv.Initialize(tribe, cellName, special, owner, isCorner);
            this[col, row] = gcv;
        }

        public void HighlightCells(IEnumerable<GameBoardCellView> cells)
        {
            // A null sequence is ignored and the previous list is kept.
            if (cells == null)
            {
                return;
            }
            highlits = cells.ToList();
            highlits.ForEach(cell => cell.Highlight(CellHighlight.FLAT));
        }

        public void BlinkCells(IEnumerable<GameBoardCellView> blue, IEnumerable<GameBoardCellView> orange, IEnumerable<GameBoardCellView> red)
        {
            // All three sequences must be non-null, since Concat throws on null. A cell listed in
            // more than one sequence ends with the colour applied last, in the order blue, orange,
            // then red.
            highlits = blue.Concat(orange).Concat(red).ToList();
            blue.ToList().ForEach(cell => cell.Highlight(CellHighlight.BLINK_BLUE));
            orange.ToList().ForEach(cell => cell.Highlight(CellHighlight.BLINK_ORANGE));
            red.ToList().ForEach(cell => cell.Highlight(CellHighlight.BLINK_RED));
        }

        public void RevertHighlights()
        {
            // Cells stay on the board; only their highlight objects are destroyed.
            foreach (var cell in highlits)
            {
                cell.RemoveHighlight();
            }
            highlits = new List<GameBoardCellView>();
        }
        
        private void OnDestroy()
        {
            cells = null;
            highlits = null;
            GameObject.Destroy(this.gameObject);
        }

        public void PutPieceWithChara(ILocation location, GamePiece piece)
        {
            PutPieceWithChara(location.Col, location.Row, piece);
        }
        
        /// <summary>
        /// Throws through the Piece setter when the cell already holds a piece.
        /// </summary>
        public void PutPieceWithChara(int col, int row, GamePiece piece)
        {
            this[col, row].Piece = piece;
        }
        /// <summary>
        /// The location must hold a cell. The character is parented first and its rotation is then
        /// adjusted for the mode.
        /// </summary>
        public void AttachChara(ILocation location, GameChara chara, SubstanceMode mode)
        {
            GetCellByLocation(location).Chara = chara;
            chara.ValidateRotation(mode);
        }

        public GameBoardCellView this[int col, int row]
        {
            // Returns null for null cells and for positions never filled.
            get
            {
                return cells[col, row];
            }
            set
            {
                if (cells == null)
                {
                    throw new Exception("not initialized:" + gameObject.name);
                }
                cells[col, row] = value;
                var cell = value;
                cell.Col = col;
                cell.Row = row;

                cell.transform.parent = this.transform;
                const float size = 3.16f;
                // Row drives x and column drives z, and then the 90 degree turn about Y maps (x,
                // 0, z) to (z, 0, -x). Example: col 3, row 3 gives (1.58, 0, 1.58), which becomes
                // (1.58, 0, -1.58); col 0, row 3 gives (1.58, 0, -7.9), which becomes (-7.9, 0,
                // -1.58).
                var localPosition = new Vector3((row - 3)*size + size/2f, 0f, (col - 3)*size + size/2f);
                cell.transform.localPosition = Quaternion.Euler(0f, 90f, 0f) * localPosition;
                cell.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
            }
        }

        public GameBoardCellView GetCellByLocation(ILocation location)
        {
            return this[location.Col, location.Row];
        }

        public IEnumerable<GameBoardCellView> AllCells { get { return new Iterator<GameBoardCellView>(_AllCells()); } }
        /// <summary>
        /// Walks columns in the outer loop and rows in the inner one, skipping null cells, and
        /// yields nothing before Initialize. As an iterator method it reads the array lazily while
        /// being enumerated.
        /// </summary>
        private IEnumerator<GameBoardCellView> _AllCells()
        {
            if (cells == null)
            {
                yield break;
            }
            for (var col = 0; col < cells.GetLength(0); col++ )
            {
                for (var row = 0; row < cells.GetLength(1); row++)
                {
                    var cell = cells[col, row];
                    if (cell == null) {
                        continue;
                    }
                    yield return cell;
                }
            }
        }
    }
}
