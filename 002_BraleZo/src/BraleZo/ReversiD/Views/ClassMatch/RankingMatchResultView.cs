/*
 * Shows the result screen for a ranking match in class play, on top of the base class-match result
 * view, with the continuous-win effect removed. Show assembles one serial routine chain: petals
 * and report button, a tap, the opponent and report hidden, then the ranking detail view with its
 * bonus results. After that it branches on win, loss and class-down, and ends with experience and
 * rank-up, then the back button. The ranking detail view and the class info mediator are added as
 * children and later shrunk to zero and removed by their hide routines.
 */
using System;
using System.Collections;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;
using BraleZo.ReversiD.Battles.Models.ClassMatch;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Views.ClassMatch.Mediator;

namespace BraleZo.ReversiD.Views.ClassMatch
{
    /// <summary>
    /// クラス対戦のランキング対戦の場合のリザルト画面
    /// </summary>
    public class RankingMatchResultView : ClassMatchResultView
    {
        /// <summary>
        /// Built from _rankingResultStageEffect for Result, shown by ShowRankingResult, then shrunk
        /// and removed by HideRankingPoint.
        /// </summary>
        private DetailView _rankingDetailView;

        /// <summary>
        /// Built from the battle result in the constructor; it supplies the detail view and its
        /// show routine, and is passed to the win and total-bonus containers.
        /// </summary>
        private RankingBonusResultStageEffect _rankingResultStageEffect;

        /// <summary>
        /// Only created on the class-down path, by BuildExpAndClassUp; it stays null on every other
        /// path.
        /// </summary>
        private ClassInfoMediator _classInfoMediator;

        /// <summary>
        /// Start scale of the HideRankingPoint tween; with 1 the detail view shrinks from full size
        /// to 0.
        /// </summary>
        private float RANKING_VIEW_MAX_SCALE = 1f;

        public RankingMatchResultView(MovieClip asset, DisplayObject opponentView, BattleResult result, RewardRegistry rewardRegistry, bool isRecovering)
            : base(asset, opponentView, result, rewardRegistry, isRecovering)
        {
            _rankingResultStageEffect = new RankingBonusResultStageEffect(result);
            // Removing this entry from the inherited effect set keeps the base view's
            // continuous-win effect out of ranking results.
            _effectStatus.Remove(EffectEnum.CONTINUOUS_WIN);
        }

        /// <summary>
        /// ランキング対戦のリザルト画面を生成します。
        /// </summary>
        /// <param name="opponentView">リザルト画面上で表示する対戦相手</param>
        /// <param name="result">対戦結果(WIN, LOSE, NONE)</param>
        /// <param name="rewardRegistry">報酬</param>
        /// <param name="isRecovering">復帰中かどうか</param>
        public static IDisplay Create(DisplayObject opponentView, BattleResult result, RewardRegistry rewardRegistry, bool isRecovering)
        {
            // The shared battle-clear clip "cont" is the asset the base view lays out.
            var asset = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "cont");
            var view = new RankingMatchResultView(asset, opponentView, result, rewardRegistry, isRecovering);
            return view;
        }

        /// <summary>
        /// The ternaries and RankingResult() are evaluated when Show is called, not when each step
        /// runs, so Result, HasStockReward, IsClassDown and HasRankUpStageEffects are read once,
        /// and the detail view is built and added before the first tap. On a win the ranking points
        /// are hidden only when rank-up effects follow; with no stock reward, background taps are
        /// re-enabled and a tap is awaited instead.
        /// </summary>
        public override IEnumerator Show()
        {
            // 表示開始
            return Routine2.Serial(
                Routine2.Parallel(ShowContainer(), ShowReportBtn()),      // 花ビラ表示
                WaitTap(),                                                // タップ待ち
                Routine2.Parallel(HideOpponent(), HideReportBtn()),       // 対戦相手隠す&報告文削除
                RankingResult(),                                          // リザルト表示
                Result == BattleResult.WIN
                ? Routine2.Serial(
                    PvP.Instance.ClassMatchRegistProxy.ClassMatch.HasStockReward
                        ? (IEnumerator)ShowStockRewardAlert()
                        : Routine2.Serial(
                            Routine2.Func(() => SetBGEventEnable(true)),
                            WaitTap()
                        ),
                    HasRankUpStageEffects
                        ? (IEnumerator)HideRankingPoint()
                        : Routine2.Empty()
                )
                : Routine2.Serial(
                    PvP.Instance.ClassMatchRegistProxy.IsClassDown
                        ? (IEnumerator)Routine2.Serial(
                            WaitTap(),								// タップ待ち
                            HideRankingPoint(),                     // ポイント非表示
                            ShowClassMatchView(),                   // クラスマ表示
                            Routine2.Wait(0.4f),                    // ちょっと待つ
                            HasRankUpStageEffects
                                ? (IEnumerator)HideClassMatchMediator() // クラスマ隠す
                                : Routine2.Empty()
                        )
                        : Routine2.Serial(
                            HasRankUpStageEffects
                                ? (IEnumerator)HideRankingPoint()		// ポイント非表示
                                : Routine2.Empty()
                        )
                ),
                ExpAndRankUp(),                                           // 経験値&ランクアップ表示
                ShowBackBtn()                                             // 戻るボタン表示
            );
        }

        private IEnumerator ShowStockRewardAlert()
        {
            // Hands the stored stock rewards of the current class match to the bridge, which
            // returns the routine that shows them.
            return MainBattleBridge.ShowClassMatchReward(PvP.Instance.ClassMatchRegistProxy.ClassMatch.StockRewards);
        }

        /// <summary>
        /// 昇降格時の昇降格表示のルーチン
        /// </summary>
        /// <returns>ルーチン</returns>
        private IEnumerator ShowClassMatchView()
        {
            // 経験値とクラスの表示
            var classup = new ClassMatchRegistDTO(PvP.Instance.ClassMatchRegistProxy.ClassMatch);

            // The build step must run before ShowClassInfoMediator's lazy body, which reads
            // _classInfoMediator; background taps come back only after the motion ends.
            return Routine2.Serial(
                // EXPとクラスの更新用View生成
                Routine2.Func(BuildExpAndClassUp),

                // 更新モーション開始
                ShowClassInfoMediator(classup),
                // 背景のイベント受けを復活させる
                Routine2.Func(() => SetBGEventEnable(true))
            );
        }

        private void BuildExpAndClassUp()
        {
            _classInfoMediator = new ClassInfoMediator(
                new ClassInfoMediatorDTO(PvP.Instance.ClassMatchRegistProxy));
            // Kept hidden until the grow tween starts, so the mediator isn't seen at full size
            // before it is laid out and scaled.
            _classInfoMediator.visible = false;
            _classInfoMediator.addEventListener(CEvent.ADDED_TO_STAGE, (e) =>
            {
                // The listener removes itself, so the centring runs only on the first add to the
                // stage.
                _classInfoMediator.removeAllEventListeners(CEvent.ADDED_TO_STAGE);
                LayoutContentCenter(_classInfoMediator);
                _classInfoMediator.y -= 50; // 仕様で指定されたズレ
            });

            this.addChild(_classInfoMediator);
        }

        private IEnumerator ShowClassInfoMediator(ClassMatchRegistDTO classup)
        {
            // Lazy is required here: when Show assembles the chain, _classInfoMediator is still
            // null until the BuildExpAndClassUp step has run.
            return Routine2.Lazy(() =>
            {
                // Grows the mediator from 0 to _contentScale over 0.4 s with an overshoot ease,
                // then runs its own effect routine.
                return Routine2.Serial(
                    Tween.Create(0, _contentScale, 0.4f, 0, Easing.easeOutBack)
                        .OnStart(() => _classInfoMediator.visible = true)
                        .OnUpdate(v => _classInfoMediator.scaleX = _classInfoMediator.scaleY = v)
                        .ToRoutine()
                    ,
                    _classInfoMediator.StartEffect()
                );
            });
        }

        private IEnumerator HideClassMatchMediator()
        {
            // Background taps are turned off first, so no tap lands while the mediator shrinks
            // over 0.2 s and is then disposed and removed.
            return Routine2.Serial(
                Routine2.Func(() => SetBGEventEnable(false)),
                Routine2.Lazy(() =>
                {
                    return Tween.Create(_contentScale, 0, 0.2f, 0, Easing.easeInExpo)
                        .OnUpdate(v => _classInfoMediator.scaleX = _classInfoMediator.scaleY = v)
                        .OnComplete(() =>
                        {
                            _classInfoMediator.Dispose();
                            UniSWFUtils.RemoveFromDisplayList(_classInfoMediator);
                        }).ToRoutine();
                })
            );
        }

        /// <summary>
        /// ランキング用リザルトを表示するルーチンを返却
        /// </summary>
        /// <returns>ランキング用リザルトを表示するルーチン</returns>
        private IEnumerator RankingResult()
        {
            // Building happens right away, so the detail view already exists when the Lazy show
            // and hide routines later run.
            BuildRankingMatchResult();

            return Routine2.Serial(
                ShowRankingResult()
            );
        }

        private void BuildRankingMatchResult()
        {
            _rankingDetailView = _rankingResultStageEffect.BuildResult(Result);
            // Stageに追加されたタイミングで位置を調整
            _rankingDetailView.addEventListener(CEvent.ADDED_TO_STAGE, (e) =>
            {
                _rankingDetailView.removeAllEventListeners(CEvent.ADDED_TO_STAGE);
                // The screen centre is raised 20 pixels and uses integer division; a 1080x1920
                // screen gives (540, 940), which is then converted to local coordinates.
                var center = new Vector2(Screen.width / 2, Screen.height / 2 - 20);
                center = globalToLocal(center);
                _rankingDetailView.x = center.x;
                _rankingDetailView.y = center.y;
            });

            this.addChild(_rankingDetailView);
        }

        private IEnumerator ShowRankingResult()
        {
            return Routine2.Lazy(() =>
            {
                // Background taps stay off through the ranking display. The total-bonus container
                // runs beside the win container, offset by the 0.2 passed to Routine2.Then.
                return Routine2.Serial(
                    Routine2.Func(() => SetBGEventEnable(false)),

                    // ランキング対戦にかかるリザルトを表示する
                    _rankingResultStageEffect.ShowResult(PvPType.CLASS_MATCH),

                    // 勝利時にかかるエフェクトと、報酬を表示する
                    Routine2.Parallel(
                        ShowWinContainer(_rankingResultStageEffect),
                        Routine2.Then(0.2f,
                            ShowTotalBonusContainer(_rankingResultStageEffect)
                        )
                    )
                );
            });
        }

        /// <summary>
        /// ランキングビューを非表示にする
        /// クラスマッチで使用
        /// </summary>
        /// <returns></returns>
        private IEnumerator HideRankingPoint()
        {
            return Routine2.Lazy(() =>
            {
                // Shrinks the detail view from RANKING_VIEW_MAX_SCALE to 0 in 0.2 s, then removes
                // it from the display list without calling Dispose.
                return Tween.Create(RANKING_VIEW_MAX_SCALE, 0, 0.2f, 0, Easing.easeInExpo)
                    .OnUpdate(v => _rankingDetailView.scaleX = _rankingDetailView.scaleY = v)
                    .OnComplete(() =>
                    {
                        UniSWFUtils.RemoveFromDisplayList(_rankingDetailView);
                    }).ToRoutine();
            });
        }

        /// <summary>
        /// ナビゲーションを組み込みます
        /// </summary>
        protected override void SetNavigation()
        {
            // 固有ナビの表示
            nav = MainBattleBridge.CreateNavigationBar("対戦結果", PvPType.CLASS_MATCH);
            // Uses the inverse of the fluid scale; for example, a fluidScale of 2 gives the bar a
            // scale of 0.5.
            nav.scaleX = nav.scaleY = 1f / UniSWFUtils.fluidScale;
            ((DisplayObjectContainer)header).addChildAt(nav, ((DisplayObjectContainer)Asset).numChildren - 1);
            // ★半分ズラしを行う
            nav.x = nav.width / 2f * -1f;
        }
    }
}
