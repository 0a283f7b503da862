/*
 * Collects the FlipLines found around a Head cell, whose region must be known, and exposes their
 * cells in several views. Flips joins the in-between cells of every line, and AllCells also adds
 * Head first and each line's Tail. GetCell searches that combined list by column and row. Sort
 * uses FlipLineComparer to move lines that hold cards of a given region to the front, and Region
 * follows Head, reporting UNKNOWN until a head is registered.
 */
using BraleZo.ReversiD.Common;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    public class FlipLineList : IFlipLines
    {
        /// <summary>
        /// flipのライン集合
        /// </summary>
        public List<FlipLine> Lines { get; private set; }

        /// <summary>
        /// Indexes straight into Lines, so an out-of-range index throws as List does.
        /// </summary>
        public FlipLine this[int i]
        {
            get { return this.Lines[i]; }
        }

        public FlipLineList()
        {
            this.Lines = new List<FlipLine>();
        }

        public override string ToString()
        {
            string rtn = "FlipLineList[Head:{0},{1} {2}]";
            rtn = string.Format(rtn, this.Head == null ? string.Empty : this.Head.Col.ToString(), this.Head == null ? string.Empty : this.Head.Row.ToString(), this.Head == null ? string.Empty : this.Head.CardID);
            foreach(var line in this.Lines)
            {
                rtn += line;
            }
            return rtn;
        }

        /// <summary>
        /// 最初のcell
        /// </summary>
        public ICell Head { get; private set; }

        /// <summary>
        /// 最初のcellを登録
        /// </summary>
        public void RegisterHead(ICell head)
        {
            // Rejecting UNKNOWN means that once a head is set, Region reports that head's known
            // region.
            if(head.Region == Common.Region.UNKNOWN)
            {
                throw new System.Exception("can't register the head since the region is unknown.");
            }
            this.Head = head;
        }

        /// <summary>
        /// Yields null for any line that has no Tail.
        /// </summary>
        public IEnumerable<ICell> Tails { get { return Lines.Select(line => line.Tail); } }

        /// <summary>
        /// 管理対象の基礎領域取得
        /// </summary>
        public Region Region { get { return Head == null ? Region.UNKNOWN : Head.Region; } }

        /// <summary>
        /// Lineがなく空であるかどうか
        /// </summary>
        public bool IsEmpty { get { return this.Lines.Count == 0; } }
        /// <summary>
        /// This list always reports false.
        /// </summary>
        public bool HasTrap { get { return false; } }

        /// <summary>
        /// 要素を先頭に追加
        /// </summary>
        /// <param name="line"></param>
        public void Insert(FlipLine line)
        {
            this.Lines.Insert(0, line);
        }

        public void Add(FlipLine line)
        {
            this.Lines.Add(line);
        }

        /// <summary>
        /// 列挙子を取得
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            return (IEnumerator)Lines.GetEnumerator();
        }

        /// <summary>
        /// 指定の領域のカードが含まれているlineを前に持ってくる
        /// </summary>
        /// <param name="region">Region.</param>
        public void Sort(Region region)
        {
            if(this.Lines == null) { return; }
            // A single line needs no reordering, and an empty list returns at the shouldSort check
            // below.
            if(this.Lines.Count == 1) { return; }

            bool shouldSort = false;
            foreach(var line in this.Lines)
            {
                // Once a matching line is found the flag stays true, so the rest of the loop only
                // skips.
                if (shouldSort) { continue; }

                shouldSort = line.ContainesFigure(region);
            }

            if (!shouldSort) { return; }

            // List.Sort is not stable, so lines that compare equal may change their relative
            // order.
            this.Lines.Sort(new FlipLineComparer(region));
        }

        public List<ICell> Flips
        {
            get
            {
                // Head and the Tails are left out; cells come in line order, then cell order
                // within each line.
                var rtn = new List<ICell>();
                foreach (var line in this.Lines)
                {
                    rtn.AddRange(line.Cells);
                }
                return rtn;
            }
        }

        public List<ICell> AllCells
        {
            get
            {
                var rtn = new List<ICell>();
                if (this.Head != null) { rtn.Add(this.Head); }
                foreach (var line in this.Lines)
                {
                    rtn.AddRange(line.AllCells);
                }
                return rtn;
            }
        }

        public ICell GetCell(int col, int row)
        {
            // Returns the first cell at that position in AllCells order (Head, then each line with
            // its Tail), or null when none matches.
            return this.AllCells.FirstOrDefault((ICell cell) => { return cell.Col == col && cell.Row == row; });
        }
    }

    /// <summary>
    /// TileCell.Region に二連せん抜き時のライン優先順を定義する
    /// </summary>
    class FlipLineComparer : IComparer<FlipLine>
    {
        Region region;
        public FlipLineComparer(Region region)
        {
            this.region = region;
        }

        /// <summary>
        /// Lines holding the region's cards come first. When both lines match, or neither does, this
        /// returns 0.
        /// </summary>
        public int Compare(FlipLine a, FlipLine b)
        {
            var aAct = a.ContainesFigure(region);
            var bAct = b.ContainesFigure(region);

            if (aAct && !bAct)
            {
                return -1;
            }
            else if (bAct && !aAct)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
    }
}
