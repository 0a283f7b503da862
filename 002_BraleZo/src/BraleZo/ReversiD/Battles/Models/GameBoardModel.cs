/*
 * Holds a 6×6 grid of cells for a Reversi-style battle and builds it from JSON board definitions
 * that all instances share through a static dictionary. It also finds the flips a placed piece
 * causes and applies them. InitializeBoardsWithJSON must run before Initialize(string) or
 * PresetCharacterIndexes, because both read those definitions through GetBoardDef. Initialize
 * resets the grid, applies each cell's definition, and raises GameBoardInitHandler with one
 * FlipLine per row. During play, PuttableCells and PutPiece both use TestPuttingPiece, which scans
 * eight directions for runs of opposing cells capped by one of the mover's cells; PutPiece then
 * recolors those runs through Update.
 */
namespace BraleZo.ReversiD.Battles.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using BraleZo.ReversiD.Common;
    using BraleZo.ReversiD.Models;
    using BraleZo.ReversiD.Utils;
    using Newtonsoft.Json;

    public class GameBoardModel : IBoard
    {
        public static readonly int COLS = 6;
        public static readonly int ROWS = 6;

        /// <summary>
        /// Static and shared by every board, keyed by the "id" string from the JSON, with each
        /// value laid out as [col, row]. It stays null until one of the InitializeBoardsWithJSON
        /// overloads succeeds.
        /// </summary>
        private static Dictionary<string, SimpleJSON.JSONNode[, ]> boardDefinition;
        /// <summary>
        /// Indexed as [col, row]. It is null after the parameterless constructor until
        /// CreateEmptyCells, Clone or the JSON constructor assigns it.
        /// </summary>
        private GameBoardCellModel[, ] _cell;
        public event EventHandler<GameBoardInitEventArgs> GameBoardInitHandler;

        public GameBoardModel()
        {
        }

        /// <summary>
        /// Used by Newtonsoft.Json to rebuild a board from the serialized AllCells. Each cell goes
        /// back to its own Col/Row slot. A cell that is not a GameBoardCellModel is stored as null
        /// by the "as" cast.
        /// </summary>
        [JsonConstructor]
        public GameBoardModel(IEnumerable<ICell> allCells)
        {
            this._cell = new GameBoardCellModel[GameBoardModel.COLS, GameBoardModel.ROWS];
            allCells.ToList().ForEach(c => this[c.Col, c.Row] = c as GameBoardCellModel);
        }

        public GameBoardModel(SimpleJSON.JSONNode[, ] def)
        {
            this.Initialize(def);
        }

        /// <summary>
        /// A null or empty string only logs a warning and keeps any definitions already loaded.
        /// Otherwise the parse result's children replace the whole dictionary.
        /// </summary>
        public static void InitializeBoardsWithJSON(string jsonStr)
        {
            if (string.IsNullOrEmpty(jsonStr))
            {
                UnityEngine.Debug.LogWarning("jsonStr is null.");
                return;
            }

            GameBoardModel.boardDefinition = GameBoardModel.Convert2Dictionary(SimpleJSON.JSONNode.Parse(jsonStr).Childs.ToList());
        }

        /// <summary>
        /// Same as the string overload, but the node is read as an array whose children are the
        /// board entries.
        /// </summary>
        public static void InitializeBoardsWithJSON(SimpleJSON.JSONNode jsonStr)
        {
            if (jsonStr == null)
            {
                UnityEngine.Debug.LogWarning("jsonStr is null.");
                return;
            }

            GameBoardModel.boardDefinition = GameBoardModel.Convert2Dictionary(jsonStr.AsArray.Childs.ToList());
        }

        /// <summary>
        /// Maps each entry's "id" to its "board" array folded into 6×6. ToDictionary throws
        /// ArgumentException if two entries share an id.
        /// </summary>
        private static Dictionary<string, SimpleJSON.JSONNode[, ]> Convert2Dictionary(IEnumerable<SimpleJSON.JSONNode> jsonList)
        {
            return jsonList.ToDictionary(node => node["id"].Value, node => GameBoardModel.ToArray2D(node["board"].AsArray.Childs.ToList()));
        }

        /// <summary>
        /// Folds a flat row-major list into [col, row]. Post-increment makes both indexes use the
        /// same i, so entry 7 lands at col 7%6=1, row 7/6=1. A list shorter than 36 leaves trailing
        /// slots null, and Initialize handles those. A list longer than 36 throws
        /// IndexOutOfRangeException.
        /// </summary>
        private static SimpleJSON.JSONNode[, ] ToArray2D(List<SimpleJSON.JSONNode> list)
        {
            var i = 0;
            var a2d = new SimpleJSON.JSONNode[GameBoardModel.COLS, GameBoardModel.ROWS];
            list.ForEach(node => a2d[i % GameBoardModel.COLS, i++ / GameBoardModel.COLS] = node);
            return a2d;
        }

        /// <summary>
        /// Builds a debug table in row-major order. Each occupied cell is suffixed with its card's
        /// running number, and the card details are listed under the table in that same numbering.
        /// </summary>
        public override string ToString()
        {
            if (this._cell == null)
            {
                return "  !!!! GameBoardModel not yet build. !!!!";
            }

            var list = new List<ICard>();
            var result = "\n---\t|---\t|---\t|---\t|---\t|---\t\n";
            for (var row = 0; row < GameBoardModel.ROWS; row++)
            {
                for (var col = 0; col < GameBoardModel.COLS; col++)
                {
                    var c = this._cell[col, row];
                    var s = c.ToDebugString();
                    if (c.HasCard)
                    {
                        list.Add(c.Card);
                        s += list.Count.ToString();
                    }

                    result += (col == 0 ? string.Empty : "|") + s + "\t";
                }

                result += "\n";
            }

            if (list.Count > 0)
            {
                result += "\n";
                for (int i = 0, l = list.Count; i < l; i++)
                {
                    // This cast assumes every placed card is an ImmutableCardModel; any other
                    // ICard throws InvalidCastException here.
                    var card = (ImmutableCardModel)list[i];
                    var s = string.Format("{0}. {1} {2} skill:{3} combo:{4}\n", i + 1, card.UqId, card.Name_JP, card.SkillName_Primary, card.SkillName_Secondary);
                    result += s;
                }
            }

            return result;
        }

        /// <summary>
        /// Deep-copies each cell through the cell's own Clone. The copy gets a new array but no
        /// GameBoardInitHandler subscribers, so events raised on it reach nobody.
        /// </summary>
        internal GameBoardModel Clone()
        {
            var clone = new GameBoardModel();
            clone._cell = new GameBoardCellModel[GameBoardModel.COLS, GameBoardModel.ROWS];
            foreach (var cell in this.AllCells)
            {
                clone._cell[cell.Col, cell.Row] = ((GameBoardCellModel)cell).Clone();
            }

            return clone;
        }

        /// <summary>
        /// Passes the full card collection to every non-empty cell, for example after
        /// deserialization has produced cells separately from the card objects.
        /// </summary>
        public void FixReference(IEnumerable<ICard> allCards)
        {
            this.FilledCells.ToList().ForEach(cell => cell.FixReference(allCards));
        }

        /// <summary>
        /// Announces the whole board as a single FlipLine with direction (0,0) that holds all cells
        /// in AllCells order.
        /// </summary>
        public void BroadcastBoardInitEvent()
        {
            var diff = new FlipLineList();
            var current = new FlipLine(0, 0);
            diff.Add(current);
            this.AllCells.ToList().ForEach(current.Add);
            this.BroadcastBoardInitEvent(diff);
        }

        /// <summary>
        /// Does nothing when no handler is subscribed.
        /// </summary>
        public void BroadcastBoardInitEvent(FlipLineList updatedList)
        {
            if (this.GameBoardInitHandler != null)
            {
                this.GameBoardInitHandler.Invoke(this, new GameBoardInitEventArgs(updatedList));
            }
        }

        /// <summary>
        /// An unknown id falls back to board "0" inside GetBoardDef. No definitions loaded throws.
        /// </summary>
        public void Initialize(string boardID)
        {
            this.Initialize(this.GetBoardDef(boardID));
        }

        /// <summary>
        /// Rebuilds the grid from scratch, so any earlier state is lost. Types outside the switch
        /// leave the default empty cell unchanged. Any owner other than "black" or "white",
        /// including a missing one, becomes BOTH.
        /// </summary>
        private void Initialize(SimpleJSON.JSONNode[, ] def)
        {
            this.CreateEmptyCells();
            var updated = new FlipLineList();
            for (var row = 0; row < def.GetLength(0); row++)
            {
                // One FlipLine per row collects that row's cells in column order for the init
                // event.
                var lastCel = new FlipLine(0, 0);
                updated.Add(lastCel);
                for (int col = 0, length = def.GetLength(1); col < length; col++)
                {
                    var node = def[col, row];
                    if (node == null)
                    {
                        UnityEngine.Debug.LogError(string.Format("the board def {0},{1} not found", col, row));
                        // A missing slot falls back to the definition at (0,0), so the board still
                        // gets built.
                        node = def[0, 0];
                    }

                    switch (node["type"].Value)
                    {
                        case "hole":
                            // A hole replaces the cell object itself. The property writes below
                            // then go to the NullGameBoardCellModel instance.
                            this._cell[col, row] = new NullGameBoardCellModel(col, row);
                            break;

                        case "normal":
                            var symbol = node["value"].Value;
                            this[col, row].Region = BattleUtils.SymbolToRegion(symbol);
                            break;

                        case "power":
                            this[col, row].TribeBonus = BattleUtils.SymbolToTribe(node["target"].Value);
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

                        case "s_avoid":
                            this[col, row].SpecialCellType = SpecialCellType.SAVOID;
                            break;

                        case "orange_q":
                            this[col, row].SpecialCellType = SpecialCellType.QUESTION;
                            break;
                    }

                    switch (node["owner"].Value)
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

                    this[col, row].IsCorner = node["kado"].AsBool;
                    // The index is read as a float and truncated to int. A missing key is treated
                    // by the later checks as 0, meaning no preset character.
                    this[col, row].PresetCharacterIndex = (int)node["chara_index"].AsFloat;
                    lastCel.Add(this[col, row]);
                }
            }

            this.BroadcastBoardInitEvent(updated);
        }

        /// <summary>
        /// Reads the stored definition rather than the current cells. It returns the non-zero
        /// "chara_index" values in row-major order, so a board with presets at (3,0) and (1,2)
        /// yields [index at (3,0), index at (1,2)].
        /// </summary>
        public int[] PresetCharacterIndexes(string boardId)
        {
            var boardDef = this.GetBoardDef(boardId);
            var list = new List<int>();
            if (boardDef != null)
            {
                for (int row = 0, ROW = boardDef.GetLength(0); row < ROW; row++)
                {
                    for (int col = 0, COL = boardDef.GetLength(1); col < COL; col++)
                    {
                        var chara_index = (int)(boardDef[col, row]["chara_index"].AsFloat);
                        if (chara_index != 0)
                        {
                            list.Add(chara_index);
                        }
                    }
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Every cell starts in Region.UNKNOWN, which EmptyCells and PutPiece treat as empty. Every
        /// cell also starts with owner BOTH and preset index 0.
        /// </summary>
        public void CreateEmptyCells()
        {
            this._cell = new GameBoardCellModel[GameBoardModel.COLS, GameBoardModel.ROWS];
            for (var row = 0; row < GameBoardModel.ROWS; row++)
            {
                for (var col = 0; col < GameBoardModel.COLS; col++)
                {
                    this._cell[col, row] = new GameBoardCellModel(
                        Region.UNKNOWN,
                        col,
                        row,
                        Tribe.UNKNOWN,
                        null,
                        false,
                        SpecialCellType.UNKNOWN,
                        Region.BOTH,
                        0
                    );
                }
            }
        }

        /// <summary>
        /// Throws if no definitions are loaded. An unknown id logs an error and returns board "0",
        /// and if "0" is also absent the dictionary throws KeyNotFoundException.
        /// </summary>
        private SimpleJSON.JSONNode[, ] GetBoardDef(string boardID)
        {
            if (GameBoardModel.boardDefinition == null)
            {
                throw new Exception("the board definition is null.");
            }

            if (!GameBoardModel.boardDefinition.ContainsKey(boardID))
            {
                UnityEngine.Debug.LogError(string.Format("the board definition which id's {0} is undefined.", boardID));
                return GameBoardModel.boardDefinition["0"];
            }

            return GameBoardModel.boardDefinition[boardID];
        }

        /// <summary>
        /// Excluded from JSON, so AllCells alone carries the board through serialization.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<ICell> FilledCells
        {
            get
            {
                return this.AllCells.Where(c => !c.IsEmpty);
            }
        }

        /// <summary>
        /// Lazily enumerates the current array on each enumeration. It yields nothing when the grid
        /// is unbuilt.
        /// </summary>
        public IEnumerable<ICell> AllCells
        {
            get
            {
                return new Iterator<ICell>(this._AllCells());
            }
        }

        /// <summary>
        /// The outer loop runs over the first index (col), so the order is column-major: (0,0),
        /// (0,1) … (0,5), (1,0). ToString, by contrast, walks row-major.
        /// </summary>
        private IEnumerator<ICell> _AllCells()
        {
            if (this._cell != null)
            {
                var arr = this._cell;
                int IDX0 = arr.GetLength(0);
                int IDX1 = arr.GetLength(1);
                for (var i0 = 0; i0 < IDX0; ++i0)
                {
                    for (var i1 = 0; i1 < IDX1; ++i1)
                    {
                        var cell = arr[i0, i1];
                        yield return cell;
                    }
                }
            }
        }

        /// <summary>
        /// Example: (5,5) is in range; (6,0) and (0,-1) are not.
        /// </summary>
        public static bool CheckRange(int col, int row)
        {
            return !(col < 0 || row < 0 || col >= GameBoardModel.COLS || row >= GameBoardModel.ROWS);
        }

        /// <summary>
        /// The getter range-checks and throws GameBoardOverRangeException. The setter writes
        /// straight to the array, so out-of-range writes surface as IndexOutOfRangeException
        /// instead.
        /// </summary>
        public GameBoardCellModel this[int col, int row]
        {
            get
            {
                if (!GameBoardModel.CheckRange(col, row)) throw new GameBoardOverRangeException(col + "," + row + " is out of range.");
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

        public bool HasPuttableCell(Region region)
        {
            return this.PuttableCells(region).Count > 0;
        }

        /// <summary>
        /// A cell is puttable when placing there would flip at least one line. Only empty non-hole
        /// cells are tested, because TestPuttingPiece itself does not check emptiness.
        /// </summary>
        public List<ICell> PuttableCells(Region region)
        {
            var puttable = new List<ICell>();
            foreach (var cell in this.EmptyCells)
            {
                if (!this.TestPuttingPiece(region, cell.Col, cell.Row).IsEmpty)
                {
                    puttable.Add(cell);
                }
            }

            return puttable;
        }

        public bool HasPresetCharacterIndexes
        {
            get
            {
                return this.AllCells.ToList().Any(x => x.PresetCharacterIndex != 0);
            }
        }

        /// <summary>
        /// Returns cells still in Region.UNKNOWN, minus holes.
        /// </summary>
        private List<ICell> EmptyCells
        {
            get
            {
                var list = this.GetRegionCells(Region.UNKNOWN);
                list = list.Where(cell => !(cell is NullGameBoardCellModel)).ToList();
                return list;
            }
        }

        public List<ICell> GetRegionCells(Region region)
        {
            var result = new List<ICell>();
            foreach (var cell in this.AllCells)
            {
                if (cell.Region == region)
                {
                    result.Add(cell);
                }
            }

            return result;
        }

        /// <summary>
        /// True when no cell holds the region that BattleUtils.InvertRegion gives for the mover,
        /// the same region TestPuttingPiece flips.
        /// </summary>
        public bool CompleteOccupation(Region region)
        {
            region = BattleUtils.InvertRegion(region);
            return this.GetRegionCells(region).Count == 0;
        }

        /// <summary>
        /// Counts the up to eight neighbours that hold a card, belong to targetRegion and match
        /// targetTribe. A corner location checks only three neighbours, because the other positions
        /// fall off the board.
        /// </summary>
        public int DetectAroundCellWithCondition(ILocation location, Region targetRegion, Tribe targetTribe)
        {
            var col = location.Col;
            var row = location.Row;
            var count = 0;
            var dirs = new[] {
                new[] { -1, -1 }, new[] { 0, -1 }, new[] { 1, -1 },
                new[] { -1, 0 }, new[] { 1, 0 },
                new[] { -1, 1 }, new[] { 0, 1 }, new[] { 1, 1 }
            };
            foreach (var d in dirs)
            {
                var x = col + d[0];
                var y = row + d[1];
                if (x < 0 || x > GameBoardModel.COLS - 1 || y < 0 || y > GameBoardModel.ROWS - 1)
                {
                    continue;
                }

                var around = this[x, y];
                var cID = around.CardID;
                if (cID == null)
                {
                    continue;
                }

                if (around.Region != targetRegion)
                {
                    continue;
                }

                if (around.CardTribe == targetTribe)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Checks run in this order: hole, occupied, no flips, and each failure throws
        /// GameBoardUnavailableCellException before anything changes. On success the placed cell
        /// takes the region, becomes the head of the diff and receives the card. Update then
        /// recolors every captured cell to the mover's region.
        /// </summary>
        public IFlipLines PutPiece(Region region, ICard card, int col, int row)
        {
            var cell = this[col, row];
            if (cell is NullGameBoardCellModel)
            {
                throw new GameBoardUnavailableCellException(string.Format("{0},{1} is NullCell.", col, row));
            }

            if (cell.Region != Region.UNKNOWN)
            {
                throw new GameBoardUnavailableCellException(string.Format("{0},{1} is not empty.", col, row));
            }

            var diff = this.TestPuttingPiece(region, col, row);
            if (diff.IsEmpty)
            {
                throw new GameBoardUnavailableCellException(string.Format("{0},{1}  is invalid location.\n{2}\n{3}", col, row, card, this));
            }

            cell.Region = region;
            diff.RegisterHead(cell);
            diff.Head.RegisterCard(card);
            this.Update(diff, region);
            return diff;
        }

        /// <summary>
        /// Despite its name, reverse_region keeps the mover's region while region is switched to
        /// the opposing one. In each direction the walk collects consecutive opposing cells and
        /// keeps the line only when a mover's cell follows them. Example: black at (2,3) with white
        /// at (3,3) and black at (4,3) gives direction (1,0) a line of one cell with tail (4,3). An
        /// adjacent cell that is not opposing, or reaching the edge, adds nothing for that
        /// direction.
        /// </summary>
        public IFlipLines TestPuttingPiece(Region region, int col, int row)
        {
            var result = new FlipLineList();
            if (this[col, row] is NullGameBoardCellModel)
            {
                return result;
            }

            int d0, d1, cur_col, cur_row;
            Region reverse_region;
            GameBoardCellModel target;
            var dirs = new[] {
                new[] { -1, -1 }, new[] { 0, -1 }, new[] { 1, -1 },
                new[] { -1, 0 }, new[] { 1, 0 },
                new[] { -1, 1 }, new[] { 0, 1 }, new[] { 1, 1 }
            };
            reverse_region = region;
            region = BattleUtils.InvertRegion(region);
            foreach (int[] d in dirs)
            {
                d0 = d[0];
                d1 = d[1];
                cur_col = col;
                cur_row = row;
                cur_col += d0;
                cur_row += d1;
                if (cur_col < 0 || cur_col > GameBoardModel.COLS - 1 || cur_row < 0 || cur_row > GameBoardModel.ROWS - 1)
                {
                    continue;
                }

                var safecount = 0;
                target = this[cur_col, cur_row];
                var cur = new FlipLine(d0, d1);
                while (target != null && target.Region == region)
                {
                    cur.Add(target);
                    cur_col += d0;
                    cur_row += d1;
                    if (cur_col < 0 || cur_col > GameBoardModel.COLS - 1 || cur_row < 0 || cur_row > GameBoardModel.ROWS - 1)
                    {
                        break;
                    }

                    target = this[cur_col, cur_row];
                    // Bounds checks end any walk within five steps on a 6×6 board, so this counter
                    // throws only if the walk somehow goes past 100 steps.
                    if (safecount++ > 100)
                    {
                        throw new Exception("ooo");
                    }

                    if (target != null && target.Region == reverse_region)
                    {
                        cur.Tail = target;
                        result.Add(cur);
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Recolors every cell in every line to region. It assumes the diff is a FlipLineList
        /// holding FlipLine items of GameBoardCellModel, and other types fail the casts.
        /// </summary>
        private IFlipLines Update(IFlipLines diff, Region region)
        {
            foreach (FlipLine line in (FlipLineList)diff)
            {
                foreach (GameBoardCellModel cel in line)
                {
                    cel.Region = region;
                }
            }

            return diff;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Two boards are equal when their cells match one by one in AllCells order.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var other = obj as GameBoardModel;
            return other != null && other.AllCells.SequenceEqual(this.AllCells);
        }
    }
}
