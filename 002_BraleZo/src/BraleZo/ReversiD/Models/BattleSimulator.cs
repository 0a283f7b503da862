/*
 * Plays a whole battle automatically by driving the shared GameMaster with AI-chosen moves, and
 * records the outcome from the player's side. Simulate marks the run as WORKING and enters
 * ProcessTurn, which either passes or draws and asks GameAI for a move that comes back through
 * PutPiece. Both Pass and PutPiece continue through Next, which checks whether the battle has
 * ended and otherwise starts the next turn. The turns are chained through these calls rather than
 * a loop. The run ends with Status FINISH plus a Result, or with ERROR if placing a piece throws.
 */
using System;
using BraleZo.ReversiD.AI;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using UnityEngine;

namespace BraleZo.ReversiD.Models
{
    /// <summary>
    /// バトルをシミュレートするクラス。
    /// </summary>
    public class BattleSimulator
    {
        /// <summary>
        /// Every turn reads and changes board, deck and battle state on this game master.
        /// </summary>
        private readonly GameMaster gm;
        /// <summary>
        /// Captured at the start of each turn, so Draw and PutPiece act for the same side.
        /// </summary>
        private Region currentRegion;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BattleSimulator(GameMaster gameMaster)
        {
            gm = gameMaster;
            Status = SimulatorState.READY;
        }

        /// <summary>進行状況</summary>
        public SimulatorState Status { get; private set; }
        /// <summary>プレイヤー側の視点で見たバトル結果。</summary>
        public BattleResult Result { get; private set; }

        private bool hasPuttableCell
        {
            get
            {
                // Uses IsPlayersTurn to pick which side's puttable-cell check applies.
                return (gm.IsPlayersTurn) ? gm.HasPlayerPuttableCell : gm.HasOpponentPuttableCell;
            }
        }

        /// <summary>
        /// シミュレート開始
        /// </summary>
        public void Simulate()
        {
            Status = SimulatorState.WORKING;
            ProcessTurn();
        }

        /// <summary>
        /// 行動決定処理
        /// </summary>
        private void ProcessTurn()
        {
            currentRegion = gm.CurrentRegion;
            // When the side to move has no legal cell, it passes without drawing a card.
            if (!hasPuttableCell)
            {
                Pass();
                return;
            }

            // The draw is applied to gm before the AI is asked to choose.
            Draw();
            // GameAI reports its chosen command by calling PutPiece.
            GameAI.PutPiece(gm, PutPiece);
        }

        private void Pass()
        {
            gm.Pass();
            Next();
        }

        private void Draw()
        {
            Routine2.Log(string.Format("[Simulation] Draw {0}", currentRegion));
            gm.Draw(currentRegion, true);
        }

        /// <summary>
        /// 駒を打つ処理
        /// </summary>
        private void PutPiece(IPlaceCommand placeCommand)
        {
            // The AI may also answer with a PieceMovePass, which is handled like a forced pass.
            var pass = placeCommand as PieceMovePass;
            if (pass != null)
            {
                Pass();
                return;
            }

            // The card is looked up by unique id in the back stage of the deck that belongs to the
            // side to move.
            var deck = (currentRegion == gm.PlayersRegion) ? gm.PlayersDeck : gm.OpponentsDeck;
            var card = deck.BackStage.GetCardByUqId(placeCommand.UqId);

            // Next runs inside this try. If a piece cannot be placed, the run stops with Status
            // ERROR and Result is left unset.
            try
            {
                gm.PutPiece(currentRegion, card, placeCommand.Col, placeCommand.Row, true);
                Next();
            }
            catch (Exception ex)
            {
                Status = SimulatorState.ERROR;
                Debug.LogError(ex);
            }
        }

        /// <summary>
        /// 次の処理へ
        /// </summary>
        private void Next()
        {
            // 現在のバトル結果を保持する
            var battleResultForAI = gm.Battle.Result;
            // 勝敗が決まったかチェック
            var finish = gm.UpdateBattleResult();
            // UpdateBattleResult can rewrite gm.Battle.Result. The value saved above is written
            // back on both paths, so the simulation leaves the stored result as it found it.
            if (finish)
            {
                // バトル終了
                var res2invertProcess = gm.Battle.Result;
                // Any result other than CLEAR is reported as LOSE.
                var res = res2invertProcess == BattleResult.CLEAR
                    ? BattleResult.CLEAR
                    : BattleResult.LOSE;
                Debug.Log(string.Format("[Simulation] Battle End :{0}", res));
                Status = SimulatorState.FINISH;
                Result = res;

                // 保持していたバトル結果に戻す
                gm.Battle.SetResult(battleResultForAI);
                return;
            }

            // 保持していたバトル結果に戻す
            gm.Battle.SetResult(battleResultForAI);

            // 次のターンへ
            ProcessTurn();
        }
    }
}
