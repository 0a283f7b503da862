/*
 * Shows the cup-mode battle result as a chain of routines. The base Show picks WinTask or
 * LoseTask, which wait for taps, hide the opponent, then build and animate the cup bonus panel.
 * They may then swap that panel for the reward view before experience and rank-up. Four bonus
 * counters animate in parallel with staggered starts, and each one marks its entry in effectStatus
 * when done. Background events stay disabled until every entry is true, and StartStageEffects does
 * not release the wait while the cup effect is unfinished.
 */
using System;
using BraleZo.ReversiD.Bridge;
using System.Collections;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Assets;
using System.Collections.Generic;
using BraleZo.ReversiD.Utils;
using System.Linq;
using pumpkin.display;
using pumpkin.events;

namespace BraleZo.ReversiD.Views
{
    public class CupResultView : EventResultView
    {
        /// <summary>
        /// This is the scale the cup panel is taken to be at when HideCupResult shrinks it to zero;
        /// it is set in the constructor.
        /// </summary>
        private float CUP_VIEW_MAX_SCALE = 1f;
        private DetailView cupDetailView;
        private MovieClip touchEventArea;
        private CupBonusResultStageEffect bonusResultStageEffect;
        /// <summary>
        /// Holds one done-flag per bonus counter. All start false, and UpdateEffectStatus flips
        /// them to true as each animation ends.
        /// </summary>
        private Dictionary<EffectEnum, bool> effectStatus;

        public CupResultView(MovieClip asset, DisplayObject opponentView, BattleResult result, Models.RewardRegistry rewardRegistry, bool isRecovering)
            : base(asset, opponentView, result, rewardRegistry, isRecovering)
        {
            rewardsViewContainer = new DisplayObjectContainer();

            effectStatus = new Dictionary<EffectEnum, bool>() {
                {EffectEnum.WIN_COUNT, false},
                {EffectEnum.CONTINUOUS_WIN, false},
                {EffectEnum.RANK_DIFF, false},
                {EffectEnum.TOTAL_BONUS, false},
            };
            bonusResultStageEffect = new CupBonusResultStageEffect(result);

            // Operator precedence makes this !IsTablet || (result != LOSE && (result != WIN ||
            // HasReward())). The scale is therefore 0.75 only on a tablet, either after a loss or
            // after a win with no reward. For example, a tablet win without a reward gives 0.75.
            CUP_VIEW_MAX_SCALE = !UnityUtils.IsTablet || result != BattleResult.LOSE && (result != BattleResult.WIN || MainBattleBridge.HasReward()) ? 1f : 0.75f;
            // On tablets without rank-up effects the reward view peaks at 0.8; in every other case
            // it peaks at 1.
            REWARD_VIEW_MAX_SCALE = UnityUtils.IsTablet && !HasRankUpStageEffects ? 0.8f : 1f;
        }

        protected override void SetNavigation()
        {
            this.nav = MainBattleBridge.CreateNavigationBar("対戦結果", PvPType.CUP);
            var nav = this.nav;
            // The inverse of the fluid scale keeps the bar's on-screen size fixed; with fluidScale
            // 2, the bar is scaled to 0.5.
            nav.scaleY = nav.scaleX = 1f / UniSWFUtils.fluidScale;
            header.addChildAt(this.nav, this.Asset.numChildren - 1);
            // Shifting left by half the width centres the bar on the header's origin.
            this.nav.x = this.nav.width / 2f * -1f;
        }

        public static IDisplay Create(DisplayObject opponentView, BattleResult result, Models.RewardRegistry rewardRegistry, bool isRecovering)
        {
            MovieClip cupResult = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "cont");
            return new CupResultView(cupResult, opponentView, result, rewardRegistry, isRecovering);
        }

        protected override IEnumerator WinTask()
        {
            // With a reward, the flow taps, hides the cup panel, shows rewards, and hides them
            // only if rank-up effects follow. Without a reward and without rank-up effects, the
            // cup panel stays on screen into ExpAndRankUp.
            return Routine2.Serial(
                WaitTap(),
                HideOpponent(),
                HideReportBtn(),
                CupResult(),
                !MainBattleBridge.HasReward() ?
                    !HasRankUpStageEffects ? Routine2.Empty() :
                    Routine2.Serial(
                        WaitTap(),
                        HideCupResult()
                    ):
                    Routine2.Serial(
                        WaitTap(),
                        HideCupResult(),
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
            // A loss never shows rewards; the cup panel is dismissed with a tap only when rank-up
            // effects follow.
            return Routine2.Serial(
                WaitTap(),
                HideOpponent(),
                HideReportBtn(),
                CupResult(),
                !HasRankUpStageEffects ? Routine2.Empty() :
                Routine2.Serial(
                    WaitTap(),
                    HideCupResult()
                ),
                ExpAndRankUp()
            );
        }

        private IEnumerator CupResult()
        {
            return Routine2.Serial(
                Routine2.Func(() => { BuildCupResult(); }),
                ShowCupResult()
            );
        }

        /// <summary>
        /// True from the start of ShowCupResult until StartStageEffects releases the wait.
        /// </summary>
        private bool IsCupEffect { get; set; }

        private void BuildCupResult()
        {
            cupDetailView = bonusResultStageEffect.BuildResult(Result);
            // Positioning waits for ADDED_TO_STAGE so globalToLocal runs once the panel is in the
            // display list; removing the listener stops a later re-add from moving it again.
            cupDetailView.addEventListener(CEvent.ADDED_TO_STAGE, (CEvent e) =>
            {
                cupDetailView.removeAllEventListeners(CEvent.ADDED_TO_STAGE);
                // Screen centre, raised 20 pixels; integer division means a width of 1125 gives x
                // = 562.
                var point2 = new UnityEngine.Vector2(UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2 - 20);
                point2 = this.globalToLocal(point2);
                cupDetailView.x = point2.x;
                cupDetailView.y = point2.y;
            });
            this.addChild(cupDetailView);

            // A full-screen, mouse-enabled "trans" clip is built and sized to the screen here.
            touchEventArea = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "trans");
            touchEventArea.mouseEnabled = true;
            touchEventArea.width = UnityEngine.Screen.width;
            touchEventArea.height = UnityEngine.Screen.height;
        }

        private IEnumerator ShowCupResult()
        {
            // Lazy builds this sequence only when the chain reaches it, after BuildCupResult has
            // created the panel.
            return Routine2.Lazy(() =>
            {
                return Routine2.Serial(
                    Routine2.Func(() => {
                        IsCupEffect = true;
                        // Background events are disabled while the counters animate;
                        // UpdateEffectStatus turns them back on when all four are done.
                        this.SetBGEventEnable(false);
                    }),
                    bonusResultStageEffect.ShowResult(PvPType.CUP),
                    Routine2.Parallel(
                        ShowWinContainer(),
                        Routine2.Then(0.2f, ShowContinuousWinContainer()),
                        Routine2.Then(0.4f, ShowDiffContainer()),
                        Routine2.Then(0.6f, ShowTotalBonusContainer())
                    )
                );
            });
        }

        private IEnumerator HideCupResult()
        {
            return Routine2.Lazy(() =>
            {
                // Shrinks the panel from CUP_VIEW_MAX_SCALE to zero over 0.2 s, then detaches it.
                return Tween.Create(CUP_VIEW_MAX_SCALE, 0, 0.2f, 0, Easing.easeInExpo)
               .OnUpdate(v =>
               {
                   ((DisplayObject)cupDetailView).scaleY = ((DisplayObject)cupDetailView).scaleX = v;
               }).OnComplete(() =>
               {
                   cupDetailView.RemoveFromDisplayList();
               })
               .ToRoutine();
            });
        }

        private void UpdateEffectStatus(EffectEnum targetEnum, bool value)
        {
            effectStatus[targetEnum] = value;
            // Flags are only ever set to true here, so once all four are done, background events
            // stay enabled.
            if (CompleteEffects()) { this.SetBGEventEnable(true); }
        }

        private bool CompleteEffects()
        {
            // This is true when no entry is still false, which requires all four effects to have
            // finished.
            return !effectStatus.Any(x => { return x.Value == false; });
        }

        private IEnumerator ShowWinContainer()
        {
            return Routine2.Serial(
                bonusResultStageEffect.ShowWinContainer(PvPType.COLOSSEUM),
                 Routine2.Func(() =>
                 {
                     UpdateEffectStatus(EffectEnum.WIN_COUNT, true);
                 })
            );
        }

        private IEnumerator ShowContinuousWinContainer()
        {
            // The bonus counts are read when this routine is built, which happens when
            // ShowCupResult's lazy body runs.
            var count = MainBattleBridge.ContinuousWinCountBonus();
            return Routine2.Serial(
                bonusResultStageEffect.ShowContinuousWinContainer(count),
                 Routine2.Func(() =>
                 {
                     UpdateEffectStatus(EffectEnum.CONTINUOUS_WIN, true);
                 })
            );
        }

        private IEnumerator ShowDiffContainer()
        {
            var count = MainBattleBridge.RankDiffCountBonus();
            return Routine2.Serial(
                bonusResultStageEffect.ShowDiffContainer(count),
                 Routine2.Func(() =>
                 {
                     UpdateEffectStatus(EffectEnum.RANK_DIFF, true);
                 })
            );
        }

        private IEnumerator ShowTotalBonusContainer()
        {
            var count = MainBattleBridge.TotalBonus();
            return Routine2.Serial(
                bonusResultStageEffect.ShowTotalBonusContainer(count),
                 Routine2.Func(() =>
                 {
                     UpdateEffectStatus(EffectEnum.TOTAL_BONUS, true);
                 })
            );
        }

        protected override void StartStageEffects()
        {
            // While the cup counters are still animating this returns early, leaving waiting set
            // so the flow does not move on.
            if (IsCupEffect && !CompleteEffects())
            {
                return;
            }
            // This clears waiting, the same flag the reward view's tap handler clears, and ends
            // the cup-effect phase.
            waiting = false;
            IsCupEffect = false;
        }
    }
}
