/*
 * Loads the startup audio bank (skipped on first play), resets BattleMain unless recovering, then
 * hands off by game mode. QUEST, HOW_TO_BATTLE and FIRST_PLAY go to START_QUEST, PVP goes to
 * START_PvP, and any other mode throws. The frame rate is raised for startup and lowered again
 * before the handoff, except in simulation mode.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Utils;
using UnityEngine;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Models
{
    /// <summary>
    /// Mainの直後に呼び出され、初期化やシーンのローディングを行っている。
    /// 次のStateはQuestBattle,VSPlayerBattle（SimulationModeでなければ）
    /// </summary>
    public class StartupState : BattleState, IBattleState
    {

        public StartupState(BattleMain main, BattleSnapShoot recoveryInfo = null) : base(main, recoveryInfo)
        {
            Debug.Log("[Battle] START UP STATE");
        }

        #region Lifecycle Callback methods

        public override void Start()
        {
            // High FPS covers loading; StartQuest and StartPvP lower it again outside simulation.
            FPSManager.ChangeFPS(FPS.HIGH);

            UnityUtils.StartCoroutine(Routine2.Serial(
                ApplicationSettings.IsGameModeFirstPlay ? Routine2.Empty() : BattleAudioBank.LoadStartUpBank(),
                Routine2.Func(() =>
                {
                    // A recovery keeps the existing battle data; a normal start resets it first.
                    if (!IsRecovering) { _main.Reset(); }

                    switch (ApplicationSettings.GameMode)
                    {
                        case GameMode.QUEST:
                        case GameMode.HOW_TO_BATTLE:
                            StartQuest();
                            break;

                        case GameMode.FIRST_PLAY:
                            StartFirstPlay();
                            break;

                        case GameMode.PVP:
                            StartPvP();
                            break;

                        // The exception is thrown inside the coroutine step, so no state change
                        // follows.
                        default:
                            throw new System.Exception("invalid game mode.");
                    }
                })
            ));
        }

        void StartQuest()
        {
            // In simulation the frame rate stays high; otherwise it drops to low before the quest
            // starts.
            if (PvP.Instance.IsSimulation)
            {
                ChangeState(State.START_QUEST);
                return;
            }
            else
            {
                FPSManager.ChangeFPS(FPS.LOW);
                ChangeState(State.START_QUEST);
            }
        }

        void StartPvP()
        {
            // Same rule as StartQuest: simulation keeps high FPS, normal play lowers it.
            if (PvP.Instance.IsSimulation)
            {
                ChangeState(State.START_PvP);
                return;
            }
            else
            {
                FPSManager.ChangeFPS(FPS.LOW);
                ChangeState(State.START_PvP);
            }
        }

        void StartFirstPlay()
        {
            // First play reuses the quest start state, and FPS is left high.
            ChangeState(State.START_QUEST);
        }

        #endregion
    }
}
