/*
 * Plays the class match result screen as one chain of Routine2 steps assembled in Show. The chain
 * runs the base result container, then a bonus breakdown (win count, continuous win or first loss,
 * total), then a class info panel with point gauge and class plate. On a win it adds reward
 * alerts, an optional master plate and a promotional match start logo, before the base rank-up
 * step and the back button. Panels are made by Build methods, added as children, positioned once
 * they reach the stage, scaled in, and later tweened to zero and removed. Steps that act on panels
 * made by earlier steps are wrapped in Routine2.Lazy, while the branch choices in Show read the
 * class match proxy when Show is called. _effectStatus records which bonus containers have
 * finished, and background events are switched on and off around each tap wait.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Audio;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Models.ClassMatch;
using BraleZo.ReversiD.Views.ClassMatch.Mediator;
using BraleZo.ReversiD.Main.Views.PvPBattle;

namespace BraleZo.ReversiD.Views.ClassMatch
{
    /// <summary>
    /// ShowContainer, WaitTap, ExpAndRankUp, SetBGEventEnable, LayoutContentCenter and the other
    /// unqualified calls not defined in this class come from PvPResultView.
    /// </summary>
    public class ClassMatchResultView : PvPResultView
    {
        /// <summary>
        /// Starting scale for the tweens that shrink the detail view and the class info panel away;
        /// it is set once in the constructor.
        /// </summary>
        private float CLASSMATCH_VIEW_MAX_SCALE = 1f;

        private DetailView _classMatchDetailView;
        private ClassMatchMasterPlateView _classMatchMasterView;

        /// <summary>
        /// Created only when a promotional match start is shown, and set back to null once the logo
        /// is removed.
        /// </summary>
        private PromotionalMatchStartLogoEffect _promotionalMatchStartLogoEffect;
        /// <summary>
        /// Made in the constructor for the battle result; it builds the bonus detail view and plays
        /// its containers.
        /// </summary>
        protected ClassMatchBonusResultStageEffect _bonusResultStageEffect;
        /// <summary>
        /// Built by BuildExpAndClassUp after the bonus screen, then scaled in by
        /// ShowClassInfoMediator and shrunk away by HideClassMatchMediator.
        /// </summary>
        private ClassInfoMediator _classInfoMediator;

        /// <summary>
        /// 各result経過の再生が終わったかチェックする
        /// </summary>
        protected Dictionary<EffectEnum, bool> _effectStatus = new Dictionary<EffectEnum, bool>()
        {
            { EffectEnum.WIN_COUNT, false },
            { EffectEnum.CONTINUOUS_WIN, false },
            { EffectEnum.TOTAL_BONUS, false }
        };

        public ClassMatchResultView(MovieClip asset, DisplayObject opponentView, BattleResult result, RewardRegistry rewardRegistry, bool isRecovering) : base(asset, opponentView, result, rewardRegistry, isRecovering)
        {
            // Tablet plus a loss, or tablet plus a win with no reward, gives 0.75, so the hide
            // tweens start from 0.75; a tablet win where HasReward() is true, or any non-tablet
            // device, gives 1.
            CLASSMATCH_VIEW_MAX_SCALE = UnityUtils.IsTablet && (result == BattleResult.LOSE || (result == BattleResult.WIN && MainBattleBridge.HasReward() == false)) ? 0.75f : 1f;
            _bonusResultStageEffect = new ClassMatchBonusResultStageEffect(result);
        }

        public static IDisplay Create(DisplayObject opponentView, BattleResult result, RewardRegistry rewardRegistry, bool isRecovering)
        {
            // Loads the "cont" clip from the battle clear SWF as this view's asset.
            ClassMatchResultView view = new ClassMatchResultView(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "cont"), opponentView, result, rewardRegistry, isRecovering);
            return view;
        }

        public override IEnumerator Show()
        {
            // DTO built from the proxy's ClassMatch at the moment Show is called; the same
            // instance goes to both the class info panel and the master plate.
            Battles.Models.ClassMatch.ClassMatchRegistDTO classMatchInfo = new Battles.Models.ClassMatch.ClassMatchRegistDTO(PvP.Instance.ClassMatchRegistProxy.ClassMatch);

            // Each step waits for the one before it, and WaitTap separates the opponent screen,
            // the bonus breakdown and the class info panel. The ternaries are decided here, so the
            // proxy flags read now pick the branch. On a win with increased achievement, the class
            // info panel is hidden before the master plate and CommonEffect runs after it; other
            // wins run CommonEffect alone. A loss skips all reward alerts.
            return Routine2.Serial(
                Routine2.Parallel(ShowContainer(), ShowReportBtn()),
                WaitTap(),
                Routine2.Parallel(HideOpponent(), HideReportBtn()),
                ShowClassMatchPoint(),
                Routine2.Func(BuildExpAndClassUp),
                WaitTap(),
                HideClassMatchPoint(),
                ShowClassMatchView(classMatchInfo),
                WaitTap(),
                Result == BattleResult.WIN ? Routine2.Serial(
                    PvP.Instance.ClassMatchRegistProxy.ClassMatch.HasClassUpReward ? ShowClassUpRewardAlert() : Routine2.Empty(),
                    PvP.Instance.ClassMatchRegistProxy.ClassMatch.IsIncreasedAchivement
                        ? Routine2.Serial(
                            HideClassMatchMediator(),
                            ShowClassMatchMaster(classMatchInfo),
                            CommonEffect(),
                            HasRankUpStageEffects ? HideClassMatchMasterView() : Routine2.Empty()
                        ) : CommonEffect(),
                    HasRankUpStageEffects ? HideClassMatchMediator() : Routine2.Empty()
                )
                : (HasRankUpStageEffects ? HideClassMatchMediator() : Routine2.Empty()),
                ExpAndRankUp(),
                Routine2.Parallel(ShowBackBtn())
            );
        }

        /// <summary>
        /// PvP勝利時の「N連勝ボーナス」コンテナ表示
        /// </summary>
        /// <param name="effect"></param>
        /// <returns></returns>
        protected  IEnumerator ShowWinContainer(ClassMatchBonusResultStageEffect effect)
        {
            // WIN_COUNT is marked done only after the effect's container routine completes.
            return Routine2.Serial(
                effect.ShowWinContainer(PvPType.CLASS_MATCH),
                 Routine2.Func(() => {
                     UpdateEffectStatus(EffectEnum.WIN_COUNT, true);
                 })
            );
        }

        /// <summary>
        /// PvP勝利時の「連勝ボーナス」コンテナ表示
        /// </summary>
        /// <param name="effect"></param>
        /// <returns></returns>
        protected  IEnumerator ShowContinuousWinContainer(ClassMatchBonusResultStageEffect effect)
        {
            // Read when this method is called, which happens inside the Lazy block of
            // ShowClassMatchResult, so the value comes from the proxy at that step.
            int continuousWinBonus = PvP.Instance.ClassMatchRegistProxy.ClassMatch.ContinuousWinCountBonus;
            return Routine2.Serial(
                effect.ShowContinuousWinContainer(continuousWinBonus),
                Routine2.Func(() => {
                    UpdateEffectStatus(EffectEnum.CONTINUOUS_WIN, true);
                })
            );
        }

        /// <summary>
        /// PvP敗北時の「初回敗北ボーナス」コンテナ表示
        /// </summary>
        /// <returns></returns>
        protected IEnumerator ShowFirstLoseContainer(ClassMatchBonusResultStageEffect effect)
        {
            int firstLoseBonus = PvP.Instance.ClassMatchRegistProxy.ClassMatch.FirstLoseOffset;
            // With a zero offset nothing is shown and the CONTINUOUS_WIN flag keeps its value.
            // Otherwise the lose container marks the same CONTINUOUS_WIN slot that the win path
            // uses, so one three-flag check covers both results.
            return firstLoseBonus == 0 ? Routine2.Empty() : Routine2.Serial(
                effect.ShowFirstLoseContainer(firstLoseBonus),
                Routine2.Func(() => {
                    UpdateEffectStatus(EffectEnum.CONTINUOUS_WIN, true);
                })
            );
        }

        /// <summary>
        /// PvP勝利時の「合計ボーナス」コンテナ表示
        /// </summary>
        /// <param name="effect"></param>
        /// <returns></returns>
        protected  IEnumerator ShowTotalBonusContainer(ClassMatchBonusResultStageEffect effect)
        {
            // Started later than the other two containers, through the 0.6 offset in
            // ShowClassMatchResult.
            int bonus = PvP.Instance.ClassMatchRegistProxy.ClassMatch.TotalBonus;
            return Routine2.Serial(
                effect.ShowTotalBonusContainer(bonus),
                Routine2.Func(() => {
                    UpdateEffectStatus(EffectEnum.TOTAL_BONUS, true);
            })
            );
        }

        /// <summary>
        /// 各effectが終わった事を通知する
        /// </summary>
        /// <param name="targetEnum"></param>
        /// <param name="value"></param>
        protected void UpdateEffectStatus(EffectEnum targetEnum, bool value)
        {
            // All three keys exist from the field initializer, so this indexer assignment only
            // overwrites.
            _effectStatus[targetEnum] = value;

            // すべてのeffectが実行済みなら、戻るボタン表示
            if (CompleteEffects()) {
                SetBGEventEnable(true);
            }
        }

        protected override void SetNavigation()
        {
            nav = MainBattleBridge.CreateNavigationBar("対戦結果", PvPType.CLASS_MATCH);
            // Scaling by 1 / fluidScale cancels the fluid scale; for example, a fluidScale of 1.5
            // gives about 0.667.
            nav.scaleY = nav.scaleX = 1 / UniSWFUtils.fluidScale;
            header.addChildAt(nav, Asset.numChildren - 1);
            // Shifts the bar left by half its width so it is centered on the header origin.
            nav.x = nav.width / 2f * -1f;
        }

        private IEnumerator CommonEffect()
        {
            // Shared tail of the win branch. It shows the master reward alert if there is one,
            // then the promotional match start logo held for 2 seconds and hidden. Last comes
            // either the stock reward alert, or a tap wait with background events enabled.
            return Routine2.Serial(
                PvP.Instance.ClassMatchRegistProxy.ClassMatch.HasMasterReward ? ShowMasterRewardAlert() : Routine2.Empty(),
                !PvP.Instance.ClassMatchRegistProxy.IsPromotionalMatchStart
                    ? Routine2.Empty()
                    : Routine2.Serial(
                        ShowPromotionalMatchStart(),
                        Routine2.Wait(2f),
                        HidePromotionalMatchStartEffect()),
                PvP.Instance.ClassMatchRegistProxy.ClassMatch.HasStockReward
                    ? ShowStockRewardAlert()
                    : Routine2.Serial(
                        Routine2.Func(() => {
                            SetBGEventEnable(true);
                        }),
                        WaitTap()
                    )
                );
        }

        private IEnumerator ShowClassUpRewardAlert()
        {
            // The three alert helpers pass different reward lists from the proxy's class match to
            // the same bridge call.
            return MainBattleBridge.ShowClassMatchReward(PvP.Instance.ClassMatchRegistProxy.ClassMatch.ClassUpRewards);
        }

        private IEnumerator ShowMasterRewardAlert()
        {
            return MainBattleBridge.ShowClassMatchReward(PvP.Instance.ClassMatchRegistProxy.ClassMatch.MasterRewards);
        }

        private IEnumerator ShowStockRewardAlert()
        {
            return MainBattleBridge.ShowClassMatchReward(PvP.Instance.ClassMatchRegistProxy.ClassMatch.StockRewards);
        }

        private IEnumerator ShowClassMatchView(ClassMatchRegistDTO classup)
        {
            // Background events are enabled only after the panel has scaled in and played its
            // queued effects.
            return Routine2.Serial(
                ShowClassInfoMediator(classup),
                Routine2.Func(() =>
                {
                    SetBGEventEnable(true);
                })
            );
        }

        private void BuildExpAndClassUp()
        {
            // Created hidden; ShowClassInfoMediator makes it visible when its scale-in tween
            // starts, so it never shows at full size before the tween.
            _classInfoMediator = new ClassInfoMediator(
                new ClassInfoMediatorDTO(PvP.Instance.ClassMatchRegistProxy)
            );
            _classInfoMediator.visible = false;
            // Layout waits until the panel reaches the stage. The handler removes all
            // ADDED_TO_STAGE listeners so it runs once, then it centers the panel and lifts it by
            // 50 units.
            _classInfoMediator.addEventListener(CEvent.ADDED_TO_STAGE, (CEvent e) => {
                _classInfoMediator.removeAllEventListeners(CEvent.ADDED_TO_STAGE);
                LayoutContentCenter(_classInfoMediator);
                _classInfoMediator.y -= 50f;
            });
            addChild(_classInfoMediator);
        }

        /// <summary>
        /// すべてのeffectが実行済みかどうかを返す
        /// </summary>
        /// <returns>すべてのeffectが実行済みならtrueを、そうでなければfalseを</returns>
        private bool CompleteEffects()
        {
            // True when no flag is false, so WIN_COUNT, CONTINUOUS_WIN and TOTAL_BONUS must all be
            // set.
            return !_effectStatus.Any((x) => x.Value == false);
        }

        private IEnumerator ShowClassInfoMediator(ClassMatchRegistDTO classup)
        {
            // Lazy defers building this sequence until the step is reached, because
            // _classInfoMediator only exists after BuildExpAndClassUp and StartEffect is called on
            // it here. The panel scales from 0 to _contentScale over 0.4 with easeOutBack, then
            // plays its queued effects. On a class up it then checks tutorial flags.
            return Routine2.Lazy(() =>
            {
                return Routine2.Serial(
                    Tween.Create(0f, _contentScale, 0.4f, 0f, Easing.easeOutBack)
                    .OnStart(() =>
                    {
                        _classInfoMediator.visible = true;
                    })
                    .OnUpdate((v) => _classInfoMediator.scaleX = _classInfoMediator.scaleY = v)
                    .ToRoutine(),
                    _classInfoMediator.StartEffect(),
                    PvP.Instance.ClassMatchRegistProxy.IsClassUp ? CheckTutorialFlags() : Routine2.Empty()
                );
            });
        }

        private IEnumerator CheckTutorialFlags()
        {
            // Uses the class ID from ClassMatchRegistAfter, the class after this match.
            return Routine2.Func(() => MainBattleBridge.CheckTutorialFlags(PvP.Instance.ClassMatchRegistProxy.ClassMatch.ClassMatchRegistAfter.ClassID));
        }

        private IEnumerator ClassMatchResult()
        {
            return Routine2.Serial(
                Routine2.Func(BuildClassMatchResult),
                ShowClassMatchResult()
            );
        }

        private IEnumerator ShowClassMatchPoint()
        {
            // Background events stay off while the detail view is built and its containers play,
            // and are turned back on when they finish.
            return Routine2.Serial(
                Routine2.Func(() => {
                    SetBGEventEnable(false);
                    BuildClassMatchResult();
                }),
                ShowClassMatchResult(),
                Routine2.Func(() => {
                    SetBGEventEnable(true);
                })
            );
        }

        private IEnumerator ShowClassMatchMaster(ClassMatchRegistDTO classup)
        {
            // The plate is built and added as soon as this method is called, which is while Show
            // assembles its sequence; only the returned Show routine waits for its turn.
            BuildClassMatchMaster();
            return _classMatchMasterView.Show(classup);
        }

        private void BuildClassMatchMaster()
        {
            _classMatchMasterView = new ClassMatchMasterPlateView();
            _classMatchMasterView.addEventListener(CEvent.ADDED_TO_STAGE, (CEvent e) => {
                _classMatchMasterView.removeAllEventListeners(CEvent.ADDED_TO_STAGE);
                LayoutContentCenter(_classMatchMasterView);
                // Centered on the content, then moved 100 units up.
                _classMatchMasterView.y -= 100;
            });
            addChild(_classMatchMasterView);
        }

        private void BuildClassMatchResult()
        {
            // The stage effect builds the detail view for this result, and the view is positioned
            // once it is on stage.
            _classMatchDetailView = _bonusResultStageEffect.BuildResult(Result);
            _classMatchDetailView.addEventListener(CEvent.ADDED_TO_STAGE, (CEvent e) =>
            {
                _classMatchDetailView.removeAllEventListeners(CEvent.ADDED_TO_STAGE);
                // Screen.width / 2 is integer division; for example, a 1080 × 1920 screen gives
                // (540, 940), which globalToLocal turns into this view's coordinates.
                Vector2 pos = new Vector2(Screen.width / 2, Screen.height / 2 - 20);
                pos = this.globalToLocal(pos);
                _classMatchDetailView.x = pos.x;
                _classMatchDetailView.y = pos.y;
            });
            this.addChild(_classMatchDetailView);
        }

        private IEnumerator ShowClassMatchResult()
        {
            // Lazy delays reading the bonus values until BuildClassMatchResult has run. After the
            // result plays, the three containers start in parallel: win count at once, then the
            // lose or continuous-win container with 0.2, and the total bonus with 0.6, passed to
            // Routine2.Then.
            return Routine2.Lazy(() =>
            {
                return Routine2.Serial(
                    Routine2.Func(() => {
                        SetBGEventEnable(false);
                    }),
                    _bonusResultStageEffect.ShowResult(PvPType.CLASS_MATCH),
                    Routine2.Parallel(
                        ShowWinContainer(_bonusResultStageEffect),
                        Result != BattleResult.WIN ? Routine2.Then(0.2f, ShowFirstLoseContainer(_bonusResultStageEffect)) : Routine2.Then(0.2f, ShowContinuousWinContainer(_bonusResultStageEffect)),
                        Routine2.Then(0.6f, ShowTotalBonusContainer(_bonusResultStageEffect))
                    )
                );
            });
        }

        private IEnumerator ShowPromotionalMatchStart()
        {
            return Routine2.Serial(
                Routine2.Func(() => {
                    // Building in a Func step and starting in a Lazy step makes sure the logo
                    // exists before StartEffect is called on it.
                    BuildPromotionalMatchStartStageEffect();
                }),
                Routine2.Lazy(() => {
                    return ShowPromotionalMatchStartEffect();
                })
            );
        }

        private void BuildPromotionalMatchStartStageEffect()
        {
            _promotionalMatchStartLogoEffect = new PromotionalMatchStartLogoEffect(this.Asset);
            LayoutContentCenter(_promotionalMatchStartLogoEffect);
            // Multiplies the scale left by LayoutContentCenter by 1.2; for example, 1 becomes 1.2.
            _promotionalMatchStartLogoEffect.scaleX *= 1.2f;
            _promotionalMatchStartLogoEffect.scaleY *= 1.2f;
            addChild(_promotionalMatchStartLogoEffect);
        }

        private void RemovePromotionalMatchStartStageEffect()
        {
            // The null check makes a second call do nothing.
            if (_promotionalMatchStartLogoEffect != null) {
                this.removeChild(_promotionalMatchStartLogoEffect);
                _promotionalMatchStartLogoEffect = null;
            }
        }

        private IEnumerator ShowPromotionalMatchStartEffect()
        {
            return _promotionalMatchStartLogoEffect.StartEffect();
        }

        private IEnumerator HidePromotionalMatchStartEffect()
        {
            return Routine2.Lazy(() => {
                // Hides the logo, disposes it, then removes it and clears the field, in that
                // order. Dispose is bound when the Lazy block runs, so the field must still hold
                // the logo then.
                return Routine2.Serial(
                    _promotionalMatchStartLogoEffect.Hideffect(),
                    Routine2.Func(_promotionalMatchStartLogoEffect.Dispose),
                    Routine2.Func(RemovePromotionalMatchStartStageEffect)
                );
            });
        }

        private IEnumerator HideClassMatchPoint()
        {
            // Background events are re-enabled first. Then the detail view shrinks from
            // CLASSMATCH_VIEW_MAX_SCALE to 0 over 0.2 with easeInExpo and is removed from the
            // display list.
            return Routine2.Serial(
                Routine2.Func(() => {
                    SetBGEventEnable(true);
                }),
                Routine2.Lazy(() =>
                {
                    return Tween.Create(CLASSMATCH_VIEW_MAX_SCALE, 0f, 0.2f, 0f, Easing.easeInExpo)
                        .OnUpdate((v) => _classMatchDetailView.scaleX = _classMatchDetailView.scaleY = v)
                        .OnComplete(() => { UniSWFUtils.RemoveFromDisplayList(_classMatchDetailView); })
                        .ToRoutine();
                })
            );
        }

        private IEnumerator HideClassMatchMediator()
        {
            // Same shrink and removal as HideClassMatchPoint, applied to the class info panel, but
            // background events are turned off first.
            return Routine2.Serial(
                Routine2.Func(() => {
                    SetBGEventEnable(false);
                }),
                Routine2.Lazy(() =>
                {
                    return Tween.Create(CLASSMATCH_VIEW_MAX_SCALE, 0f, 0.2f, 0f, Easing.easeInExpo)
                        .OnUpdate((v) => _classInfoMediator.scaleX = _classInfoMediator.scaleY = v)
                        .OnComplete(() => { UniSWFUtils.RemoveFromDisplayList(_classInfoMediator); })
                        .ToRoutine();
                })
           );
        }

        private IEnumerator HideClassMatchMasterView()
        {
            // Starts from 1, not from CLASSMATCH_VIEW_MAX_SCALE.
            return Tween.Create(1f, 0f, 0.2f, 0f, Easing.easeInExpo)
                .OnUpdate((v) => _classMatchMasterView.scaleX = _classMatchMasterView.scaleY = v)
                .OnComplete(() => { UniSWFUtils.RemoveFromDisplayList(_classMatchMasterView); })
                .ToRoutine();
        }
    }
}
