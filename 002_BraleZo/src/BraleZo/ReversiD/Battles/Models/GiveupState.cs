/*
 * Handles the give-up confirmation screen. Start locks the pieces and enables UI interaction, then
 * runs three steps in order: it loads the give-up SWF bundles, clears both status icon rows, and
 * shows a result view with rewards while both side UIs slide out. A tap on retry, or the back key,
 * reverts the give-up and returns to the player's turn. A tap on give-up records both HPs and the
 * turn count as a give-up result and moves to END. TearDown removes the view only when the result
 * is not GIVEUP, and it always stops interaction and unregisters the back key.
 */
using System;
using System.Collections;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Battles.Presentations.Pieces;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Meta;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models {
  public class GiveupState : BattleState, IBattleState {
    private BattleClearView giveupView;

    public GiveupState(BattleMain main, BattleSnapShoot recoveryInfo = null) : base(main, recoveryInfo) {}

    public override void Start() {
      UniSWFUtils.StartInteraction();
      PieceInteractionProxy.Instance.SetEnabledAllPiece(new PieceMessage(_gameMaster, false));
      CharaDetailPresentation.Hide();
      UnityUtils.StartCoroutine(Routine.Serial(
        BattleWarmup.InitializeSwfBundles_BattleGiveup(),
        CleanBattleUI(),
        ShowGiveUpView()
      ));
    }

    public override void TearDown() {
      if(_gameMaster.Battle.Result != BattleResult.GIVEUP) { UniSWFUtils.RemoveFromDisplayList(giveupView); }
      UniSWFUtils.StopInteraction();
      EnabledBackHardKey(false);
    }

    private IEnumerator CleanBattleUI() {
      PlayerUI.Instance.Icon_status.Clear();
      EnemyUI.Instance.Icon_status.Clear();
      yield return null;
    }

    /// <summary>
    /// lazy starts as an empty parallel routine and is filled inside the Func step. This way the
    /// BGM, the view display and the tap wait are built only after the view exists, yet they still
    /// run in parallel with the slide-out.
    /// </summary>
    private IEnumerator ShowGiveUpView() {
      Routine lazy = Routine.Parallel();
      BattleInitialInfo battleEnv = _gameMaster.BattleEnv;
      return Routine.Serial(
        Routine.Func(() => {
          var rewards = _gameMaster.RewardRegistry.Rewards;
          giveupView = BattleClearView.Create(
            BattleResult.GIVEUP,
            _gameMaster.Battle.IsFirstPlay,
            true,
            _gameMaster.BattleEnv.IsEvent,
            rewards,
            _gameMaster.RewardRegistry.FstTmRewards,
            _gameMaster.RewardRegistry.RankUpInfo,
            string.Format("{0} -{1}-", battleEnv.AreaName, battleEnv.StageName));
          EnabledBackHardKey(true);

          lazy.Add(Routine.Serial(
            BattleBGM.LoadSpecificBanks(_gameMaster),
            Routine2.Lazy(() => BattleBGM.PlayEndingSound(_gameMaster)),
            giveupView.Show(),
            WaitTapClearView(giveupView)
          ));
        }),
        Routine.Parallel(
          UIPresentation.SlideOut(PlayerType.PLAYER_AND_OPPONENT, true),
          lazy
        )
      );
    }

    /// <summary>
    /// Slides both UIs back in and then recreates the cursor, while switching to PLAYERS_TURN in
    /// parallel.
    /// </summary>
    private IEnumerator HideGiveupView() {
      return Routine.Parallel(
        Routine.Serial(
          UIPresentation.SlideIn(PlayerType.PLAYER_AND_OPPONENT),
          Routine.Func(BackstagePresentation.PlayerBS.CreateCursor)
        ),
        Routine.Func(() => {
          ChangeState(State.PLAYERS_TURN);
        })
      );
    }

    /// <summary>
    /// Polls every frame until a MOUSE_UP on btn_retry or btn_giveup; taps anywhere else keep it
    /// waiting. The listeners are removed and the jingle is stopped before the choice is acted on.
    /// </summary>
    private IEnumerator WaitTapClearView(EventDispatcher view) {
      bool isCancel = false;
      bool waiting = true;
      view.addEventListener(MouseEvent.MOUSE_UP, (CEvent e) => {
        DisplayObject clicked = (DisplayObject)e.target;

        PlayTapSound(clicked.name);

        if(clicked.name == "btn_retry") {
          isCancel = true;
          waiting = false;
        } else if(clicked.name == "btn_giveup") {
          waiting = false;
        }
      });

      while (waiting) { yield return null; }
      view.removeAllEventListeners(MouseEvent.MOUSE_UP);

      // 音声を止める
      AudioUtils.StopJingle();

      if (isCancel) {
        BackToPlayersTurn();
      } else {
        // The give-up values are stored on Battle before END starts.
        _gameMaster.Battle.SetGiveUp(
            _gameMaster.PlayersDeck.CurrentHP,
            _gameMaster.OpponentsDeck.CurrentHP,
            _gameMaster.TurnCount);

        BattleState.CurrentState.ChangeState(State.END);
      }
    }

    /// <summary>
    /// Undoes the give-up mark, restores piece interaction and restarts the battle BGM.
    /// HideGiveupView hides the view and switches the state.
    /// </summary>
    private void BackToPlayersTurn() {
      _gameMaster.Battle.RevertGiveUp();
      UnityUtils.StartCoroutine(HideGiveupView());
      PieceInteractionProxy.Instance.SetEnabledAllPiece(new PieceMessage(_gameMaster, true));
      UnityUtils.StartCoroutine(Routine2.Serial(BattleBGM.PlayBattleBGM(_main.GameMaster)));
    }

    /// <summary>
    /// Plays the stage's configured click effect, or sfx_sys002 when none is set, and only for the
    /// two known buttons.
    /// </summary>
    private void PlayTapSound(string type = null) {
      if(type == null) {return;}
      if (type != "btn_giveup" 
        && type != "btn_retry")
        {return;}
      string effect = string.IsNullOrEmpty(_gameMaster.BattleEnv.StageSelectClick) ? "sfx_sys002" : _gameMaster.BattleEnv.StageSelectClick;
      AudioManager.PlayAudioEvent(effect);
    }
    #region HardKey
    /// <summary>
    /// Treats the back key as retry; the base handler then unregisters the key when no alert is
    /// active.
    /// </summary>
    protected override void OnBackHardKeyEvent(object sender, HardKeyBackEventArgs args) {
      BackToPlayersTurn();
      base.OnBackHardKeyEvent(sender, args);
    }
    #endregion
  }
}
