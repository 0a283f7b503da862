/*
 * Runs the opening of a PvP battle up to the SETUP state. Start checks whether either side is
 * offline, subscribes to player disconnects, and then builds one serial Routine2 pipeline. The
 * pipeline loads the board, starts the game, plays BGM, prepares the battle, runs the host-only
 * start API, shows the loading view and records history. The running pipeline is kept in `task` so
 * that CancelBattle and Disconnect_Host can stop it. Disconnect_Host swaps it for a recovery
 * routine that rebuilds the tail of the pipeline. TearDown removes the disconnect handler.
 */
using System;
using System.Collections;

using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Chat;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Battles.Models;

using StateType = System.Int32;

namespace BraleZo.ReversiD.Battles
{
	/// <summary>
	/// Operational state
	/// </summary>
	public class PvPState : BattleState, IBattleState
	{
		Routine2 task;
		PvPLoadingView progressViewContainer;

		public PvPState(BattleMain main,  BattleSnapShoot snapshoot = null) : base(main, snapshoot)
		{
			// Recovery never reaches this state, so a recovering snapshot fails at construction.
			if (IsRecovering) 
			{
				throw new Exception("復帰のケースでPvPステートになることはない");
			}
		}

		public override void Start()
		{
			_snapshoot = _snapshoot ?? new BattleSnapShoot(GameMode.PVP);
			// Keeps the device from sleeping while waiting on the network during matchmaking and
			// play.
			UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;

			if(!PvP.Instance.IsOpponentNPC) PvP.Instance.PlayServer.SwitchPvPConnectionMethod();

			_main.UnListenOfflineEvent();

			if(_main.IsPlayerOffline) 
			{
				Disconnect();
				return;
			}
			// When the opponent is gone before battle data arrives, the host carries on through
			// OnDisconnectOpponent. A guest has no battle data and leaves.
			if(_main.IsOpponentOffline)
			{
				//バトルマスター受信以前に相手が切断
				if(PvP.Instance.IsHost)
				{
					PvP.Instance.OnDisconnectOpponent( null, null );
				}
				else
				{
					UnityEngine.Debug.Log("[PvP] ホストがバトル情報送信前に離脱した.ゲストは進行不能なのでメインに戻る.");
					Disconnect("バトルが始まる前に相手が離脱しました。");
					return;
				}
			}

			if (ApplicationSettings.IsGameModePvP)
			{
				PvP.Instance.PlayServer
					.DisconnectPlayerHandler += this.OnDisconnectPlayer;
			}

			// Steps wrapped in Lazy are handed over as delegates rather than called here. That
			// lets them read state made by earlier steps, such as the GameMaster set up by
			// StartGame.
			task = Routine2.Serial(
				Routine2.Func(() => { NativeIndicatorUtils.Appear(0.0f); }),
				MainBattleBridge.GetGameBoardDef(),
				Routine2.Func(StartGame), 
				Routine2.Lazy(() => { return BattleBGM.PlayBattleBGM(_main.GameMaster); }),
				Routine2.Func(() =>
				{
					_main.GameMaster.BattleEnv.InitializeStampProxy();
				}),
				Routine2.Lazy(PreparingPvP),
				Routine2.Lazy(CallAPI),
				Routine2.Lazy(StartingPvP),
				Routine2.Func(NativeIndicatorUtils.Disappear),
				PreparePvPStartView(),
				Routine2.Lazy(ShowPvPStartView),
				Routine2.Func(StartRecording),
				Routine2.Func(() =>
				{
					// The disconnect callback goes to BattleState.CurrentState, so it reaches
					// whichever state is active when the check fails, not necessarily this one.
					PvP.Instance.StartPvPStatusCheck(this._main.GameMaster.Battle, 
						(string msg) => { BattleState.CurrentState.Disconnect(msg); });
				}),
				Routine2.Func(() =>
				{
					ChangeState(State.SETUP);
				})
			
			);
			UnityUtils.StartCoroutine(task);
		}

		public override void TearDown()
		{
			// PlayServer is checked for null before removing the handler, so tearing down without
			// a server does not throw.
			if (ApplicationSettings.IsGameModePvP
				&& PvP.Instance.PlayServer != null)
			{
				PvP.Instance.PlayServer
					.DisconnectPlayerHandler -= this.OnDisconnectPlayer;
			}
		}



		/// <summary>
		/// Stops the pipeline, records the message as the battle error, resets the transition and
		/// UI interaction, and ends the battle.
		/// </summary>
		void Failure(string message) 
		{
			CancelBattle();

			_main.GameMaster.Battle.Error = new Exception(message);
			BattleTransition.Instance.ResetStatus();
			UniSWFUtils.StartInteraction();

			if (_main.GameMaster == null) 
			{
				_main.GameMaster = new GameMaster(null, null, null, null);
			}
			
			ChangeState(State.END);
		}

		internal override void Disconnect(string message=null)
		{
			CancelBattle();
			base.Disconnect(message);
		}

		/// <summary>
		/// Stops the pipeline, stops the loading view's message routine and drops the view, then
		/// aborts any pending PvP start API call.
		/// </summary>
		void CancelBattle()
		{
            if (task != null) task.Stop();

			if(progressViewContainer != null)
			{
				progressViewContainer.StopMessageTask();
			}
			progressViewContainer = null;
			MainBattleBridge.AbortPvPStartAPI();
		}

		/// <summary>
		/// Given to StartBattle as its callback. It replaces the current pipeline with the recovery
		/// routine instead of running both.
		/// </summary>
		void Disconnect_Host()
		{
			if(task != null) task.Stop();
			task = Routine2.FromEnumerator( TryContinueGuestTask() );
			UnityUtils.StartCoroutine( task );
		}

		IEnumerator TryContinueGuestTask()
		{
			var pvp = PvP.Instance;

			bool resultReceived = false, error = false;
			
			// The owner is the host's ID and self is the guest's. For example, a host passes
			// (PlayerID, OpponentID) and a guest passes (OpponentID, PlayerID).
			var ownerStableID = pvp.IsHost ? pvp.PlayerID : pvp.OpponentID;

			var selfStableID = pvp.IsHost ? pvp.OpponentID : pvp.PlayerID;

			MainBattleBridge.CallPvPRecovery( ownerStableID, selfStableID, 
				(startModel) => {
					var battle = _main.GameMaster;
					battle.Battle.Start(startModel.BattleNo);
					PvP.Instance.SetCupBattleInfo(
						startModel.OwnerContinuousWinCount, startModel.OpponentContinuousWinCount, 
						startModel.OwnerRanking, startModel.OpponentRanking);
					battle.BattleEnv.SetAvailableStamp( startModel.StampNode,false );
					resultReceived = true;
				},
				(error_)=>{
					error = true;
				});
			
			yield return null;
			
			// Polls once per frame until either the success callback or the error callback has set
			// its flag.
			while( resultReceived == false && error == false ) 
			{
				yield return null;
			}
			
			if(resultReceived)
			{
				// On success, replays only the closing steps of the Start pipeline, from hiding
				// the indicator to entering SETUP.
				task = Routine2.Serial(
					Routine2.Func(NativeIndicatorUtils.Disappear), 
					PreparePvPStartView(), 
					Routine2.Lazy(ShowPvPStartView),
					Routine2.Func( StartRecording ),
					Routine2.Func(() => { ChangeState(State.SETUP); } )
				);
				UnityUtils.StartCoroutine(task);
			} 
			else if(error)
			{
				Disconnect("バトルが始まる前に相手が離脱しました。");
			}
		
		}

		/// <summary>
		/// A simulation leaves for SIMULATION before GameStart. Only the host decides who attacks
		/// first.
		/// </summary>
		void StartGame() 
		{
			if (PvP.Instance.IsSimulation)
			{
				ChangeState(State.SIMULATION);
				return;
			}

			_main.GameStart();
			var pvp = PvP.Instance;
			if (pvp.IsHost)
			{
				_main.GameMaster.DecideAttackFirst();
			}
		}


		IEnumerator PreparePvPStartView() {
			return ReversiD.Presentations.BattleWarmup.InitializeSwfBundles_PvPCommon();
		}
		
		IEnumerator ShowPvPStartView()
		{
			ApplicationUtils.RemoveIndicator();

			progressViewContainer = PvPLoadingView.Instance;
			progressViewContainer.SetNavLabel(PvP.Instance.PvPType);
			return progressViewContainer.Show();
		}
		IEnumerator CallAPI() 
		{
			var pvp = PvP.Instance;
			// Guests skip the start API entirely. The host blocks the pipeline until the success
			// callback clears `waiting`.
			if (!pvp.IsHost) yield break;
			
			bool waiting = true;
			UnityUtils.StartCoroutine(MainBattleBridge.CallPvPStartAPI(_main.GameMaster, 
				() =>
				{
					waiting = false;
				},
				(error) => {
					//ホスト/通信エラー:ゲーム進行不可 ゲストまたはクライアントエラー:ゲーム進行可能
					if(task != null) task.Stop();
					if(_main.GameMaster.Battle.IsBattleStartFailed){
						Failure(error);
					} else {
						Disconnect(error);
					}
				}));
			
			while (waiting) yield return null;
		}
		

		/// <summary>
		/// Outside PvP mode or while recovering, an empty routine stands in so the pipeline step
		/// still completes.
		/// </summary>
		IEnumerator PreparingPvP() {
			if (!ApplicationSettings.IsGameModePvP) return Routine2.Empty();
			if (IsRecovering) return Routine2.Empty();
			return PvP.Instance.PrepareBattle(_main.GameMaster, _snapshoot, Disconnect);
		}

		IEnumerator StartingPvP() {
			if (!ApplicationSettings.IsGameModePvP) return Routine2.Empty();
			if (IsRecovering) return Routine2.Empty();
			return PvP.Instance.StartBattle(_main.GameMaster, _snapshoot, this.Disconnect_Host);
		}

		void StartRecording() {
			var battle = _main.GameMaster;
			
			//自分のターンが先かどうか
			State firstTurn = battle.HasPlayerInitiative ? State.PLAYERS_TURN : State.OPPONENT_TURN;
			
			PvP.SavePvPHistory(firstTurn, battle, _snapshoot);
			
			battle.OnPreparePvPBattle();
		}

	}
}
