/*
 * Prepares a PvP match before play starts. Start disconnects if this player is offline, or if the
 * opponent is offline and this side is the guest; a host instead reports the opponent's disconnect
 * and continues. It then runs one coroutine chain that shows an indicator, fetches the board
 * definition, starts the game, plays music, sets up stamps, lets the host call the start API,
 * prepares the battle, loads assets, shows the loading view and finally switches to SETUP. The
 * chain is held in task so that Disconnect and the simulation branch of StartGame can stop it.
 */
using System;
using System.Collections;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;
using Screen = UnityEngine.Screen;

namespace BraleZo.ReversiD.Models
{
	public class PvPState : BattleState
	{
		Routine2 task;
		PvPLoadingView progressViewContainer;

		public PvPState(BattleMain main, BattleSnapShoot snapshoot = null) : base(main, snapshoot)
		{
			if (IsRecovering)
			{
				throw new Exception("復帰のケースでPvPステートになることはない");
			}
		}

		public override void Start()
		{
			// A fresh PvP snapshot is created when none was passed in, and the screen is kept
			// awake for the match.
			_snapshoot = _snapshoot ?? new BattleSnapShoot(GameMode.PVP);
			Screen.sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;
			PvP.Instance.PlayServer.SwitchPvPConnectionMethod();
			_main.UnListenOfflineEvent();

			if (_main.IsPlayerOffline)
			{
				Disconnect();
				return;
			}

			if (_main.IsOpponentOffline)
			{
				if (PvP.Instance.IsHost)
				{
					PvP.Instance.OnDisconnectOpponent(null, null);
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
				PvP.Instance.PlayServer.DisconnectPlayerHandler += OnDisconnectPlayer;
			}

			this.task = Routine2.Serial(
				Routine2.Func(() => NativeIndicatorUtils.Appear(0)),
				MainBattleBridge.GetGamePvPBoardDef(),
				Routine2.Func(StartGame),
				Routine2.Lazy(() => BattleBGM.PlayBattleBGM(_main.GameMaster)),
				Routine2.Func(() => { _main.GameMaster.BattleEnv.InitializeStampProxy(); }),
				Routine2.Lazy(CallAPI),
				Routine2.Lazy(ConcludePvP),
				Routine2.Func(NativeIndicatorUtils.Disappear),
				PreparePvPStartView(),
				Routine2.Lazy(ShowPvPStartView),
				Routine2.Func(() => ChangeState(BattleState.State.SETUP))
			);

			UnityUtils.StartCoroutine(task);
		}

		public override void TearDown()
		{
			if (ApplicationSettings.IsGameModePvP && PvP.Instance.PlayServer != null)
			{
				PvP.Instance.PlayServer.DisconnectPlayerHandler -= OnDisconnectPlayer;
			}
		}

		/// <summary>
		/// Stops the chain and the loading view's message task and aborts the start API before the
		/// base disconnect.
		/// </summary>
		protected override void Disconnect(string message = null)
		{
			UnityEngine.Debug.Log(string.Format("[PvP] PvPState.Disconnect: {0}", message));

			if (task != null)
			{
				task.Stop();
			}

			if (progressViewContainer != null)
			{
				progressViewContainer.StopMessageTask();
			}

			progressViewContainer = null;

			MainBattleBridge.AbortPvPStartAPI();
			base.Disconnect(message);
		}

		private void StartGame()
		{
			// A simulation match moves to the SIMULATION state, and the rest of the chain is
			// stopped, so the indicator that the chain would hide is hidden here.
			if (PvP.Instance.IsSimulation)
			{
				if (task != null)
				{
					task.Stop();
				}
				NativeIndicatorUtils.Disappear();
				ChangeState(State.SIMULATION);
				return;
			}

			_main.GameStart();
			var pvp = PvP.Instance;
			// Only the host decides who attacks first.
			if (pvp.IsHost)
			{
				_main.GameMaster.DecideAttackFirst();
			}
		}

		IEnumerator PreparePvPStartView()
		{
			return BattleWarmup.InitializeSwfBundles_PvPCommon();
		}

		IEnumerator ShowPvPStartView()
		{
			ApplicationUtils.RemoveIndicator();
			progressViewContainer = PvPLoadingView.Instance;
			progressViewContainer.SetNavLabel(PvP.Instance.PvPType);

			return progressViewContainer.Show();
		}

		/// <summary>
		/// The guest returns at once. The host yields each frame until the API's success callback
		/// clears the flag, while a failure goes to Disconnect instead.
		/// </summary>
		IEnumerator CallAPI()
		{
			var pvp = PvP.Instance;
			if (!pvp.IsHost)
			{
				yield break;
			}

			var waiting = true;
			UnityUtils.StartCoroutine(
				MainBattleBridge.CallPvPStartAPI
				(
					_main.GameMaster,
					() => { waiting = false; },
					Disconnect
				)
			);

			while (waiting)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Yields an empty routine outside PvP or when recovering; otherwise it prepares the battle
		/// with this state's snapshot.
		/// </summary>
		IEnumerator ConcludePvP()
		{
			if (!ApplicationSettings.IsGameModePvP)
			{
				return Routine2.Empty();
			}

			if (IsRecovering)
				return Routine2.Empty();

			return PvP.Instance.PrepareBattle(_main.GameMaster, this._snapshoot, Disconnect);
		}
	}
}
