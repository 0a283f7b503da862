/*
 * Groups the cells found along one step direction on the board. Cells holds the in-between cells
 * in order, filled through Add or through Insert at the front, and Tail holds the end cell
 * separately. The constructor clamps the step to -1, 0 or 1 on each axis and derives a world
 * direction vector from it. IsEmpty, Contains and ContainesFigure look only at Cells, while
 * AllCells also appends Tail.
 */
using BraleZo.ReversiD.Common;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    public class FlipLine
    {
        public List<ICell> Cells { get; internal set; }

        Vector3 direction = Vector3.zero;

        public FlipLine(int dx = 0, int dy = 0)
        {
            this.Cells = new List<ICell>();
            // Clamping means, e.g., that FlipLine(3, -5) keeps Dx 1 and Dy -1.
            if(dx < -1) {
                dx = -1;
            }
            else if (dx > 1) {
                dx = 1;
            }
            if(dy < -1) {
                dy = -1;
            } else if(dy > 1) {
                dy = 1;
            }
            this.Dx = dx;
            this.Dy = dy;
            // Board dy maps to negative world z with y fixed at 0, so a step of (1, 1) becomes (1,
            // 0, -1).
            this.direction = new Vector3(dx, 0, -dy);
        }

        public override string ToString()
        {
            string rtn = string.Empty;

            return rtn;
        }

        /// <summary>
        /// 指定の領域のカードが含まれているかどうか
        /// </summary>
        /// <returns><c>true</c>, if figure was containesed, <c>false</c> otherwise.</returns>
        /// <param name="region">Region.</param>
        public bool ContainesFigure(Region region)
        {
            foreach (var cell in this.Cells)
            {
                // Only Cells are checked, not Tail; a cell counts when it is in the region and its
                // CardID is neither null nor empty.
                if (cell.Region == region && cell.CardID != null && cell.CardID != string.Empty)
                {
                    return true;
                }
            }
            return false;
        }

        public IEnumerator GetEnumerator()
        {
            return (IEnumerator)Cells.GetEnumerator();
        }

        /// <summary>
        /// Cell,cardが存在していないかどうか
        /// </summary>
        public bool IsEmpty { get { return Cells.Count == 0; } }

        /// <summary>
        /// Cellの追加関数
        /// </summary>
        /// <param name="cell">Cell.</param>
        public void Add(ICell cell)
        {
            this.Cells.Add(cell);
        }

        /// <summary>
        /// cellの追加(関数(頭から))
        /// </summary>
        public void Insert(ICell cell)
        {
            this.Cells.Insert(0, cell);
        }

        /// <summary>
        /// 方向ベクター
        /// </summary>
        public Vector3 Direction
        {
            // Diagonal steps have length about 1.414 and are scaled down to length 1, e.g. (1, 0,
            // -1) becomes about (0.707, 0, -0.707); axis steps and the zero vector pass unchanged.
            get { return Vector3.ClampMagnitude(direction, 1); }
        }

        /// <summary>
        /// 最後のcell
        /// </summary>
        public ICell Tail { get; set; }

        /// <summary>
        /// 全てのcellを返す(最後も含む)
        /// </summary>
        public List<ICell> AllCells
        {
            get
            {
                // Builds a new list on each call; Tail goes last and is left out when null.
                var rtn = new List<ICell>(Cells);
                if(this.Tail != null) { rtn.Add(this.Tail); }
                return rtn;
            }
        }

        /// <summary>
        /// 指定のcellが含まれているかどうか
        /// </summary>
        /// <param name="cell">Cell.</param>
        public bool Contains(ICell cell)
        {
            // Tail is not part of this check.
            return this.Cells.Contains(cell);
        }

        public int Dx { get; private set; }
        public int Dy { get; private set; }
    }
}
