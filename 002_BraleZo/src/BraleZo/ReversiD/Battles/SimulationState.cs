/*
 * Plays one automated turn for whichever side is to move, then hands over to the next state.
 * StartTurn logs the board and passes if the mover has no puttable cell. Otherwise it draws and
 * asks GameAI for a placement, which arrives through a callback. Update polls until the command is
 * ready and then places it once. NextState ends the battle when a result is decided, or requests
 * SIMULATION again for the next turn.
 */
using System;
using System.Collections;

using UnityEngine;

using BraleZo.ReversiD.AI;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Utils;

using StateType = System.Int32;

namespace BraleZo.ReversiD.Battles
{
	/// <summary>
	/// Simulation state
	/// </summary>
	public class SimulationState : BattleState, IBattleState
	{
		IPlaceCommand placeCommand;
		/// <summary>
		/// Set once the command is taken, so repeated Update calls do not place the same piece
		/// twice.
		/// </summary>
		bool receivedCmd;
		Region currentRegion;

		public SimulationState(BattleMain main,
		                       BattleSnapShoot recoveryInfo = null) : base(main, recoveryInfo)
		{
		}

		bool hasPuttableCell
		{
			get
			{
				var battle = _main.GameMaster;
				// Checks the puttable cells of the side whose turn it is, not always the player's.
				return battle.IsPlayersTurn ? battle.HasPlayerPuttableCell : battle.HasOpponentPuttableCell;
			}
		}

		public override void Start()
		{
			StartTurn();
		}

		void StartTurn()
		{
			var battle = _main.GameMaster;
			currentRegion = battle.CurrentRegion;
			
			Debug.Log(string.Format("[Simulation] turn:{0} region:{1}\n" +
			               "--------------------\n{2}\n{3}\n{4}",
			               battle.TurnCount, currentRegion, 
			               battle.PlayersDeck.BackStage, battle.OpponentsDeck.BackStage, battle.Board));
			
			if (!hasPuttableCell)
			{
				Pass();
				return;
			}

			UnityUtils.StartCoroutine(Draw());
		}

		void Pass()
		{
			_main.GameMaster.Pass(BattleContext.PVP_AUTO_BATTLE);
			NextState();
		}

		IEnumerator Draw()
		{
			return Routine.Serial(
				Routine2.Log(string.Format("[Simulation] Draw {0}", currentRegion)),
				_main.GameMaster.Draw(currentRegion, BattleContext.PVP_AUTO_BATTLE),
				Routine.Func(() =>
				{
				    // The AI reports through this callback, possibly later. That is why Update
				    // polls placeCommand instead of placing here.
				    GameAI.PutPiece(
						_main.GameMaster, 
						(IPlaceCommand cmd) =>
						{
							placeCommand = cmd;
						});
				})
			);
		}

		public override void Update()
		{
			if(receivedCmd)
			{
				return;
			}
			
			if (placeCommand == null)
			{
				return;
			}

			if (!placeCommand.HasCommand)
			{
				return;
			}

			receivedCmd = true;
			PutPiece();
		}

		void PutPiece()
		{
			var battle = _main.GameMaster;
			// The card is looked up in the backstage of the deck that belongs to the current
			// region.
			var deck = (currentRegion == battle.PlayersRegion) ? 
				battle.PlayersDeck : battle.OpponentsDeck;
			var card = deck.BackStage.GetCardByUqId(placeCommand.UqId);

			try
			{
				battle.PutPiece(currentRegion, card,
				                placeCommand.Col, placeCommand.Row, BattleContext.PVP_AUTO_BATTLE);
				NextState();
			}
			catch (Exception ex)
			{
				Debug.LogError(ex);
				Pass();
			}
		}

		void NextState()
		{
			// UpdateBattleResult returning true means the battle has a result, so the loop stops
			// at END.
			if (_main.GameMaster.UpdateBattleResult())
			{
				Debug.Log(string.Format("[Simulation] Battle End :{0}", _gameMaster.Battle.Result));
				ChangeState(State.END);
				return;
			}

			ChangeState(State.SIMULATION);
		}
	}
}
