/*
 * Highlights the cells where the player can place the selected card, using combo results that are
 * worked out in the background. Initialize stores the game master and its puttable cells, builds a
 * ComboableWorker from a clone of the master, and runs the worker's DoWork on a thread-pool
 * thread. UpdateCellColor and HighlightBSSkillIcons start coroutines that wait in WaitWorker until
 * the worker reports IsComp. They then read the worker's Cache, which maps cards to ComboableInfo,
 * and let that info blink cells and icons. Dispose stops every highlight and clears the shared
 * static state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using System.Threading;
using UniLinq;

namespace BraleZo.ReversiD.Presentations
{
    /// <summary>
    /// コンボの処理（GameMasterのWrapper）
    /// </summary>
    public class ComboableInfo
    {
        /// <summary>
        /// Holds three cell sets for one card, stored as they are passed in, so a lazy sequence
        /// given here is evaluated again on each read.
        /// </summary>
        internal ComboableInfo(
            IEnumerable<GameBoardCellView> skillTriggerCells,
            IEnumerable<GameBoardCellView> comboTriggerCells,
            IEnumerable<GameBoardCellView> comboableCells)
        {
            SkillTriggerCells = skillTriggerCells;
            ComboTriggerCells = comboTriggerCells;
            ComboableCells = comboableCells;
        }
        /// <summary>
        /// スキル発動が確定が確定している
        /// </summary>
        internal IEnumerable<GameBoardCellView> SkillTriggerCells { get; private set; }
        /// <summary>
        /// コンボ発動が確定している
        /// </summary>
        internal IEnumerable<GameBoardCellView> ComboTriggerCells { get; private set; }
        /// <summary>
        /// スキル発動が確定が確定していない
        /// </summary>
        internal IEnumerable<GameBoardCellView> ComboableCells { get; private set; }

        /// <summary>
        /// 配置可能なマスを点滅させる
        /// </summary>
        internal void BlinkPuttableCells()
        {
            // Passes three disjoint groups to BlinkCells: puttable cells that trigger no skill,
            // skill-trigger cells that are not combo triggers, and combo-trigger cells. Except
            // compares the view objects and also drops duplicates.
            GameBoardView.Instance.BlinkCells(
                // 配置可能なマスには配置できないマスを含めていないから、BSマークとかコンボとあたり判定とらずにブリンクする
                ComboablePresentation.puttableCellViews.Except(SkillTriggerCells),
                // BSマークを除いて、コンボはブリンクする
                SkillTriggerCells.Except(ComboTriggerCells),
                ComboTriggerCells);
        }

        /// <summary>
        /// BSマークを点減させる
        /// </summary>
        internal void HighlightBSSkillIcons(ICard selected)
        {
            // Only the BS icon of the given card blinks, and only if at least one of its cells
            // triggers a skill.
            if (SkillTriggerCells.Count() > 0)
            {
                PlayerUI.Instance.StartBlinkBSSkillIcon(selected.UqId);
            }
        }

        /// <summary>
        /// コンボスキルを点滅させる
        /// </summary>
        internal void HighlightComboSkillIcons()
        {
            // Cells without a piece are skipped; each remaining piece starts blinking its skill
            // icon.
            ComboableCells.Where(cell => cell.HasPiece).Select(cell => cell.Piece).ToList().ForEach(piece =>
            {
                piece.StartBlinkSkillIcon();
            });
        }
    }

    /// <summary>
    /// Holds a path string, the placement location and the related combo locations, all set only by
    /// the constructor.
    /// </summary>
    public class ComboablePair
    {
        public ComboablePair(string path, ILocation location, List<ILocation> comboLoc)
        {
            Path = path;
            PlacedLocation = location;
            ComboLoc = comboLoc;
        }

        public string Path { get; private set; }
        public ILocation PlacedLocation { get; private set; }
        public List<ILocation> ComboLoc { get; private set; }
    }

    public static class ComboablePresentation
    {
        /// <summary>
        /// コンボ可能判定workerが使う重いモデル
        /// </summary>
        static GameMaster gameMaster;
        /// <summary>
        /// 置けるマスのモデル
        /// </summary>
        internal static List<ICell> puttableCells;
        /// <summary>
        /// 置けるマスのView
        /// </summary>
        internal static IEnumerable<GameBoardCellView> puttableCellViews;
        static ComboableWorker worker;
        static Thread workerThread;

        /// <summary>
        /// True from the moment UpdateCellColor schedules its coroutine until that coroutine
        /// finishes or returns early; while it is true, CanPutPiece rejects every cell.
        /// </summary>
        static bool isUpdatingCellColor = false;

        /// <summary>
        /// Must run before UpdateCellColor or HighlightBSSkillIcons can do anything; until then
        /// worker is null and both end early.
        /// </summary>
        public static void Initialize(GameMaster master, List<ICard> cards)
        {
            if (cards == null)
            {
                throw new Exception("ComboablePresentation initialization failed since cards was null.");
            }

            gameMaster = master;
            puttableCells = gameMaster.PlayerPuttableCells;
            var board = GameBoardView.Instance;
            // The views are a lazy query over this list, so each enumeration rereads its contents
            // and looks up the board cells again.
            puttableCellViews = puttableCells.Select(cell => board[cell.Col, cell.Row]);
            // The worker gets gameMaster.Clone() rather than the shared master. DoWork then runs
            // on a thread-pool thread, and its completion is seen only by polling IsComp.
            worker = new ComboableWorker(gameMaster.Clone(), cards);
            ThreadPool.QueueUserWorkItem(obj =>
            {
                worker.DoWork();
            });
        }

        public static void Dispose()
        {
            // Nothing to undo if Initialize never ran or Dispose has already run.
            if (gameMaster == null)
            {
                return;
            }
            // These stops come before gameMaster is cleared, since StopAllComboSkillIconBlink does
            // nothing once gameMaster is null.
            StopPuttableCellsHighlight();
            StopHighlightAllBSSkillIcons();
            StopAllComboSkillIconBlink();
            gameMaster = null;
            puttableCells = null;
            puttableCellViews = null;
            worker = null;
            workerThread = null;
        }

        /// <summary>
        /// Yields one frame at a time until the worker reports IsComp. The loop also ends if
        /// Dispose clears worker in the meantime, so a waiting coroutine always finishes.
        /// </summary>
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
            // A view counts as puttable when some model cell has the same column and row.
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

            // Set before the coroutine starts, so CanPutPiece refuses every cell until the cached
            // info has been applied; every return path in the callback clears it.
            isUpdatingCellColor = true;

            // 何回キャッシュ判定が走ろうが、キャッシュ判定が終了した後に処理を行うようにする
            UnityUtils.StartCoroutine(
                Routine2.Serial(
                    WaitWorker(),
                    Routine2.Func(
                        () =>
                        {
                            // Checked again because Dispose may have run during the wait.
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
                            // A card that is not in the cache gets no blinking, but the flag is
                            // still reset.
                            if (!cache.Keys.Contains(selected))
                            {
                                isUpdatingCellColor = false;
                                return;
                            }
                            var info = cache[selected];
                            info.BlinkPuttableCells();
                            // tapやcancelされたとき用
                            StopAllComboSkillIconBlink();
                            info.HighlightComboSkillIcons();

                            isUpdatingCellColor = false;
                        }
                    )));
        }

        /// <summary>
        /// Waits for the worker as UpdateCellColor does, clears all BS icon blinking, then lets
        /// each cached card's info blink that card's icon.
        /// </summary>
        internal static void HighlightBSSkillIcons()
        {
            UnityUtils.StartCoroutine(
                Routine2.Serial(
                    WaitWorker(),
                    Routine2.Func(() =>
                        {
                            if (worker == null)
                            {
                                return;
                            }
                            StopHighlightAllBSSkillIcons();
                            var cache = worker.Cache;
                            if (cache == null)
                            {
                                return;
                            }
                            cache.Keys.ToList().ForEach(card =>
                            {
                                cache[card].HighlightBSSkillIcons(card);
                            });
                        }
                    )));
        }
        private static void StopPuttableCellsHighlight()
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
            // Uses the same lazy puttableCellViews, so it follows the current contents of the
            // puttable list.
            GameBoardView.Instance.HighlightCells(puttableCellViews);
        }

        private static void StopHighlightAllBSSkillIcons()
        {
            if (PlayerUI.Instance == null)
            {
                return;
            }
            PlayerUI.Instance.StopBlinkBSSkillIcon();
        }

        /// <summary>
        /// プレイヤーの場にある異なるリージョンにスキルが配置されていた場合、それを点滅停止させる
        /// </summary>
        private static void StopAllComboSkillIconBlink()
        {
            if (gameMaster == null || GameBoardView.Instance == null)
            {
                return;
            }
            // Only pieces in the player's region are stopped; their cells are read from the model
            // board and mapped to views by column and row.
            var cells = gameMaster.Board.GetRegionCells(gameMaster.PlayersRegion);
            var views = cells.Select(cell => GameBoardView.Instance[cell.Col, cell.Row]);
            var piceces = views.Where(cell => cell.HasPiece).Select(cell => cell.Piece).ToList();
            piceces.ForEach(piece =>
            {
                piece.StopBlinkSkillIcon();
            });
        }
    }
}
