/*
 * Shows the result of a mission-style event battle. WinTask waits for a tap, hides the opponent,
 * and grows a win-count panel built from the event win count. If a reward exists, it swaps that
 * panel for the shared reward view before experience and rank-up. LoseTask shows no panels; it
 * only adds a tap and hides items when rank-up effects follow. Panels are positioned once they
 * join the stage and are removed from the display list after their shrink tweens.
 */
using System;
using BraleZo.ReversiD.Bridge;
using System.Collections;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using pumpkin.events;

namespace BraleZo.ReversiD.Views
{
    public class MissionResultView : EventResultView
    {
        private WinCountView winCountView;

        public MissionResultView(MovieClip asset, DisplayObject opponentView, BattleResult result, Models.RewardRegistry rewardRegistry, bool isRecovering)
            : base(asset, opponentView, result, rewardRegistry, isRecovering)
        {
            rewardsViewContainer = new DisplayObjectContainer();
        }

        protected override void SetNavigation()
        {
            // Same layout as the base bar, but created with the colosseum PvP type.
            this.nav = MainBattleBridge.CreateNavigationBar("対戦結果", PvPType.COLOSSEUM);
            var nav = this.nav;
            nav.scaleY = nav.scaleX = 1f / UniSWFUtils.fluidScale;
            header.addChildAt(this.nav, this.Asset.numChildren - 1);
            this.nav.x = this.nav.width / 2f * -1f;
        }

        public static IDisplay Create(DisplayObject opponentView, BattleResult result, Models.RewardRegistry rewardRegistry, bool isRecovering)
        {
            // Loads the "cont" clip and builds the view from it.
            MovieClip missionResult = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "cont");
            return new MissionResultView(missionResult, opponentView, result, rewardRegistry, isRecovering);
        }

        protected override IEnumerator WinTask()
        {
            // With a reward, the flow taps, hides the win count, shows rewards, and hides them
            // only if rank-up effects follow. Without a reward and without rank-up effects, the
            // win count stays on screen into ExpAndRankUp.
            return Routine2.Serial(
                WaitTap(),
                HideOpponent(),
                HideReportBtn(),
                WinCount(),
                !MainBattleBridge.HasReward() ?
                    !HasRankUpStageEffects ? Routine2.Empty() :
                    Routine2.Serial(
                        WaitTap(),
                        HideWinCount()
                    ):
                    Routine2.Serial(
                        WaitTap(),
                        HideWinCount(),
                        ShowRewardView(),
                        !HasRankUpStageEffects ? Routine2.Empty() :
                        Routine2.Serial(
                            WaitTap(),
                            HideRewardView()
                        )
                    ),
                ExpAndRankUp()
            );
        }

        protected override IEnumerator LoseTask()
        {
            // Without rank-up effects a loss goes straight to ExpAndRankUp, with no tap and
            // without hiding the opponent or the report button.
            return Routine2.Serial(
                !HasRankUpStageEffects ? Routine2.Empty() : Routine2.Serial(
                    WaitTap(),
                    HideOpponent(),
                    HideReportBtn()
                ),
                ExpAndRankUp()
            );
        }

        private IEnumerator WinCount()
        {
            return Routine2.Serial(
                Routine2.Func(BuildWinCount),
                ShowWinCount()
            );
        }

        private void BuildWinCount()
        {
            MovieClip battleContMovie = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "mission");
            // The panel is the "wincount" child of a freshly loaded "mission" clip.
            var WinCountViewMC = battleContMovie.getChildByName<MovieClip>("wincount");
            this.winCountView = new WinCountView(WinCountViewMC);
            this.winCountView.visible = false;
            // The panel starts hidden at zero scale; ShowWinCount's tween grows it and makes it
            // visible.
            this.winCountView.scaleY = this.winCountView.scaleX = 0f;
            // Positioning waits for ADDED_TO_STAGE so globalToLocal runs once the panel is in the
            // display list; the listener removes itself so it runs only once.
            this.winCountView.addEventListener(CEvent.ADDED_TO_STAGE, (CEvent e) =>
            {
                this.winCountView.removeAllEventListeners(CEvent.ADDED_TO_STAGE);
                var point2 = new UnityEngine.Vector2(UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2 - 20);
                point2 = this.globalToLocal(point2);
                this.winCountView.x = point2.x;
                this.winCountView.y = point2.y;
            });
            this.addChild(this.winCountView);
        }

        private IEnumerator ShowWinCount()
        {
            // Lazy defers building the sequence until the chain reaches it, after BuildWinCount
            // has set winCountView.
            return Routine2.Lazy(() =>
            {
                return Routine2.Serial(
                    winCountView.Build(MainBattleBridge.EventWinCount()),
                    Tween.Create(0, 1, 0.4f, 0, Easing.easeOutBack)
                        .OnStart(() =>
                        {
                            AudioManager.PlayAudioEvent("sfx_sys061_s");
                            winCountView.visible = true;
                        })
                        .OnUpdate(v =>
                        {
                            ((DisplayObject)winCountView).scaleY = ((DisplayObject)winCountView).scaleX = v;
                        }).ToRoutine()
                );
            });
        }

        private IEnumerator HideWinCount()
        {
            return Routine2.Lazy(() =>
            {
                // Shrinks from 1, the scale the show tween ends at, to zero over 0.2 s, then
                // detaches the panel.
                return Tween.Create(1, 0, 0.2f, 0, Easing.easeInExpo)
                    .OnUpdate(v =>
                    {
                        ((DisplayObject)winCountView).scaleY = ((DisplayObject)winCountView).scaleX = v;
                    }).OnComplete(() =>
                    {
                        winCountView.RemoveFromDisplayList();
                    })
                    .ToRoutine();
            });
        }

        /// <summary>
        /// Calls in this class resolve to this method rather than the base one. It shrinks from a
        /// fixed scale of 1, which matches REWARD_VIEW_MAX_SCALE because this class never changes
        /// it.
        /// </summary>
        private IEnumerator HideRewardView()
        {
            return Tween.Create(1, 0, 0.2f, 0, Easing.easeInExpo)
                .OnUpdate(v =>
                {
                    ((DisplayObject)rewardsViewContainer).scaleY = ((DisplayObject)rewardsViewContainer).scaleX = v;
                }).OnComplete(() =>
                {
                    rewardsViewContainer.RemoveFromDisplayList();
                })
                .ToRoutine();
        }
    }
}
