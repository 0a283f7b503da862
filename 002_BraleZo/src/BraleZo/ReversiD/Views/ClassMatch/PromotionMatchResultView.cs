/*
 * Drives the result screen shown after a promotional class match, building on the PvP result view.
 * Show chains one long routine: the container and report button appear, a promotional-match info
 * panel is built and scaled in, then reward alerts, an optional class-master plate and the
 * experience and rank-up steps follow, ending with the back button. Which branches run depends on
 * the match result and on flags of the class match held by the PvP registry proxy. The panel and
 * the plate are kept in fields so that later steps can animate and remove them.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views.ClassMatch.Mediator;
using pumpkin.display;
using pumpkin.events;
using BraleZo.ReversiD.Battles.Models.ClassMatch;
using BraleZo.ReversiD.PvPs;
using UnityEngine;
using BraleZo.ReversiD.Main.Views.PvPBattle;

namespace BraleZo.ReversiD.Views.ClassMatch
{
    public class PromotionMatchResultView : PvPResultView
    {
        /// <summary>
        /// Info panel created by BuildPromotionMatchResult. It must exist before the show and hide
        /// tweens of the point display run, and it is disposed when hidden.
        /// </summary>
        private PromotionalMatchInfoMediator _mediator;
        /// <summary>
        /// Class-master plate, set only on the win path where the achievement count rose.
        /// </summary>
        private ClassMatchMasterPlateView _classMatchMasterView;

        public PromotionMatchResultView (MovieClip asset, DisplayObject opponentView, BattleResult result, RewardRegistry rewardRegistry, bool isRecovering) : 
            base (asset, opponentView, result, rewardRegistry, isRecovering)
        {
        }

        /// <summary>
        /// Builds the view on a fresh clip named "cont" from the battle-clear SWF linkage.
        /// </summary>
        public static  IDisplay Create (DisplayObject opponentView, BattleResult result, RewardRegistry rewardRegistry, bool isRecovering)
        {
            PromotionMatchResultView ret = new PromotionMatchResultView (LinkageSWF.CreateMovieClip (LinkageSWF.BATTLE_CLEAR, "cont"), opponentView, result, rewardRegistry, isRecovering);
            return ret;

        }

        public override IEnumerator Show ()
        {
            // The branch flags and the win check are each read once, when Show is called and the
            // serial list is assembled, not as each step is reached. Because ShowClassMatchMaster
            // is called while the list is built, the plate is created and added to the display
            // list at that moment. On a win with a raised achievement, the point panel is hidden
            // before the plate shows. On any other win, it stays until the stock rewards or a tap.
            // On a loss, it is hidden only when rank-up stage effects exist.
            return Routine2.Serial (
                Routine2.Parallel (ShowContainer(),
                ShowReportBtn()),
                Routine2.Func (() => BuildPromotionMatchResult()),
                WaitTap (), 
                Routine2.Parallel (HideOpponent (), HideReportBtn()),
                ShowPromotionMatchPoint(),
                (PvP.Instance.ClassMatchRegistProxy.ClassMatch.HasClassUpReward) ? ShowClassUpRewardAlert() : WaitTap(),
                (Result == BattleResult.WIN) ? 
                     ((PvP.Instance.ClassMatchRegistProxy.ClassMatch.IsIncreasedAchivement) ?
                        Routine2.Serial(
                            HidePromotionMatchPoint(),
                            ShowClassMatchMaster(),
                            (PvP.Instance.ClassMatchRegistProxy.ClassMatch.HasMasterReward) ? ShowMasterRewardAlert() : Routine2.Empty(),
                            (PvP.Instance.ClassMatchRegistProxy.ClassMatch.HasStockReward) ? ShowStockRewardAlert() :  Routine2.Serial(
                                Routine2.Func(() => SetBGEventEnable(true)), WaitTap()),
                            (this.HasRankUpStageEffects) ? this.HideClassMatchMasterView() : Routine2.Empty()
                        ) :
                        Routine2.Serial(
                            (PvP.Instance.ClassMatchRegistProxy.ClassMatch.HasStockReward) ? ShowStockRewardAlert() :  Routine2.Serial(
                                Routine2.Func(() => SetBGEventEnable(true)), WaitTap()),
                            (this.HasRankUpStageEffects) ? this.HidePromotionMatchPoint() : Routine2.Empty()
                     )
                    ) : 
                          (this.HasRankUpStageEffects) ? this.HidePromotionMatchPoint() : Routine2.Empty()

                ,
                ExpAndRankUp(),
                Routine2.Parallel (ShowBackBtn())
            );

        }

        /// <summary>
        /// Each reward alert passes one reward list of the current class match to the bridge and
        /// returns the bridge's routine.
        /// </summary>
        private IEnumerator ShowClassUpRewardAlert()
        {
            return MainBattleBridge.ShowClassMatchReward (PvP.Instance.ClassMatchRegistProxy.ClassMatch.ClassUpRewards);
        }

        private IEnumerator ShowMasterRewardAlert()
        {
            return MainBattleBridge.ShowClassMatchReward (PvP.Instance.ClassMatchRegistProxy.ClassMatch.MasterRewards);
        }

        private IEnumerator ShowStockRewardAlert()
        {
            return MainBattleBridge.ShowClassMatchReward (PvP.Instance.ClassMatchRegistProxy.ClassMatch.StockRewards);
        }

        private IEnumerator ShowPromotionMatchPoint()
        {
            // Background events are switched off while the panel animates and back on once its
            // effect finishes. Lazy defers creating the tween until this step runs, which is after
            // BuildPromotionMatchResult has set _mediator.
            return Routine2.Serial (
                Routine2.Func (() => SetBGEventEnable (false)),
                Routine2.Lazy (() => ShowPromotionalMatchResult ()),
                Routine2.Func (() => SetBGEventEnable (true))
            );
        }

        private IEnumerator HidePromotionMatchPoint()
        {
            // Shrinks the panel from _contentScale to 0 over 0.3 s, then hides and disposes it,
            // with background events disabled for the duration.
            return Routine2.Serial (
                Routine2.Func (() => SetBGEventEnable (false)),
                Routine2.Serial (
                    Tween.Create (_contentScale, 0, 0.3f, 0, Easing.easeOutBack).OnStart (() => 
                        _mediator.visible = true).OnUpdate (v => _mediator.scaleY = _mediator.scaleX = v).OnComplete (() => {
                        _mediator.visible = false;
                        _mediator.Dispose ();
                    }).ToRoutine ()
                ), 
                Routine2.Func (() => SetBGEventEnable (true))
            );
        }

        /// <summary>
        /// The panel starts hidden and only becomes visible through the show tween's OnStart.
        /// </summary>
        private void BuildPromotionMatchResult()
        {
            _mediator = new PromotionalMatchInfoMediator (new PromotionalMatchInfoMediatorDTO (PvP.Instance.ClassMatchRegistProxy));
            _mediator.visible = false;
            _mediator.addEventListener (CEvent.ADDED_TO_STAGE, e =>
                                        {
                // The listener removes itself, so centering and the 100-unit upward shift run only
                // on the first stage add.
                _mediator.removeAllEventListeners (CEvent.ADDED_TO_STAGE);
                LayoutContentCenter (_mediator);
                _mediator.y -= 100;
            });
            this.addChild (_mediator);
        }

        /// <summary>
        /// Grows the panel from 0 to _contentScale over 0.4 s, pauses half a second, then runs the
        /// panel's own effect.
        /// </summary>
        private IEnumerator ShowPromotionalMatchResult()
        {
            return Routine2.Lazy (() =>
                                  Routine2.Serial (
                Tween.Create (0f, _contentScale, 0.4f, 0, Easing.easeOutBack).OnStart (() => _mediator.visible = true).OnUpdate (v => _mediator.scaleY = _mediator.scaleX = v).ToRoutine (),
                Routine2.Wait(.5f),
                _mediator.StartEffect ()
            )
            );
        }

        private IEnumerator ShowClassMatchMaster()
        {
            // The DTO is built from the class match as it stands when this method is called.
            var dto = new ClassMatchRegistDTO (PvP.Instance.ClassMatchRegistProxy.ClassMatch);
            BuildClassMatchMaster ();
            return Routine2.Serial (
                _classMatchMasterView.Show (dto)
            );
        }

        private void BuildClassMatchMaster()
        {
            // Laid out the same way as the info panel: centered when added to the stage, then
            // raised by 100.
            _classMatchMasterView = new ClassMatchMasterPlateView();
            _classMatchMasterView.addEventListener (CEvent.ADDED_TO_STAGE, e =>
                                                    {
                _classMatchMasterView.removeAllEventListeners (CEvent.ADDED_TO_STAGE);
                LayoutContentCenter (_classMatchMasterView);
                _classMatchMasterView.y -= 100;
            });
            this.addChild (_classMatchMasterView);
        }

        private System.Collections.IEnumerator HideClassMatchMasterView()
        {
            // Shrinks the plate from 1 to 0 over 0.2 s, then removes it from the display list.
            // Lazy delays the tween until the step is reached, after the plate has been built.
            return Routine2.Lazy (
                     () => Tween.Create (1, 0, 0.2f, 0, Easing.easeInExpo).OnUpdate (v => _classMatchMasterView.scaleY = _classMatchMasterView.scaleX = v).OnComplete (() => UniSWFUtils.RemoveFromDisplayList (this._classMatchMasterView)).ToRoutine ()
                     
            );
        }

        protected override System.Collections.IEnumerator ExpAndRankUp ()
        {
            // Wraps the base experience and rank-up routine in a one-step serial without adding
            // steps.
            return Routine2.Serial (
                base.ExpAndRankUp ()
            );
        }

        protected override void SetNavigation ()
        {
            nav = MainBattleBridge.CreateNavigationBar ("対戦結果", PvPType.CLASS_MATCH);
            // Scaling by the reciprocal of fluidScale keeps the bar at its unscaled size; with a
            // fluidScale of 2, the bar's scale is set to 0.5.
            nav.scaleY =
                nav.scaleX =
                1 / UniSWFUtils.fluidScale;
            header.addChildAt (nav, Asset.numChildren - 1);
            // Moves the bar left by half its own width, so a bar 600 wide ends up at x = -300.
            nav.x = nav.width / 2 * -1;
        }
    }
}
