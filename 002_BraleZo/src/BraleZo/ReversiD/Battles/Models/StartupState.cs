/*
 * Entry state of a battle. Start raises the frame rate and loads the startup audio bank, except in
 * first play. It then runs a step in the same serial routine that resets the battle core, unless
 * recovering from a snapshot, and hands off to the quest or PvP start state according to the game
 * mode. Quest and PvP starts drop the frame rate to low unless PvP reports a simulation. First
 * play goes straight to the quest start state.
 */
using System;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models
{
    public class StartupState : BattleState, IBattleState
    {
        //	ゲームコア、ステート初期化
        public StartupState(BattleMain main, BattleSnapShoot recoveryInfo = null) : base(main, recoveryInfo) {
            UnityEngine.Debug.Log("[Battle] START UP STATE");
        }

        //	全アセットロード、初期化処理
        public override void Start()
        {
            BraleZo.ReversiD.Presentations.FPSManager.ChangeFPS(BraleZo.ReversiD.Presentations.FPS.HIGH);
            // The reset and mode switch are queued after the bank load in one serial routine, so
            // they come after the audio step.
            UnityUtils.StartCoroutine(Routine2.Serial(
              (ApplicationSettings.IsGameModeFirstPlay ? Routine2.Empty() : BattleAudioBank.LoadStartUpBank()),
              Routine2.Func(() => {
                  // While recovering, _main is not reset, so the state it already holds is kept.
                  if (!IsRecovering)
                  {
                      _main.Reset();
                  }
                  switch (ApplicationSettings.GameMode)
                  {
                      case GameMode.QUEST:
                      // HOW_TO_BATTLE shares the quest start path.
                      case GameMode.HOW_TO_BATTLE:
                          StartQuest();
                          break;

                      case GameMode.FIRST_PLAY:
                          StartFirstPlay();
                          break;

                      case GameMode.PVP:
                          StartPvP();
                          break;

                      // Any mode not listed throws inside the coroutine, and no next state is
                      // chosen.
                      default:
                          throw new Exception("invalid game mode.");
                   }
              })));
        }

        private void StartQuest() {
            // In a simulation the high frame rate set in Start is left in place.
            if (PvP.Instance.IsSimulation) {
                ChangeState(State.START_QUEST);
                return;
            }
            BraleZo.ReversiD.Presentations.FPSManager.ChangeFPS(BraleZo.ReversiD.Presentations.FPS.LOW);
            ChangeState(State.START_QUEST);
        }

        private void StartPvP() {
            if (PvP.Instance.IsSimulation) {
                ChangeState(State.START_PvP);
                return;
            }
            BraleZo.ReversiD.Presentations.FPSManager.ChangeFPS(BraleZo.ReversiD.Presentations.FPS.LOW);
            ChangeState(State.START_PvP);
        }

        private void StartFirstPlay() {
            ChangeState(State.START_QUEST);
        }
    }
}
