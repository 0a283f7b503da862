/*
 * Shows where the player can put a piece and which placements trigger skills or combos. Initialize
 * captures the player's puttable cells and starts a ComboableWorker on a thread-pool thread.
 * UpdateCellColor and HighlightBSSkillIcons wait for that worker in a coroutine, then read its
 * per-card cache of ComboableInfo to drive board blinking and icon highlights. Dispose stops the
 * highlights and nulls the shared static state, which also ends any pending wait. While an
 * UpdateCellColor pass is pending, CanPutPiece refuses every cell.
 */
namespace BraleZo.ReversiD.Battles.Presentations
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using BraleZo.ReversiD.Battles.Models;
    using BraleZo.ReversiD.Battles.Views;
    using BraleZo.ReversiD.Models;
    using BraleZo.ReversiD.Utils;

    public static class ComboablePresentation
    {
        static GameMaster gameMaster;
        /// <summary>
        /// Shared with ComboableInfo.BlinkPuttableCells; null before Initialize and after Dispose.
        /// </summary>
        internal static List<ICell> puttableCells;
        /// <summary>
        /// Built with a deferred Select, so each enumeration maps the cells to views through
        /// GameBoardView.Instance at that moment.
        /// </summary>
        internal static IEnumerable<GameBoardCellView> puttableCellViews;
        static ComboableWorker worker;
        /// <summary>
        /// Set while an UpdateCellColor routine is pending, so CanPutPiece blocks input until the
        /// blink for the selected card has been applied.
        /// </summary>
        static bool isUpdatingCellColor;

        public static void Initialize(GameMaster master, List<ICard> cards)
        {
            if (cards == null)
            {
                throw new System.Exception("ComboablePresentation initialization failed since cards was null.");
            }

            gameMaster = master;
            puttableCells = gameMaster.PlayerPuttableCells;
            var board = GameBoardView.Instance;
            puttableCellViews = puttableCells.Select(cell => board[cell.Col, cell.Row]);
            // The worker gets gameMaster.Clone() rather than the stored master, and DoWork runs
            // off the main thread; callers learn it has finished by polling IsComp.
            worker = new ComboableWorker(gameMaster.Clone(), cards);
            ThreadPool.QueueUserWorkItem((obj) => worker.DoWork());
        }

        public static void Dispose()
        {
            // Without a prior Initialize there is nothing to stop, and a repeated Dispose does
            // nothing.
            if (gameMaster == null)
            {
                return;
            }

            // These run before the fields are nulled because StopAllComboSkillIconBlink needs
            // gameMaster to find the player's region.
            StopPuttableCellsHighlight();
            StopHighlightAllBSSkillIcons();
            StopAllComboSkillIconBlink();

            gameMaster = null;
            puttableCells = null;
            puttableCellViews = null;
            // Dropping the worker ends any WaitWorker loop and makes pending highlight routines
            // return early.
            worker = null;
        }

        public static IEnumerator WaitWorker()
        {
            if (worker == null)
            {
                yield break;
            }

            if (worker.IsComp)
            {
                yield break;
            }

            // Checks once per frame; the null check lets Dispose release the wait before the
            // worker finishes.
            while (worker != null && !worker.IsComp)
            {
                yield return null;
            }
        }

        internal static bool CanPutPiece(GameBoardCellView cellView)
        {
            if (isUpdatingCellColor)
            {
                return false;
            }

            // A cell view is puttable when its column and row match one of the captured puttable
            // cells.
            return puttableCells.Any(cell => cell.Col == cellView.Col && cell.Row == cellView.Row);
        }

        internal static void UpdateCellColor(ICard selected)
        {
            if (selected == null)
            {
                return;
            }

            if (puttableCells == null || puttableCells.Count == 0)
            {
                return;
            }

            if (worker == null)
            {
                return;
            }
            // The flag is raised only after the early exits, and every exit path inside the
            // routine lowers it again, so CanPutPiece is blocked only while this pass waits.
            isUpdatingCellColor = true;

            UnityUtils.StartCoroutine(Routine2.Serial(
                WaitWorker(),
                Routine2.Func(() =>
                {
                    if (worker == null)
                    {
                        isUpdatingCellColor = false;
                        return;
                    }

                    var cache = worker.Cache;

                    if (cache == null)
                    {
                        isUpdatingCellColor = false;
                        return;
                    }

                    // A card missing from the worker's cache gets no blink.
                    if (!cache.Keys.Contains(selected))
                    {
                        isUpdatingCellColor = false;
                        return;
                    }

                    var p = cache[selected];
                    p.BlinkPuttableCells();
                    // Icons from a previous selection are stopped before the new card's comboable
                    // pieces start blinking, so only the current selection's icons blink.
                    StopAllComboSkillIconBlink();
                    p.HighlightComboSkillIcons();

                    isUpdatingCellColor = false;
                }))
            );
        }

        internal static void HighlightBSSkillIcons()
        {
            UnityUtils.StartCoroutine(Routine2.Serial(
                WaitWorker(),
                Routine2.Func(() =>
                {
                    if (worker == null)
                    {
                        return;
                    }

                    // All backstage icons stop first; each cached card then restarts its own blink
                    // only if it has skill trigger cells.
                    StopHighlightAllBSSkillIcons();

                    var cache = worker.Cache;

                    if (cache == null)
                    {
                        return;
                    }

                    cache.Keys.ToList()
                        .ForEach(card => cache[card].HighlightBSSkillIcons(card));
                })
            ));
        }

        static void StopPuttableCellsHighlight()
        {
            if (GameBoardView.Instance == null)
            {
                return;
            }

            GameBoardView.Instance.RevertHighlights();
        }

        internal static void HighlightPuttableCells()
        {
            if (GameBoardView.Instance == null)
            {
                return;
            }

            GameBoardView.Instance.HighlightCells(puttableCellViews);
        }

        static void StopHighlightAllBSSkillIcons()
        {
            if (PlayerUI.Instance == null)
            {
                return;
            }

            PlayerUI.Instance.StopBlinkBSSkillIcon();
        }

        static void StopAllComboSkillIconBlink()
        {
            if (gameMaster == null)
            {
                return;
            }

            // Only pieces in the player's region are checked; each region cell is matched to its
            // board view by column and row.
            var regionCells = gameMaster.Board.GetRegionCells(gameMaster.PlayersRegion);

            regionCells.Select(cell => GameBoardView.Instance[cell.Col, cell.Row])
                       .Where(cell => cell.HasPiece)
                       .Select(cell => cell.Piece)
                       .ToList()
                       .ForEach(piece => piece.StopBlinkSkillIcon());
        }
    }
}
