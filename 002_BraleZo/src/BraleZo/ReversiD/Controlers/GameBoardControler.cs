/*
 * Connects the GameBoardModel taken from a GameMaster to a GameBoardView. Initialize subscribes to
 * the model's board-init event, sizes the view, then asks the model to broadcast; the handler
 * fills each view cell and places pooled pieces.
 */
using UnityEngine;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Views;

namespace BraleZo.ReversiD.Controlers
{
    public class GameBoardControler
    {
        private GameBoardModel boardModel;
        private GameBoardView boardView;

        public GameBoardControler(GameMaster gameMaster, GameBoardView boardView)
        {
            // On a null GameMaster or board both fields stay null, so Initialize needs a
            // controller built from a GameMaster that has a board.
            if (gameMaster == null)
            {
                Debug.LogError("gameMaster is null");
                return;
            }

            if (gameMaster.Board == null)
            {
                Debug.LogError("board is null");
                return;
            }

            this.boardModel = gameMaster.Board;
            this.boardView = boardView;
        }

        public void Initialize()
        {
            // Unsubscribing first keeps repeated Initialize calls from attaching the handler
            // twice.
            UnListenEvents();
            ListenEvents();

            // The view is sized before the broadcast because the handler indexes boardView[col,
            // row].
            boardView.Initialize(GameBoardModel.COLS, GameBoardModel.ROWS);
            boardModel.BroadcastBoardInitEvent();
        }

        internal void Destroy()
        {
            UnListenEvents();

            boardModel = null;
            boardView = null;
        }

        /// <summary>
        /// The event subscription and boardModel both move to the new board, so a later
        /// UnListenEvents or Destroy detaches from the new board.
        /// </summary>
        public void ReplaceGameBoard(GameBoardModel newGameBoard)
        {
            boardModel.GameBoardInitHandler -= GameBoardInitHandler;
            newGameBoard.GameBoardInitHandler += GameBoardInitHandler;
            boardModel = newGameBoard;
        }

        #region event

        private void ListenEvents()
        {
            boardModel.GameBoardInitHandler += GameBoardInitHandler;
        }

        private void UnListenEvents()
        {
            boardModel.GameBoardInitHandler -= GameBoardInitHandler;
        }

        private void GameBoardInitHandler(object sender, GameBoardInitEventArgs e)
        {
            e.ChangedCells.AllCells.ForEach(cell =>
            {
                boardView.InitializeCell(cell.Col, cell.Row, cell.TribeBonus, cell.SpecialCellType, cell.SpecialCellOwner, cell is NullGameBoardCellModel, cell.IsCorner);

                // Cells with an UNKNOWN region get a view cell but no piece; this return only ends
                // the current cell's lambda.
                if(cell.Region == BraleZo.ReversiD.Common.Region.UNKNOWN)
                    return;

                var piece = BattleObjectPool.PiecePool.New();
                piece.Region = cell.Region;

                // Only cells with PresetCharacterIndex 0 show their piece at once; others are
                // placed but hidden.
                if (cell.PresetCharacterIndex == 0)
                    piece.gameObject.SetActive(true);
                else
                    piece.gameObject.SetActive(false);

                boardView[cell.Col, cell.Row].Piece = piece;
            });
        }

        #endregion
    }
}
