/*
 * Models a 6x6 reversi board of cell models, and computes, applies and announces piece placements.
 * Board layouts are parsed from JSON into a static dictionary keyed by id and shared by every
 * instance, so an InitializeBoardsWithJSON overload must run before Initialize(string) or
 * PresetCharacterIndexes. Initialize builds default cells, overlays each cell's type, owner,
 * corner flag and preset index from the layout, then raises GameBoardInitHandler with the cells
 * grouped per row. A move runs PutPiece, then TestPuttingPiece, which collects the opposing runs
 * to flip in eight directions, then Update, which turns every collected cell to the mover's
 * region. Cells are enumerated column by column for serialization, cloning and equality.
 */
using GameBoardHelpers;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using Newtonsoft.Json;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace BraleZo.ReversiD.Models
{

    public class GameBoardModel : IBoard
    {
        #region Constant
        /// <summary>
        /// Both dimensions are fixed at 6; the cell array, range checks and layout flattening size
        /// themselves from these values.
        /// </summary>
        public static readonly int COLS = 6;  // ロジック側で利用するカラム数
        public static readonly int ROWS = 6;   // ロジック側で利用するロウ数
        /// <summary>
        /// Layouts by board id, each a COLS by ROWS grid indexed [col, row]; null until an
        /// InitializeBoardsWithJSON overload succeeds, and replaced wholesale by each later
        /// successful call.
        /// </summary>
        static Dictionary<string, JSONNode[,]> boardDefinition = null;
        #endregion

        #region MemberVariable
        /// <summary>
        /// Indexed [col, row]; null after the parameterless constructor until CreateEmptyCells,
        /// Initialize or Clone fills it, and while null AllCells yields nothing and ToString prints
        /// a notice.
        /// </summary>
        GameBoardCellModel[,] _cell;
        #endregion

        #region Constructor
        public GameBoardModel()
        {
        }

        /// <summary>
        /// Used by Json.NET to rebuild a board from its serialized AllCells; each cell goes to its
        /// own Col and Row, so input order does not matter and a later duplicate overwrites an
        /// earlier one. A cell that is not a GameBoardCellModel becomes a null slot, unmatched
        /// slots stay null, and coordinates outside the grid raise IndexOutOfRangeException because
        /// the setter skips CheckRange.
        /// </summary>
        [JsonConstructor]
        public GameBoardModel(IEnumerable<ICell> allCells)
        {
            this._cell = new GameBoardCellModel[COLS, ROWS];
            allCells.ToList().ForEach(c => this[c.Col, c.Row] = c as GameBoardCellModel);
        }

        /// <summary>
        /// Builds the board straight from a layout grid without the static dictionary; no handler
        /// can be attached yet, so the init event raised inside reaches no one.
        /// </summary>
        public GameBoardModel(JSONNode[,] def)
        {
            this.Initialize(def);
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised at the end of Initialize and by BroadcastBoardInitEvent; the args list the cells
        /// to redraw.
        /// </summary>
        public event EventHandler<GameBoardInitEventArgs> GameBoardInitHandler;
        #endregion

        #region Serialize
        #region static
        /// <summary>
        /// Parses text whose root children are board entries; null or empty text only logs a
        /// warning and keeps any earlier definitions.
        /// </summary>
        public static void InitializeBoardsWithJSON(string jsonStr)
        {
            if (string.IsNullOrEmpty(jsonStr))
            {
                Debug.LogWarning("jsonStr is null.");
                return;
            }

            JSONNode root = JSONNode.Parse(jsonStr);
            List<JSONNode> jsonList = root.Childs.ToList();
            boardDefinition = Convert2Dictionary(jsonList);
        }

        /// <summary>
        /// Same as the string overload for entries already parsed; a null or empty list keeps the
        /// earlier definitions.
        /// </summary>
        public static void InitializeBoardsWithJSON(List<JSONNode> jsonList)
        {
            if (jsonList == null || jsonList.Count == 0)
            {
                Debug.LogWarning("jsonList is null.");
                return;
            }
            boardDefinition = Convert2Dictionary(jsonList);
        }

        /// <summary>
        /// The node must be a JSON array of board entries; its children become the definitions.
        /// </summary>
        public static void InitializeBoardsWithJSON(JSONNode jsonStr)
        {
            if (jsonStr == null)
            {
                Debug.LogWarning("jsonStr is null.");
                return;
            }
            boardDefinition = Convert2Dictionary(jsonStr.AsArray.Childs.ToList());
        }

        /// <summary>
        /// Keys each entry by its "id" string and flattens its "board" array into a grid; two
        /// entries with the same id make ToDictionary throw ArgumentException before the static
        /// field is assigned, so the old dictionary stays.
        /// </summary>
        static Dictionary<string, JSONNode[,]> Convert2Dictionary(IEnumerable<JSONNode> jsonList)
        {
            return jsonList.ToDictionary(node => node["id"].Value, node => ToArray2D(node["board"].AsArray.Childs.ToList()));
        }

        /// <summary>
        /// Lays a flat list out row by row: item i goes to column i % COLS and row i / COLS, so
        /// item 8 lands at [2, 1]. A list shorter than 36 leaves the trailing slots null, which
        /// Initialize treats as missing entries.
        /// </summary>
        static JSONNode[,] ToArray2D(List<JSONNode> list)
        {
            int index = 0;
            JSONNode[,] a2d = new JSONNode[COLS, ROWS];
            list.ForEach(node =>
			{
                a2d[index % COLS, index++ / COLS] = node;
            });
            return a2d;
        }

        /// <summary>
        /// Prints the grid row by row with tab-separated cell texts, appending a running number to
        /// each cell holding a card, then lists those cards under the same numbers; each card must
        /// be an ImmutableCardModel or the cast throws InvalidCastException.
        /// </summary>
        public override string ToString()
        {
            if (this._cell == null)
            {
                return "  !!!! GameBoardModel not yet build. !!!!";
            }

            List<ICard> cards = new List<ICard>();
            string debug = "\n---\t|---\t|---\t|---\t|---\t|---\t\n";
            for (int row = 0; row < GameBoardModel.ROWS; row++)
            {
                for (int col = 0; col < GameBoardModel.COLS; col++)
                {
                    GameBoardCellModel cell = _cell[col, row];
                    string cellText = cell.ToDebugString();

                    if (cell.HasCard == true)
                    {
                        cards.Add(cell.Card);
                        cellText += cards.Count.ToString();
                    }
                    debug += (col != 0 ? "|" : string.Empty) + cellText + "\t";
                }
                debug += "\n";
            }

            if (cards.Count > 0)
            {
                debug += "\n";
                for (int i = 0, c = cards.Count; i < c; i++)
                {
                    ImmutableCardModel card = (ImmutableCardModel)cards[i];
                    string info = string.Format("{0}. {1} {2} skill:{3} combo:{4}\n", i + 1, card.UqId, card.Name_JP, card.SkillName_Primary, card.SkillName_Secondary);
                    debug += info;
                }
            }
            return debug;
        }

        /// <summary>
        /// Copies the grid by calling each cell's Clone into the same slot; the copy is a new
        /// instance, so it starts with no event subscribers.
        /// </summary>
        internal GameBoardModel Clone()
        {
            GameBoardModel result = new GameBoardModel();
            result._cell = new GameBoardCellModel[COLS, ROWS];

            IEnumerator<ICell> enumerator = this.AllCells.GetEnumerator();
            while (enumerator.MoveNext() == true)
            {
                ICell cell = enumerator.Current;
                result._cell[cell.Col, cell.Row] = ((GameBoardCellModel)cell).Clone();
            }
            return result;
        }

        /// <summary>
        /// Lets each occupied cell rebind its card against the given card collection; empty cells
        /// are skipped.
        /// </summary>
        public void FixReference(IEnumerable<ICard> allCards)
        {
            this.FilledCells.ToList().ForEach(cell => cell.FixReference(allCards));
        }
        #endregion

        #region recover
        /// <summary>
        /// Re-announces the whole board as one line with direction (0, 0) holding every cell in
        /// column-major order, unlike Initialize, which sends one line per row.
        /// </summary>
        public void BroadcastBoardInitEvent()
        {
            FlipLineList fll = new FlipLineList();
            FlipLine fl = new FlipLine(0, 0);
            fll.Add(fl);

            this.AllCells.ToList().ForEach(fl.Add);
            
            DiagnosticUtils.SetPoint(DiagnosticCode.CASE03, this.AllCells.Count() > 0);

            this.BroadcastBoardInitEvent(fll);
        }

        /// <summary>
        /// Raises the event only when a handler is attached; otherwise the list is dropped.
        /// </summary>
        public void BroadcastBoardInitEvent(FlipLineList updatedList)
        {
            if(this.GameBoardInitHandler != null)
            {
                DiagnosticUtils.SetPoint(DiagnosticCode.CASE04, true);
                this.GameBoardInitHandler(this, new GameBoardInitEventArgs(updatedList));
            }
        }
        #endregion
        #endregion

        #region Initialize
        /// <summary>
        /// Resets diagnostics, then loads the layout registered under boardID; an unknown id falls
        /// back to layout "0", and unloaded definitions throw.
        /// </summary>
        public void Initialize(string boardID)
        {
            DiagnosticUtils.Initialize();
            this.Initialize(this.GetBoardDef(boardID));
        }

        /// <summary>
        /// Starts from default cells so anything the layout omits keeps its default, then applies
        /// each entry and collects every cell into one FlipLine per row for the init event raised
        /// at the end.
        /// </summary>
        void Initialize(JSONNode[,] def)
        {
            DiagnosticUtils.SetPoint(DiagnosticCode.CASE01, true);
            this.CreateEmptyCells();

            FlipLineList allCell = new FlipLineList();
            for (int row = 0; row < def.GetLength(0); row++)
            {
                FlipLine fl = new FlipLine(0, 0);
                allCell.Add(fl);

                for (int col = 0; col < def.GetLength(1); col++)
                {
                    JSONNode tmp = def[col, row];
                    DiagnosticUtils.SetPoint(DiagnosticCode.CASE02, tmp != null, true);

                    // A missing entry logs an error and is filled from the top-left entry instead.
                    if (tmp == null)
                    {
                        Debug.LogError(string.Format("the board def {0},{1} not found", col, row));
                        tmp = def[0, 0];
                    }

                    string value;
                    // An unlisted type leaves the default cell as it is. For "hole" the slot gets
                    // a NullGameBoardCellModel, and the owner, corner and preset values below are
                    // then written to that replacement.
                    switch (tmp["type"].Value)
                    {
                        case "hole":
                            this._cell[col, row] = new NullGameBoardCellModel(col, row);
                            break;
                        case "normal":
                            value = tmp["value"].Value;
                            this[col, row].Region = BattleUtils.SymbolToRegion(value);
                            break;
                        case "power":
                            this[col, row].TribeBonus = BattleUtils.SymbolToTribe(tmp["target"].Value);
                            break;
                        case "heal":
                            this[col, row].SpecialCellType = SpecialCellType.HEAL;
                            break;
                        case "thorn":
                            this[col, row].SpecialCellType = SpecialCellType.DMG_A;
                            break;
                        case "damage":
                            this[col, row].SpecialCellType = SpecialCellType.DMG_B;
                            break;
                        case "orange_q":
                            this[col, row].SpecialCellType = SpecialCellType.QUESTION;
                            break;
                    }

                    // Any owner other than "black" or "white" falls to Region.BOTH.
                    switch (tmp["owner"].Value)
                    {
                        case "black":
                            this[col, row].SpecialCellOwner = Region.BLACK;
                            break;
                        case "white":
                            this[col, row].SpecialCellOwner = Region.WHITE;
                            break;
                        default:
                            this[col, row].SpecialCellOwner = Region.BOTH;
                            break;
                    }

                    this[col, row].IsCorner = tmp["kado"].AsBool;
                    // The index is read as a float and truncated toward zero, so 2.7 becomes 2;
                    // PresetCharacterIndexes and HasPresetCharacterIndexes treat 0 as no preset.
                    this[col, row].PresetCharacterIndex = (int)tmp["chara_index"].AsFloat;
                    fl.Add(this[col, row]);
                }
            }
            this.BroadcastBoardInitEvent(allCell);
        }

        /// <summary>
        /// Reads a stored layout without touching this board and returns its non-zero chara_index
        /// values in row-major order with duplicates kept; an unknown id uses layout "0".
        /// </summary>
        public int[] PresetCharacterIndexes(string boardId)
        {
            JSONNode[,] def = this.GetBoardDef(boardId);
            List<int> result = new List<int>();
            if(def != null)
            {
                for(int row = 0; row < def.GetLength(0); row++)
                {
                    for(int col = 0; col < def.GetLength(1); col++)
                    {
                        int tmp = (int)def[col, row]["chara_index"].AsFloat;
                        if(tmp != 0)
                        {
                            result.Add(tmp);
                        }
                    }
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Replaces the whole grid with default cells whose region, tribe and special type are
        /// UNKNOWN and whose owner is BOTH; region UNKNOWN is what EmptyCells later treats as
        /// empty.
        /// </summary>
        public void CreateEmptyCells()
        {
            this._cell = new GameBoardCellModel[COLS, ROWS];
            for (int row = 0; row < GameBoardModel.ROWS; row++)
            {
                for (int col = 0; col < GameBoardModel.COLS; col++)
                {
                    this._cell[col, row] = new GameBoardCellModel(Region.UNKNOWN, col, row, Tribe.UNKNOWN, null, false, SpecialCellType.UNKNOWN, Region.BOTH, 0);
                }
            }
        }

        /// <summary>
        /// Throws if no definitions are loaded; an unknown id logs an error and returns layout "0",
        /// and if that key is absent too the dictionary throws KeyNotFoundException. A null id
        /// makes ContainsKey throw ArgumentNullException.
        /// </summary>
        JSONNode[,] GetBoardDef(string boardID)
        {
            DiagnosticUtils.SetPoint(DiagnosticCode.CASE08, !string.IsNullOrEmpty(boardID));
            DiagnosticUtils.SetPoint(DiagnosticCode.CASE00, boardDefinition != null);
            if (boardDefinition == null)
            {
                throw new Exception("the board definition is null.");
            }

            DiagnosticUtils.SetPoint(DiagnosticCode.CASE07, boardDefinition.ContainsKey(boardID));
            if (!boardDefinition.ContainsKey(boardID))
            {
                Debug.LogError(string.Format("the board definition which id's {0} is undefined.", boardID));
                return boardDefinition["0"];
            }

            return boardDefinition[boardID];
        }
        #endregion

        #region GetCell
        /// <summary>
        /// Excluded from serialization so only AllCells is written, matching the JSON constructor's
        /// parameter.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<ICell> FilledCells
        {
            get
            {
                return this.AllCells.Where(c => c.IsEmpty == false);
            }
        }

        /// <summary>
        /// Enumerates every slot column by column, (0,0), (0,1) up to (0,5), then (1,0), and yields
        /// nothing when the grid was never built.
        /// </summary>
        public IEnumerable<ICell> AllCells
        {
            get
            {
                return new Iterator<ICell>(this._AllCells());
            }
        }

        IEnumerator<ICell> _AllCells()
        {
            if (this._cell != null)
            {
                GameBoardCellModel[,] len = _cell;
                int gLength_cell = len.GetLength(0);
                int gLength_cell_ = len.GetLength(1);
                for (int col = 0; col < gLength_cell; col++)
                {
                    for (int row = 0; row < gLength_cell_; row++)
                    {
                        GameBoardCellModel current = len[col, row];
                        yield return current;
                    }
                }
            }
            yield break;
        }

        /// <summary>
        /// True for 0 &lt;= col &lt; COLS and 0 &lt;= row &lt; ROWS; for example (5, 5) passes and
        /// (6, 0) fails.
        /// </summary>
        public static bool CheckRange(int col, int row)
        {
            return !(col < 0 || row < 0 || col >= GameBoardModel.COLS || row >= GameBoardModel.ROWS);
        }

        /// <summary>
        /// The getter throws GameBoardOverRangeException outside the grid; the setter writes
        /// straight to the array, so bad indices there raise IndexOutOfRangeException instead.
        /// </summary>
        public GameBoardCellModel this[int col, int row]
        {
            get
            {
                if (!CheckRange(col, row))
                {
                    throw new GameBoardOverRangeException(col + "," + row + " is out of range.");
                }
                return this._cell[col, row];
            }
            set
            {
                this._cell[col, row] = value;
            }
        }

        public ICell GetCellByLocation(ILocation location)
        {
            return this[location.Col, location.Row];
        }

        /// <summary>
        /// Builds the full list of legal cells only to test whether it has any entry.
        /// </summary>
        public bool HasPuttableCell(Region region)
        {
            return this.PuttableCells(region).Count > 0;
        }
        
        /// <summary>
        /// A cell is legal when it is empty, not a hole, and a piece there would flip at least one
        /// line.
        /// </summary>
        public List<ICell> PuttableCells(Region region)
        {
            List<ICell> result = new List<ICell>();
            foreach (ICell cell in this.EmptyCells)
            {
                if (!this.TestPuttingPiece(region, cell.Col, cell.Row).IsEmpty)
                {
                    result.Add(cell);
                }
            }
            return result;
        }

		/// <summary>
		/// Checks the current cells, unlike PresetCharacterIndexes, which reads a stored layout.
		/// </summary>
		public bool HasPresetCharacterIndexes
		{
			get
			{
                return this.AllCells.ToList().Any(x => x.PresetCharacterIndex != 0);
			}
		}
        #endregion

        #region GetCard
        /// <summary>
        /// Cells with region UNKNOWN, minus hole cells, which can never take a piece.
        /// </summary>
        List<ICell> EmptyCells
        {
            get
            {
                var tmp = GetRegionCells(Region.UNKNOWN);
                tmp = tmp.Where(cell => (cell is NullGameBoardCellModel) == false).ToList();
                return tmp;
            }
        }

        /// <summary>
        /// Scans in column-major order, so the result lists cells column by column.
        /// </summary>
        public List<ICell> GetRegionCells(Region region)
        {
            List<ICell> result = new List<ICell>();
            foreach (ICell cell in this.AllCells)
            {
                if (cell.Region == region)
                {
                    result.Add(cell);
                }
            }
            return result;
        }

        /// <summary>
        /// True when the region that BattleUtils.InvertRegion gives for the argument has no cells
        /// left.
        /// </summary>
        public bool CompleteOccupation(Region region)
        {
            region = BattleUtils.InvertRegion(region);
            return GetRegionCells(region).Count == 0;
        }
        #endregion

        /// <summary>
        /// Counts how many of the up to eight neighbours hold a card, belong to targetRegion and
        /// have targetTribe; off-board neighbours are skipped, so a corner checks only three and
        /// the result ranges from 0 to 8.
        /// </summary>
        public int DetectAroundCellWithCondition(ILocation location, Region targetRegion, Tribe targetTribe)
        {
            int col = location.Col;
            int row = location.Row;
            int overlap = 0;
            int[][] detector =
            {
                new int[]{ -1, -1},
                new int[]{  0, -1},
                new int[]{  1, -1},
                new int[]{ -1,  0},
                new int[]{  1,  0},
                new int[]{ -1,  1},
                new int[]{  0,  1},
                new int[]{  1,  1}
            };
            foreach (int[] vector in detector)
            {
                int tmpCol = col + vector[0];
                int tmpRow = row + vector[1];

                if (tmpCol < 0 || tmpCol > GameBoardModel.COLS - 1 || tmpRow < 0 || tmpRow > GameBoardModel.ROWS - 1)
                {
                    continue;
                }

	            GameBoardCellModel tmpCell = this[tmpCol, tmpRow];
                string cardId = tmpCell.CardID;

                // A null card id marks a neighbour without a card.
                if (cardId == null)
                {
                    continue;
                }

                if (tmpCell.Region != targetRegion)
                {
                    continue;
                }

                if (tmpCell.CardTribe == targetTribe)
                {
                    overlap++;
                }
            }
            return overlap;
        }

        /// <summary>
        /// Puts the piece.
        /// 引数にオフボードのセルを指定した場合は例外。
        /// </summary>
        /// <returns>The piece.</returns>
        /// <param name="region">Region.</param>
        /// <param name="col">Col.</param>
        /// <param name="row">Row.</param>
        public IFlipLines PutPiece(Region region, ICard card, int col, int row)
        {
            // Holes and occupied cells are rejected before any flips are computed, so each of
            // these exceptions leaves the board unchanged.
            GameBoardCellModel cell = this[col, row];
			if (cell is NullGameBoardCellModel)
			{
                throw new GameBoardUnavailableCellException(string.Format("{0},{1} is NullCell.", col, row));
			}
			if (cell.Region != Region.UNKNOWN)
			{
                throw new GameBoardUnavailableCellException(string.Format("{0},{1} is not empty.", col, row));
			}

	        IFlipLines diff = this.TestPuttingPiece(region, col, row);

            if (diff.IsEmpty)
            {
                string debug = "{0},{1}  is invalid location.\n{2}\n{3}";
                throw new GameBoardUnavailableCellException( string.Format (debug, col, row, card, this) );
            }

            // Only after the test succeeds does the placed cell take the region and become the
            // head of the returned lines, carrying the card; Update then turns every collected
            // cell to the mover.
            cell.Region = region;
            diff.RegisterHead(cell);
            diff.Head.RegisterCard(card);
            this.Update(diff, region);
            return diff;
        }

        /// <summary>
        /// Looks only at the neighbours and beyond, not at whether (col, row) itself is empty, so
        /// callers check that; a hole returns an empty list, and the board is never changed here.
        /// </summary>
        public IFlipLines TestPuttingPiece(Region region, int col, int row)
        {
            if (this[col, row] is NullGameBoardCellModel)
            {
                return new FlipLineList();
            }

            int[][] vectors = new int[8][];
            vectors[0] = new int[]{ -1, -1 };
            vectors[1] = new int[]{  0, -1 };
            vectors[2] = new int[]{  1, -1 };
            vectors[3] = new int[]{ -1,  0 };
            vectors[4] = new int[]{  1,  0 };
            vectors[5] = new int[]{ -1,  1 };
            vectors[6] = new int[]{  0,  1 };
            vectors[7] = new int[]{  1,  1 };

            Region myRegion = region;
            Region opRegion = BattleUtils.InvertRegion(region);
            FlipLineList diff = new FlipLineList();

            // From the neighbour in each direction, opposing cells are gathered until a cell of
            // the mover's own region closes the run, which is kept with that cell as tail.
            // Example: BLACK at (2,2) with WHITE at (3,2) and (4,2) and BLACK at (5,2) keeps a
            // (1,0) line of (3,2) and (4,2). A run that hits the edge, an empty cell or any other
            // region is discarded.
            foreach (int[] vector in vectors)
            {
                int vCol = vector [0];
                int vRow = vector [1];

                int tmpCol = col;
                int tmpRow = row;
                tmpCol += vCol;
                tmpRow += vRow;

                if (tmpCol < 0 || tmpCol > GameBoardModel.COLS - 1 || tmpRow < 0 || tmpRow > GameBoardModel.ROWS - 1)
                {
                    continue;
                }

                int keepGoingFlag = 0;
                GameBoardCellModel tmpCell = this[tmpCol, tmpRow];

                FlipLine fline = new FlipLine(vCol, vRow);
                while (tmpCell != null && tmpCell.Region == opRegion)
                {
                    fline.Add(tmpCell);
                    tmpCol += vCol;
                    tmpRow += vRow;

                    if (tmpCol < 0 || tmpCol > GameBoardModel.COLS - 1 || tmpRow < 0 || tmpRow > GameBoardModel.ROWS - 1)
                    {
                        break;
                    }

                    tmpCell = this[tmpCol, tmpRow];

					if (keepGoingFlag++ > 100)
					{
						throw new Exception ("ooo");
					}

                    if (tmpCell != null && tmpCell.Region == myRegion)
                    {
                        fline.Tail = tmpCell;
                        diff.Add(fline);
                        break;
                    }
                }
            }
            return diff;
        }

        /// <summary>
        /// Expects the FlipLineList built by TestPuttingPiece, since the cast throws for any other
        /// IFlipLines; each cell enumerated in each line is switched to region.
        /// </summary>
        private IFlipLines Update(IFlipLines diff, Region region)
        {
            foreach (FlipLine line in (FlipLineList) diff)
            {
                foreach (GameBoardCellModel cell in line)
                {
                    cell.Region = region;
                }
            }
            return diff;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Boards are equal when their cells match pairwise in column-major order under the cells'
        /// own Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            GameBoardModel target = obj as GameBoardModel;
            return target != null && target.AllCells.SequenceEqual(this.AllCells);
        }
    }
}
