namespace BraleZo.ReversiD.Battles.Models
{
    using UnityEngine;
    using AI;
    using Common;
    using BraleZo.ReversiD.Models;
    using Utils;

    /// <summary>
    /// Battle simulator.
    /// </summary>
    public class BattleSimulator
    {
        /// <summary>
        /// Game master.
        /// </summary>
        private readonly GameMaster gm;

        /// <summary>
        /// Current region.
        /// </summary>
        private Region currentRegion;

        /// <summary>
        /// Initializes a new instance of the <see cref="BattleSimulator"/> class.
        /// </summary>
        /// <param name="gameMaster">Game master.</param>
        public BattleSimulator(GameMaster gameMaster)
        {
            this.gm = gameMaster;
            this.Status = SimulatorState.READY;
        }

        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <value>状態.</value>
        public SimulatorState Status { get; private set; }

        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <value>Result.</value>
        public BattleResult Result { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance has puttable cell.
        /// </summary>
        /// <value>This instance has puttable cell.</value>
        private bool hasPuttableCell
        {
            // Pass or play is decided for whichever side holds the turn in the game master; as on the
            // battle screen, a side with no card left passes too.
            get { return this.gm.IsPlayersTurn ? this.gm.HasPlayerPuttableCell && !this.gm.PlayersDeck.IsEmpty : this.gm.HasOpponentPuttableCell && !this.gm.OpponentsDeck.IsEmpty; }
        }

        /// <summary>
        /// Simulate.
        /// </summary>
        public void Simulate()
        {
            this.Status = SimulatorState.WORKING;
            this.ProcessTurn();
        }

        /// <summary>
        /// Process the turn.
        /// </summary>
        private void ProcessTurn()
        {
            // Cached so Draw and the AI callback act for the same side even if the game master's
            // region changes during the turn.
            this.currentRegion = this.gm.CurrentRegion;

            if (!this.hasPuttableCell)
            {
                this.Pass();

                return;
            }

            this.Draw();

            // The AI reports its move through the callback; Next runs from there, so the whole
            // battle advances by recursion until it ends or fails.
            GameAI.PutPiece(this.gm, this.PutPiece);
        }

        /// <summary>
        /// Passes this instance.
        /// </summary>
        private void Pass()
        {
            this.gm.Pass(BattleContext.AI_SIMULATION);
            this.Next();
        }

        /// <summary>
        /// Draw this instance.
        /// </summary>
        private void Draw()
        {
            // Routine2.Log and the drawn region are used as they stand.
            Routine2.Log(string.Format("[Simulation] Draw {0}", this.currentRegion));

            this.gm.Draw(this.currentRegion, BattleContext.AI_SIMULATION);
        }

        /// <summary>
        /// Put down commands for piece.
        /// </summary>
        /// <param name="placeCommand">Place command.</param>
        private void PutPiece(IPlaceCommand placeCommand)
        {
            // Any region other than the player's is treated as the opponent's deck.
            MutableDeckModel deck = this.currentRegion == this.gm.PlayersRegion ? this.gm.PlayersDeck : this.gm.OpponentsDeck;

            ICard card = deck.BackStage.GetCardByUqId(placeCommand.UqId);

            try
            {
                this.gm.PutPiece(this.currentRegion, card, placeCommand.Col, placeCommand.Row, BattleContext.AI_SIMULATION);

                this.Next();
            }
            catch (System.Exception ex)
            {
                // On failure the simulation stops in ERROR with no Result set, and later turns are
                // not processed.
                this.Status = SimulatorState.ERROR;

                Debug.LogError(ex);
            }
        }

        /// <summary>
        /// Next turn.
        /// </summary>
        private void Next()
        {
            // The battle result is saved before the check so the simulation leaves it as it was
            // and the real battle state is not changed.
            BattleResult prevResult = this.gm.Battle.Result;

            if (this.gm.UpdateBattleResult())
            {
                BattleResult result = this.gm.Battle.Result;

                // Only CLEAR counts as a win; every other ending reason is reported as LOSE.
                result = result == BattleResult.CLEAR ? BattleResult.WIN : BattleResult.LOSE;

                Debug.Log(string.Format("[Simulation] Battle End :{0}", result));

                this.Status = SimulatorState.FINISH;
                this.Result = result;
                // Restored after the simulated result has been copied into Result.
                this.gm.Battle.SetResult(prevResult);
            }
            else
            {
                this.gm.Battle.SetResult(prevResult);

                this.ProcessTurn();
            }
        }
    }
}
