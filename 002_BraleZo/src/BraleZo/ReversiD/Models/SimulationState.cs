/*
 * Plays one AI turn per state instance. StartTurn saves the current region and passes if that side
 * has no cell to place on; otherwise it draws and asks GameAI for a command. Update polls each
 * frame until the command callback has filled placeCommand, then PutPiece places the card or
 * passes. NextState re-enters SIMULATION until UpdateBattleResult reports an end, then goes to
 * END.
 */
using System.Collections;
using BraleZo.ReversiD.AI;
using BraleZo.ReversiD.Common;
using UnityEngine;
using BraleZo.ReversiD.Utils;
using System;

namespace BraleZo.ReversiD.Models
{
    /// <summary>
    /// StartをOverrideし、ターンを開始するメソッドをコールし、次のStateに遷移する。
    /// AIが置く手を決めた後、次のStateはSimulationかEnd。
    /// </summary>
    public class SimulationState : BattleState, IBattleState
    {
        public SimulationState(BattleMain main, BattleSnapShoot recoveryInfo = null) : base(main, recoveryInfo)
        {
        }

        /// <summary>
        /// Checks the opponent's cells when it is not the player's turn, and the player's cells
        /// otherwise.
        /// </summary>
        bool hasPuttableCell { get { var g = _main.GameMaster; return !g.IsPlayersTurn ? g.HasOpponentPuttableCell : g.HasPlayerPuttableCell; } }

        #region Lifecycle Callback methods

        public override void Start()
        {
            StartTurn();
        }

        #endregion

        /// <summary>
        /// Written by the GameAI callback, possibly several frames after Draw; Update reads it.
        /// </summary>
        IPlaceCommand placeCommand;
        /// <summary>
        /// Set on the first usable command so PutPiece runs once per state instance.
        /// </summary>
        bool receivedCmd;

        void StartTurn()
        {
            var gameMaster = _main.GameMaster;
            // Saved once so Draw and PutPiece act for the same side.
            currentRegion = gameMaster.CurrentRegion;

            Debug.Log(string.Format("[Simulation] turn:{0} region:{1}\n--------------------\n{2}\n{3}\n{4}", gameMaster.TurnCount, currentRegion, gameMaster.PlayersDeck.BackStage, gameMaster.OpponentsDeck.BackStage, gameMaster.Board));

            if (!hasPuttableCell)
            {
                Pass();
                return;
            }

            // With no placeable cell the turn is passed and no card is drawn.
            UnityUtils.StartCoroutine(Draw());
        }

        void Pass()
        {
            _main.GameMaster.Pass();
            NextState();
        }

        Region currentRegion;

        IEnumerator Draw()
        {
            // The AI is asked for a move only after the draw routine finishes, so its choice
            // covers the freshly drawn card.
            return Routine.Serial(
                Routine2.Log(string.Format("[Simulation] Draw {0}", currentRegion)),
                _main.GameMaster.Draw(currentRegion, true),
                Routine.Func(() =>
                {
                    GameAI.PutPiece(_main.GameMaster, (cmd) => placeCommand = cmd);
                }));
        }

        public override void Update()
        {
            if (receivedCmd){return;}
            if (placeCommand == null){return;}
            // A command object can exist before it holds a move; Update waits for HasCommand.
            if (!placeCommand.HasCommand){return;}

            receivedCmd = true;
            PutPiece();
        }

        void PutPiece()
        {
            if (placeCommand is PieceMovePass)
            {
                Pass();
                return;
            }


            var gameMaster = _main.GameMaster;
            // The deck belongs to whichever side currentRegion matches; any region other than the
            // player's uses the opponent deck.
            MutableDeckModel deck = currentRegion == gameMaster.PlayersRegion ? gameMaster.PlayersDeck : gameMaster.OpponentsDeck;
            var card = deck.BackStage.GetCardByUqId(placeCommand.UqId);

            // If PutPiece throws, the error is logged and the turn passes, so the simulation
            // moves on.
            try
            {
                gameMaster.PutPiece(currentRegion, card, placeCommand.Col, placeCommand.Row, true);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                gameMaster.Pass();
            }
            NextState();
        }

        void NextState()
        {
            var gameMaster = _main.GameMaster;
            // UpdateBattleResult returns true once the battle is decided, which ends the
            // simulation.
            if (gameMaster.UpdateBattleResult())
            {
                Debug.Log(string.Format("[Simulation] Battle End :{0}", _gameMaster.Battle.Result));
                ChangeState(State.END);
                return;
            }

            // Entering SIMULATION again builds a new instance for the next turn.
            ChangeState(State.SIMULATION);
        }
    }
}
