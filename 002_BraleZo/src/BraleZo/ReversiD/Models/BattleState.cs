/*
 * Runs the battle as a set of state objects that share one static current state. ChangeState tears
 * down the active state, builds the subclass for the requested State with the same BattleMain and
 * snapshot, and starts it. The base Start, Update, DrawMockGUI and TearDown forward to that
 * current state, so any instance can act as the dispatcher. The board controller and battle menu
 * controller are static too, so they outlive each state change until Destroy clears them along
 * with the current state. Subclasses share helpers for the boss's opening lines, PvP disconnects,
 * the back key, HP bar syncing and picking the boss card.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

using BraleZo.ReversiD;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Controlers;
using BraleZo.ReversiD.Controllers;
using BraleZo.ReversiD.Meta;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Presentations.Pieces;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Stages;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Models
{
	public class BattleState : IBattleState
	{
		protected GameMaster _gameMaster;
		protected BattleMain _main;

	    /// <summary>
	    /// Handed on unchanged to every state that ChangeState builds; IsRecovering reads it.
	    /// </summary>
	    protected BattleSnapShoot _snapshoot;

	    /// <summary>
	    /// The one active state for all instances; ChangeState replaces it and Destroy clears it.
	    /// </summary>
	    private static BattleState state;
		/// <summary>
		/// Static so the board controller survives state changes; it is set in
		/// CreateBasicViewAndController and released only by DestroyBoardCntrl.
		/// </summary>
		protected static GameBoardControler _boardCntrl;
		protected static BattleMenuController _menuCntrl;

	    public BattleState (BattleMain main, BattleSnapShoot snapshoot = null)
		{
			_main = main;
			_gameMaster = _main.GameMaster;
	        _snapshoot = snapshoot;
		}

	    /// <summary>
	    /// Clears the shared controllers and drops the current state without calling its TearDown.
	    /// </summary>
	    public static void Destroy ()
	    {
			DestroyBoardCntrl();
			DestroyBattleMenu();

		    state = null;
	    }

        /// <summary>
        /// Builds the board and its controller right away with the main camera switched off, then
        /// returns a routine the caller must run. When this call first initializes the world, the
        /// routine loads the stage asset and, from the second try on, also resets the UI: TryCount
        /// 1 gives the stage only, and TryCount 2 gives the stage followed by UIPresentation.Reset.
        /// Otherwise the routine is empty.
        /// </summary>
        public IEnumerator CreateBasicViewAndController ()
        {
			Camera cam = Camera.main;
			cam.enabled = false;

			// Read before WorldScene.Initialize runs, so it reflects the state on entry.
			bool firstInit = WorldScene.IsInitialized == false;
            WorldScene.Initialize ();
	        GameBoardFactory.CreateGameBoard (WorldScene.World.transform);

	        _boardCntrl = new GameBoardControler (_main.GameMaster, GameBoardView.Instance);
	        _boardCntrl.Initialize ();

			cam.enabled = true;

	        if (firstInit)
	        {
				int battleId = _main.GameMaster.Battle.BattleID;
				int tryCount = _main.GameMaster.Battle.TryCount;

				return Routine.Serial (
					StageFactory.CreateStage (_main.GameMaster.BattleEnv.GetEnv (battleId).StageAssetId, 
						ApplicationSettings.IsGameModeFirstPlay),
					tryCount <= 1 ? Routine.Empty () : Routine.Func (UIPresentation.Reset));
	        }
	        else
	        {
		        return Routine.Empty ();
	        }
        }

		public static void DestroyBoardCntrl ()
		{
			if (_boardCntrl != null) {
				_boardCntrl.Destroy ();
			}
			_boardCntrl = null;
		}

	    public static BattleState CurrentState 
		{
			get { return state; }
		}

		protected bool IsRecovering
		{
			get { return _snapshoot != null && _snapshoot.IsRecovering; }
		}

        /// <summary>
        /// Because state is static, calling this on any instance replaces the global state. The old
        /// state is torn down before the new one is built and started.
        /// </summary>
        public void ChangeState (State stateType)
        {
            if (state != null)
            {
                state.TearDown ();
            }

			switch (stateType) {
			case State.START_UP:
				state = new StartupState (_main, _snapshoot);
				break;
			case State.SETUP:
				state = new BattleSetupState (_main, _snapshoot);
				break;
			case State.PLAYERS_TURN:
				// プレイヤーターンステート
				state = new PlayersTurnState (_main, _snapshoot);
				break;
			case State.OPPONENT_TURN:
				// 敵ターンステート
				state = new OpponentsTurnState (_main, _snapshoot);
				break;
			case State.END:
				// バトル結果画面表示ステート
				state = new BattleEndState (_main, _snapshoot);
				break;
			case State.GIVEUP:
				// 投降処理実行ステート
				state = new GiveupState (_main, _snapshoot);
				break;
            case State.START_PvP:
                // PvP対戦中ステート
                state = new PvPState (_main, _snapshoot);
                break;
            case State.START_QUEST:
				// Quest対戦中ステート
                state = new QuestState (_main, _snapshoot);
                break;
	        case State.SIMULATION:
		        state = new SimulationState (_main, _snapshoot);
		        break;
            }

            state.Start();
        }

        /// <summary>
        /// A subclass that is itself current skips the forward, which keeps it from calling itself;
        /// subclasses override these methods with their own behaviour.
        /// </summary>
        public virtual void Start ()
        {
			if (state != this) {
				state.Start ();
			}
        }

        public virtual void Update ()
        {
			if (state != this) {
				state.Update ();
			}
        }

        public virtual void DrawMockGUI ()
        {
			if (state != this) {
				state.DrawMockGUI ();
			}
        }

		public virtual void TearDown ()
		{
			if( state != this ){
				state.TearDown ();
			}
		}

		/// <summary>
		/// Shows the boss's lines only on the opening turn. In first-play mode that is TurnCount
		/// 11, and otherwise it is TurnCount 1 or lower. Nothing is shown in PvP, or when
		/// Serif_Before is null, empty or holds only blank values. The balloon then opens with
		/// interaction on, and the first-play sound runs alongside the lines. Each non-blank line
		/// is split on newlines and shown together with its boss action, and the routine waits for
		/// a tap before the next line. Finally interaction stops and the balloon is disposed.
		/// </summary>
		protected virtual IEnumerator BossSerif ()
		{
			if (ApplicationSettings.IsGameModeFirstPlay) {
				if (_gameMaster.TurnCount != 11) { // tutorialの場合、初回ダイアログが終了した後にセリフを表示するためTurnCount == 11 を起動条件とする
					return Routine.Empty ();
				}
			} else {
				if (_gameMaster.TurnCount > 1) { // 2回目以降は、先攻、後攻に関係なく、開始直後にボスセリフを表示するためTurnCount == 1 を起動条件とする
					return Routine.Empty ();
				}
			}

			BattleInitialInfo env = _main.GameMaster.BattleEnv;

			if (ApplicationSettings.IsGameModePvP) {
				return Routine.Empty ();
			}
			
			if (env.Serif_Before == null) {
				return Routine.Empty ();
			}

			if (env.Serif_Before.Count == 0) {
				return Routine.Empty ();
			}

			// For example, two entries that both have empty values count as 0, so no balloon is
			// created.
			if (env.Serif_Before.Count (s => string.IsNullOrEmpty (s.Value) == false) == 0) {
				return Routine2.Empty ();
			}

			// Created only after every early exit, so the balloon exists only when there is a line
			// to show.
			EnemyBalloon balloon = EnemyBalloon.Create ();

			return Routine.Serial (
				Routine.Func (() => {
					balloon.visible = true;
					UniSWFUtils.StartInteraction ();
				}),
				Routine.Parallel (
					ApplicationSettings.IsGameModeFirstPlay == false ? Routine.Empty () : Routine.Func (() => { AudioManager.PlayAudioEvent ("sfx_btl1000", false); }),
					Routine.Serial (
						env.Serif_Before
							.Select (s =>   string.IsNullOrEmpty (s.Value) == false
									? Routine.Parallel (
										balloon.AddBalloon (new System.Collections.Generic.List<string> (s.Value.Split ('\n'))),
										Routine2.Lazy (() => BossAction.DoExec (s.Action)), 
										balloon.ShowNext (),
										balloon.WaitTap ()
									)
											: Routine.Empty ()
							)
							.Cast<IEnumerator> ()
					)
				),
				Routine.Func (UniSWFUtils.StopInteraction),
				balloon.Dispose ());
		}
        

		/* ----- PvP切断ハンドラ共通処理 ----- */
		protected virtual void OnDisconnectPlayer (object sender, DisconnectPlayerEventArgs e)
		{
			Disconnect (e.Message);
		}

		/// <summary>
		/// Runs only for the active state, so a stale state's handler does nothing. It supplies an
		/// empty GameMaster when none exists so that Battle.Error can hold the message, with a
		/// default text when the message is empty. It then routes back to the battle top and moves
		/// to END.
		/// </summary>
		protected virtual void Disconnect (string message = null)
		{
			if (BattleState.CurrentState != this) {
				return;
			}

			Debug.Log (string.Format ("[PvP] 自分またはホストが切断した: <{0}>", message));

			// バトルを終わらせる
			PvP.Instance.Destroy ();
			BattleTransition.Instance.ResetStatus ();

			UniSWFUtils.StartInteraction ();

			if (_main.GameMaster == null) {
				_main.GameMaster = new GameMaster (null, null, null);
			}

			_main.GameMaster.Battle.Error = new Exception (string.IsNullOrEmpty (message) ? "通信が切断しました。\n(逆転オセロニアは通信状態の良いところでプレイしてください。)" : message);

			MainBattleBridge.SetBattleToMain (BattleToMain.BATTLE_TOP);
			this.ChangeState (State.END);
		}

		/* ----- UI対応 ----- */
		protected static void BuildBattleMenu (BattleInitialInfo env)
		{
			// Created once and reused by later states until DestroyBattleMenu.
			if (_menuCntrl == null)
			{
				_menuCntrl = BattleMenuController.Create (env);
			}
		}
		protected static void DestroyBattleMenu ()
		{
			if (_menuCntrl != null) {
				_menuCntrl.Destroy ();
			}
			_menuCntrl = null;
		}

        /// <summary>
        /// With no menu there is nothing to close, so it only unregisters the back key.
        /// </summary>
        protected void CloseBattleMenu ()
        {
	        if (_menuCntrl == null)
	        {
				EnabledBackHardKey (false);
		        return;
	        }

			_menuCntrl.Close (false);
        }

		protected virtual void EnabledBackHardKey (bool enabled) 
		{
			if (HardKeyInputService.Instance == null) {
				return;
			}

			if (enabled) {
				HardKeyInputService.Instance.RegisterBackEvent (OnBackHardKeyEvent);
			} else {
				HardKeyInputService.Instance.UnregisterBackEvent (OnBackHardKeyEvent);
			}
		}

		/// <summary>
		/// Ignored while an alert is up; otherwise it unregisters itself so a single back press is
		/// handled once. Subclasses do their own work first and then call this.
		/// </summary>
		protected virtual void OnBackHardKeyEvent (object sender, HardKeyBackEventArgs args)
		{
			// 何かアラートが表示されていたら何もしない
			if (BraleZo.ReversiD.Alerts.Alert.IsActive) {
				return;
			}

			EnabledBackHardKey (false);
		}

	    /// <summary>
	    /// Compares the deck's model HP with the HP bar for one side. On a mismatch it logs both
	    /// values and snaps the bar to the model without animation. PLAYER_AND_OPPONENT matches
	    /// neither branch.
	    /// </summary>
	    protected void CorrectHpBarView(PlayerType type)
	    {
			// ゲームが終わった後やGameMasterが存在しないときに呼ばれることがあるのでチェック
			if (_gameMaster == null) {
				return;
			}

			if (type == PlayerType.PLAYER && PlayerUI.Instance != null) 
			{
				int diff = Mathf.Abs (_gameMaster.PlayersDeck.CurrentHP - PlayerUI.Instance.Hpbar.Current);
				if (diff == 0) {
					return; // 同期確認
				}
				Debug.LogError ("mismatch Player's HP (model:" + _gameMaster.PlayersDeck.CurrentHP + " / view:" + PlayerUI.Instance.Hpbar.Current + ")");
				PlayerUI.Instance.Hpbar.Update_WithoutAnim (_gameMaster.PlayersDeck.CurrentHP);
	        } 
			else if (type == PlayerType.OPPONENT && EnemyUI.Instance != null) 
			{
				int diff = Mathf.Abs (_gameMaster.OpponentsDeck.CurrentHP - EnemyUI.Instance.Hpbar.Current);
				if (diff == 0) {
					return; // 同期確認
				}
				Debug.LogError ("mismatch Enemy's HP (model:" + _gameMaster.OpponentsDeck.CurrentHP + " / view:" + EnemyUI.Instance.Hpbar.Current + ")");
				EnemyUI.Instance.Hpbar.Update_WithoutAnim (_gameMaster.OpponentsDeck.CurrentHP);
	        }
	    }

		protected ICard GetBossCard ()
		{
			var deck = _gameMaster.OpponentsDeck;
			var bossImageIndex =  _gameMaster.BattleEnv.GetBossImageIndex (_gameMaster.Battle.BattleID);

			// Index 0 means the leader; for example, 3 selects deck.GetCardByIndex(3) instead.
			bool showLeaderCard = bossImageIndex == 0;
			if (!showLeaderCard) {
				Debug.Log (string.Format ("[Battle] デッキの{0}番目のキャラをボス画像として使用", bossImageIndex));
			}

			return (showLeaderCard) ? deck.Leader : deck.GetCardByIndex (bossImageIndex);
		}
	}
}
