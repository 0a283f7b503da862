/*
 * Drives the battle as a state machine. One static current state is replaced by ChangeState, which
 * tears down the old state, builds the subclass for the requested State and starts it. The base
 * instance forwards Start, Update, DrawMockGUI and TearDown to the current state whenever it is
 * not itself that state, so a driver can hold one BattleState and call through it. The board
 * controller and battle menu controller are static and shared by all states, and Destroy releases
 * both along with the current state. Subclasses reuse the helpers here for disconnection, the back
 * hard key, HP bar correction, the boss's opening lines and the boss image card.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Battles.Presentations.Pieces;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Controlers;
using BraleZo.ReversiD.Controllers;
using BraleZo.ReversiD.Meta;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Stages;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models {
  public class BattleState : IBattleState {
    protected GameMaster _gameMaster;
    protected BattleMain _main;
    protected BattleSnapShoot _snapshoot;

    /// <summary>
    /// The active state, shared by every instance, so any state can reach its successor through
    /// ChangeState or CurrentState.
    /// </summary>
    private static BattleState state;

    /// <summary>
    /// Static so the controllers outlive individual state objects; the board controller is created
    /// in CreateBasicViewAndController and released by DestroyBoardCntrl.
    /// </summary>
    protected static BraleZo.ReversiD.Controlers.GameBoardControler _boardCntrl;
    protected static BraleZo.ReversiD.Controllers.BattleMenuController _menuCntrl;

    public BattleState(BattleMain main, BattleSnapShoot snapshoot = null) {
      _main = main;
      _gameMaster = _main.GameMaster;
      _snapshoot = snapshoot;
    }

    public static void Destroy() {
      DestroyBoardCntrl();
      DestroyBattleMenu();
      state = null;
    }

    /// <summary>
    /// Disables the main camera while the world scene and board are built, then re-enables it. The
    /// returned routine does work only when this call performed the WorldScene initialization: it
    /// builds the stage for the battle's environment, and then, if TryCount is above 1 (a retry),
    /// resets the UI. In every other case it returns an empty routine. The caller must run the
    /// returned enumerator for the stage to appear.
    /// </summary>
    public System.Collections.IEnumerator CreateBasicViewAndController() {
      Camera mainCamera = Camera.main;
      mainCamera.enabled = false;

      // Read before Initialize is called, so the flag reflects the state before this call.
      bool isInitWorldScene = !WorldScene.IsInitialized;
      WorldScene.Initialize();
      GameBoardFactory.CreateGameBoard(WorldScene.World.transform);
      _boardCntrl = new GameBoardControler(_main.GameMaster, GameBoardView.Instance);
      _boardCntrl.Initialize();

      mainCamera.enabled = true;
      if (isInitWorldScene) {
        var battleID = _main.GameMaster.Battle.BattleID;
        var tryCount = _main.GameMaster.Battle.TryCount;
        return Routine.Serial(
          StageFactory.CreateStage(_main.GameMaster.BattleEnv.GetEnv(battleID).StageAssetId, ApplicationSettings.IsGameModeFirstPlay),
          tryCount <= 1 ? Routine.Empty() : Routine.Func(UIPresentation.Reset)
        );
      }
      return Routine.Empty();
    }

    public static void DestroyBoardCntrl() {
      if (_boardCntrl != null) {
        _boardCntrl.Destroy();
      }
      _boardCntrl = null;
    }

    #region Property

    public static BattleState CurrentState { get { return state; } }
    protected bool IsRecovering { get { return _snapshoot != null && _snapshoot.IsRecovering; } }

    #endregion Property

    /// <summary>
    /// The previous state is torn down before the new one is constructed and started. Each new
    /// state receives the same BattleMain and snapshot, so recovery data carries across
    /// transitions.
    /// </summary>
    public void ChangeState (State stateType) {
      if (state != null) { state.TearDown(); }

      var nextState = stateType;
      switch (nextState) {
        case State.START_UP:    state = new StartupState(_main, _snapshoot); break;
        case State.SETUP:       state = new BattleSetupState(_main, _snapshoot); break;
        case State.PLAYERS_TURN:  state = new PlayersTurnState(_main, _snapshoot); break;
        case State.OPPONENT_TURN: state = new OpponentsTurnState(_main, _snapshoot); break;    
        case State.END:           state = new BattleEndState(_main, _snapshoot); break;
        case State.GIVEUP:        state = new GiveupState(_main, _snapshoot); break;
        case State.START_PvP:       state = new PvPState(_main, _snapshoot); break;
        case State.START_QUEST:     state = new QuestState(_main, _snapshoot); break;
        case State.SIMULATION:      state = new SimulationState(_main, _snapshoot); break;
      }
      state.Start();
    }

    /// <summary>
    /// In the base instance these forward to the current state. The guard keeps a subclass that
    /// does not override a method from calling itself endlessly when it is the current state.
    /// </summary>
    public virtual void Start() {
      if (state != this) { state.Start(); }
    }

    public virtual void Update() {
      if (state != this) { state.Update(); }
    }

    public virtual void DrawMockGUI() {
      if (state != this) { state.DrawMockGUI(); }
    }

    public virtual void TearDown() {
      if (state != this) { state.TearDown(); }
    }

    /// <summary>
    /// Returns the boss's pre-battle lines as a routine, or an empty routine when they do not
    /// apply. In first-play mode they play only on turn 11, otherwise only while TurnCount is at
    /// most 1, and never in PvP. Example: outside first play, TurnCount 2 yields an empty routine.
    /// </summary>
    protected virtual IEnumerator BossSerif() {
      if (ApplicationSettings.IsGameModeFirstPlay) {
        if (_gameMaster.TurnCount != 11) {
          return Routine2.Empty();
        }
      } else {
        if (_gameMaster.TurnCount > 1) {
          return Routine2.Empty();
        }
      }

      if (ApplicationSettings.IsGameModePvP) {
        return Routine2.Empty();
      } else {
        var serifBefore = _main.GameMaster.BattleEnv.BossSerif.GetSerifBefore();
        if (serifBefore.Length == 0) {
          return Routine2.Empty();
        }
        // Each line is split on newlines into balloon pages. For each line, the boss action runs
        // lazily alongside the balloon display and the tap wait, and the lines play one after
        // another. Interaction is started before the lines and stopped after them, and the balloon
        // is disposed last.
        var balloon = EnemyBalloon.Create();
        return Routine2.Serial(
          Routine2.Func(() => {
            balloon.visible = true;
            UniSWFUtils.StartInteraction();
          }),
          Routine2.Parallel(
            ApplicationSettings.IsGameModeFirstPlay
              ? Routine2.Func(() => { AudioManager.PlayAudioEvent("sfx_btl1000"); })
              : Routine2.Empty(),
            Routine2.Serial(
              serifBefore
                .Select((serif) => {
                  return Routine2.Parallel(
                    balloon.AddBalloon(new List<string>(serif.Value.Split('\n'))),
                    Routine2.Lazy(() => BossAction.DoExec(serif.Action)),
                    balloon.ShowNext(),
                    balloon.WaitTap());
                })
                .Cast<IEnumerator>()
            )),
          Routine2.Func(UniSWFUtils.StopInteraction),
          balloon.Dispose());
      }
    }

    protected virtual void OnDisconnectPlayer(object sender, DisconnectPlayerEventArgs e) {
      Disconnect(e.Message);
    }

    /// <summary>
    /// Does nothing unless called on the current state, so a stale state that still receives
    /// disconnect events stays inert. Otherwise it points the main bridge back to the battle top
    /// and tears down PvP and the transition status. It then stores the message, or a default
    /// notice when the message is empty, as the battle error and moves to END.
    /// </summary>
    internal virtual void Disconnect(string message = null) {
      if (CurrentState != this) {
        return;
      }

      Debug.Log(string.Format("[PvP] 自分またはホストが切断した: <{0}>", message));

      MainBattleBridge.SetBattleToMain(BattleToMain.BATTLE_TOP);
      PvP.Instance.Destroy();
      BattleTransition.Instance.ResetStatus();

      UniSWFUtils.StartInteraction();

      // A placeholder GameMaster is built when none exists, so the error can be stored on its
      // Battle.
      if (_main.GameMaster == null) {
        _main.GameMaster = new GameMaster(null, null, null, null);
      }

      string alert = string.IsNullOrEmpty(message) ? "通信が切断しました。\n(逆転オセロニアは通信状態の良いところでプレイしてください。)" : message;
      _main.GameMaster.Battle.Error = new Exception(alert);
      ChangeState(State.END);
    }

    #region BattleMenu

    /// <summary>
    /// Creates the shared menu only once; later calls keep the existing controller and ignore env.
    /// </summary>
    protected static void BuildBattleMenu(BattleInitialInfo env) {
      if (_menuCntrl == null) {
        _menuCntrl = BattleMenuController.Create(env);
      }
    }

    protected static void DestroyBattleMenu() {
      if (_menuCntrl != null) {
        _menuCntrl.Destroy();
      }
      _menuCntrl = null;
    }

    /// <summary>
    /// With a menu, closing is delegated to it; without one, only the back hard key handler is
    /// unregistered.
    /// </summary>
    protected void CloseBattleMenu() {
      if (_menuCntrl != null) {
        _menuCntrl.Close(false);
      } else {
        EnabledBackHardKey(false);
      }
    }

    #endregion BattleMenu

    #region HardKeyInput
    /// <summary>
    /// Does nothing when the hard key service is absent. The handler is bound to this instance, so
    /// each state that registers it must also unregister it.
    /// </summary>
    protected virtual void EnabledBackHardKey(bool enabled) {
      if(HardKeyInputService.Instance == null) {return;}
      if(enabled) {
        HardKeyInputService.Instance.RegisterBackEvent(OnBackHardKeyEvent);
      } else {
        HardKeyInputService.Instance.UnregisterBackEvent(OnBackHardKeyEvent);
      }
    }

    /// <summary>
    /// Ignores the key while an alert is showing; otherwise it unregisters itself, so one
    /// registration handles one press.
    /// </summary>
    protected virtual void OnBackHardKeyEvent(object sender, HardKeyBackEventArgs args) {
      if(Alerts.Alert.IsActive) {return;}
      EnabledBackHardKey(false);
    }
    #endregion

    #region HP Sync
    /// <summary>
    /// Compares the model HP with the HP bar for the given side. On any difference, it logs the
    /// mismatch and snaps the bar to the model value without animation. Example: model 120 and bar
    /// 150 logs a mismatch and sets the bar to 120. Other PlayerType values, or a missing UI
    /// instance, do nothing.
    /// </summary>
    protected void CorrectHpBarView(PlayerType type) {
      if(_gameMaster == null) {return;}
      if(type == PlayerType.PLAYER && PlayerUI.Instance != null) {
        var isMismatch = Math.Abs(_gameMaster.PlayersDeck.CurrentHP - PlayerUI.Instance.Hpbar.Current);
        if (isMismatch == 0) {return;}
        Debug.LogError("mismatch Player's HP (model:" + _gameMaster.PlayersDeck.CurrentHP + " / view:" + PlayerUI.Instance.Hpbar.Current + ")");
        PlayerUI.Instance.Hpbar.Update_WithoutAnim(_gameMaster.PlayersDeck.CurrentHP);
      } else if(type == PlayerType.OPPONENT && EnemyUI.Instance != null) {
          var isMismatch = Math.Abs(_gameMaster.OpponentsDeck.CurrentHP - EnemyUI.Instance.Hpbar.Current);
          if (isMismatch == 0 ) {return;}
          Debug.LogError("mismatch Enemy's HP (model:" + _gameMaster.OpponentsDeck.CurrentHP + " / view:" + EnemyUI.Instance.Hpbar.Current + ")");
          EnemyUI.Instance.Hpbar.Update_WithoutAnim(_gameMaster.OpponentsDeck.CurrentHP);
      }
    }
    #endregion
    #region Get Data
    /// <summary>
    /// The boss image index for the battle picks the card: 0 means the deck leader, and any other
    /// value is passed to GetCardByIndex as is.
    /// </summary>
    protected ICard GetBossCard() {
      MutableDeckModel model = _gameMaster.OpponentsDeck;
      int index = _gameMaster.BattleEnv.GetBossImageIndex(_gameMaster.Battle.BattleID);
      bool isLeader = index == 0;

      if (!isLeader) {
        Debug.Log("[Battle] デッキの" + index + "番目のキャラをボス画像として使用");
      }

      if (isLeader) {
        ICard card = model.Leader;
        return card;
      } else {
        return model.GetCardByIndex(index);
      }
    }
    #endregion
  }
}
