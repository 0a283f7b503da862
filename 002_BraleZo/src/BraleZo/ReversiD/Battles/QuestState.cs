/*
 * Runs the opening of a quest battle as one serial Routine2 pipeline. The steps load the board
 * definition unless coming from the intro, build both decks, start the game, place preset
 * characters on recovery, rebuild the summon cache and call the battle-start API. The pipeline
 * then shows the start view, plays BGM and shows the first-time bonus. NextState then picks END,
 * SIMULATION or SETUP. Static OpponentHP carries an opponent HP value into StartGame and is
 * cleared there and in TearDown. An API error stops the pipeline through Failure, which jumps
 * straight to NextState.
 */
using System;
using System.Collections;
using System.Linq;

using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Chat;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Utils;

using StateType = System.Int32;
using BraleZo.ReversiD.Skills;

namespace BraleZo.ReversiD.Battles
{
	/// <summary>
	/// Operational state
	/// </summary>
	public class QuestState : BattleState, IBattleState
	{
		Routine2 task;
		
		public QuestState(BattleMain main, BattleSnapShoot recoveryInfo = null) : base(main, recoveryInfo)
		{
		}

		/// <summary>
		/// Static, so it outlives this state instance. StartGame writes it onto the opponent deck
		/// only when it is positive.
		/// </summary>
		public static int OpponentHP { get; set; }

		public override void Start()
		{
			_snapshoot = _snapshoot ?? new BattleSnapShoot(GameMode.QUEST);
			
			task = Routine2.Serial(
				MainBattleBridge.FromIntro ? Routine2.Empty() : MainBattleBridge.GetGameBoardDef(), 
				GetPlayers(),
				Routine2.Func(StartGame), 
				Routine2.Lazy(() => { return IsFirstLoadingEachBattle ?
					Routine2.Lazy(() => { return BoardArrangement.SetPresetCharacter(_main.GameMaster); } ) : 
					Routine2.Empty(); }),
				Routine2.Func(LoopSummonTask),
				Routine2.Func(() =>
				{
					_main.GameMaster.BattleEnv.InitializeStampProxy();
				}),
				Routine2.Lazy(CallAPI), 
				BattleWarmup.InitializeSwfBundles_QuestStart(),
				Routine2.Lazy(ShowBattleStartView), 
				Routine2.Lazy(() => { return BattleBGM.PlayBattleBGM(_main.GameMaster); }),
				ShowFirstTimeBonus(),
				Routine2.Func(NextState)
			);

			UnityUtils.StartCoroutine(task);
		}

		bool IsFirstLoadingEachBattle
		{
			get
			{
				// True only outside PvP mode, with a snapshot whose recovery state is RETRY,
				// NORMAL or NEXT_BATTLE recovering.
				return !ApplicationSettings.IsGameModePvP &&
					_snapshoot != null &&
					(_snapshoot.RecoveryState == RecoveryState.RETRY_RECOVERING || 
					_snapshoot.RecoveryState == RecoveryState.NORMAL_RECOVERING ||
					_snapshoot.RecoveryState == RecoveryState.NEXT_BATTLE_RECOVERING);
			}
		}

		IEnumerator ShowBattleStartView()
		{
			if(_main.GameMaster.Battle.IsInvalidBattle) return Routine2.Empty();
			if (ApplicationSettings.IsGameModeFirstPlay) return Routine2.Empty();

			// The start view is shown only when the piece atlas is not yet prepared, or when the
			// previous battle has been tried more than once.
			var showStartView = !PieceAtlas.IsPrepared ||
				(_main.PrevBattle != null && _main.PrevBattle.TryCount > 1);
			if (!showStartView) return Routine2.Empty();

			ApplicationUtils.RemoveIndicator();

			var battleEnv = _main.PrevBattleEnv;
			return Routine2.Serial(
				Routine2.Func(() =>
				{
					BattleStartView.Create(
						battleEnv.AreaEnv,
						battleEnv.AreaID,
						battleEnv.AreaBossTribe,
						String.IsNullOrEmpty(battleEnv.StageID) ? 0 : int.Parse(new System.Collections.Generic.List<string>(battleEnv.StageID.Split(new System.Char[] { '-' })).Last()),
                        battleEnv.AreaName ?? string.Empty,
						battleEnv.StageName ?? string.Empty,
						battleEnv.IsEvent);
				}),
				Routine2.Lazy(() => {return BattleStartView.Instance.Show();})
			);
		}

		IEnumerator GetPlayers()
		{
			// When recovering, the decks come from the snapshot, so no build is requested.
			// Otherwise both builds run and the loop waits for both callbacks.
			if (IsRecovering) yield break;

			ImmutableDeckModel player = null;
			ImmutableDeckModel opponent = null;
			var isInitialBuild = !DeckRegistry.Instance.HasEnemyDecks;
			
			var battleId = _main.PrevBattle.BattleID;
			
			MainBattleBridge.BuildDeck(_main.PrevBattleEnv, battleId, true, isInitialBuild, 
				(ImmutableDeckModel p) => { player = p; });

			MainBattleBridge.BuildDeck(_main.PrevBattleEnv, battleId, false, isInitialBuild, 
				(ImmutableDeckModel p) => { opponent = p; });
			
			while (player == null || opponent == null) yield return null;
			
		}

		void StartGame()
		{		
			// GameStart runs for a fresh start and for two recovery cases. Any other recovery
			// keeps the restored GameMaster untouched.
			if(this._snapshoot.IsRecovering && _snapshoot.IsRetryWithComsumedStartDust)
			{
				// スタートダスト消費済みのリトライを復帰した場合
				OpponentHP = _snapshoot.GameMaster.OpponentsDeck.CurrentHP;
				_main.GameStart(); // HACK for リトライのスタートダスト消費対策
			}
			else if(this._snapshoot.IsRecovering && this._snapshoot.IsStartupOnMultipleBattleStage)
			{
				// バトルステージから、復帰した場合
				_main.GameStart();
			}
			else if(!this.IsRecovering)
			{
				// バトルを開始した場合
				_main.GameStart();
			}
			
			// In the consumed-dust retry case, the HP is read from the snapshot before GameStart
			// and written back after it.
			if (OpponentHP>0) _main.GameMaster.OpponentsDeck.CurrentHP = OpponentHP;
			OpponentHP = 0;		//一時変数はクリアしておく

			//バトル開始したら光るナビのヒットエリアを解除しておく
			var g = UnityEngine.GameObject.Find("chatHitArea");
			if (g != null)
			{
				g.SetActive(false);
			}
		}

		/// <summary>
		/// 召喚タスクの実行
		/// </summary>
		void LoopSummonTask()
		{
			// Only a recovered board needs this. The summon cache is rebuilt from the skills of
			// every card already on the board.
			if (!IsRecovering) return;
			_main.GameMaster.Board.FilledCells.ToList().ForEach(cell =>
			{
				if (!cell.HasCard) return;
				
				var card = cell.Card;
				var primary = card.Skill_Primary;
				var secondary = card.Skill_Secondary;
				
				SummonsRegistory.AddCacheIfSummonedIsSummoner(primary, secondary, card);
			});
		}

		IEnumerator CallAPI()
		{
			// No API call for first play, recovery, or a battle already marked started.
			if (ApplicationSettings.IsGameModeFirstPlay || IsRecovering || _main.GameMaster.Battle.IsStarted)
			{	
				return Routine2.Empty();
			}
			
			// コアバトル開始のAPIを呼ぶ前にスナップショットを取得しておく、
			// API呼んでシャードが減った時点でDisconnect扱い、シャードは減ってたらリトライ入ってしまうため、
			// 通信中に接続切れた場合のスナップショットはシャードが減ってるものになってないといけない＞事前に取得
			_snapshoot.RecordSnapshoot(State.START_QUEST, _main.GameMaster, RecoveryState.NORMAL_RECOVERING, true, false);
			return
				MainBattleBridge.CallBattleStartAPI(_main.GameMaster,
					() =>
					{
						// A second snapshot is taken once the API succeeds, with the same state
						// and flags.
						_snapshoot.RecordSnapshoot(State.START_QUEST, _main.GameMaster, RecoveryState.NORMAL_RECOVERING, true, false);
					},
					(error) =>
					{
						// The error message becomes the battle error, and Failure hands over to
						// NextState.
						_main.GameMaster.Battle.Error = new Exception(error.Message);
						Failure();
					});
		}

		IEnumerator ShowFirstTimeBonus()
		{
			return Routine2.Func(() =>
			{
				if (_main.GameMaster.Battle.HaveChanceFirstPlayReward && BattleStartView.Instance != null)
				{	
					BattleStartView.Instance.ShowFirstTimeBonus();
				}
			});
		}

		void NextState()
		{
			// An invalid battle ends here instead of continuing to setup or simulation.
			if (_main.GameMaster.Battle.IsInvalidBattle)
			{
				ChangeState(State.END);
				return;
			}

			ChangeState(PvP.Instance.IsSimulation ? State.SIMULATION : State.SETUP);
		}

		public override void TearDown()
		{
			OpponentHP = 0;
		}

		void Failure()
		{
			if (task != null) task.Stop();
			task = null;
			NextState();
		}
	}
}
