/*
 * Plays the card evolution sequence. On construction it adds the asset and a full-screen tap area,
 * switches on the 3D and back 2D cameras, hides the main background, and starts one serial
 * coroutine. The coroutine shows the floor and zooms out the pre-evolution character. It then runs
 * the orbiting need-item animation with timed sound, particle and light effects, and swaps in the
 * evolved character with its rarity and title. Finally it arms a tap-to-close button and closes by
 * itself after four seconds. Close and Destroy both cancel pending timeouts and remove child
 * views, but only Destroy also stops the coroutine and restores the camera and background state.
 */
using System;
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.tweener;
using pumpkin.utils;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
    public class EvolutionAnimationView : AbstractCharacterDisplay
    {
        /// <summary>
        /// Handles returned by Timer.SetTimeout. mItemsTimingId is overwritten as its chained
        /// timeouts replace each other, so ClearTimingTimer cancels whichever stage is still
        /// pending.
        /// </summary>
        private int mItemsTimingId;
        private int mBeforeEffectTimingId;
        private BraleZo.ReversiD.Main.Models.ImmutableEvolutionResultModel mResult;
        private BraleZo.ReversiD.Main.Models.ImmutableEvolutionCardModel mEvolutionCard;
        private BraleZo.ReversiD.Utils.Routine mAnimationRoutine;

        private BraleZo.ReversiD.Main.Views.CardBox.EvolutionAnimationViewTitle mTitle_mc;
        private BraleZo.ReversiD.Main.Views.CardBox.EvolutionAnimationViewItems mItems_mc;
        private BraleZo.ReversiD.Views.BackgroundView mSkipButtonArea_mc;

        private UnityEngine.GameObject mBeforeEffect_go;

        /// <summary>
        /// AddChildren must run before StartAnimation, because every skip button created by the
        /// coroutine is built on mSkipButtonArea_mc.
        /// </summary>
        public EvolutionAnimationView(BraleZo.ReversiD.Main.Models.ImmutableEvolutionResultModel result, BraleZo.ReversiD.Main.Models.ImmutableEvolutionCardModel evolutionCard, System.Action completeCallback):base((completeCallback)) {
            mResult = result;
            mEvolutionCard = evolutionCard;

            AddChildren();

            CameraHelper.Activate3Ds(true);
            CameraHelper.ActivateBack2D(true);
            MainScene.Instance.HiddenBackground = true;

            StartAnimation();
        }

        /// <summary>
        /// Stopping the coroutine before removing views keeps later steps, such as ShowAfterCard,
        /// from running against views that are already gone.
        /// </summary>
        public override void Destroy()
        {
            CameraHelper.Activate3Ds(false);
            CameraHelper.ActivateBack2D(false);
            MainScene.Instance.HiddenBackground = false;
            UnityUtils.StopCoroutine(mAnimationRoutine);
            mAnimationRoutine = null;
            ClearTimingTimer();
            RemoveAllViews();

            UnityEngine.Object.Destroy(mBeforeEffect_go);
            base.Destroy();
        }

        /// <summary>
        /// Unlike Destroy, this leaves the coroutine, the camera state and the before-effect
        /// particle in place.
        /// </summary>
        public override void Close()
        {
            ClearTimingTimer();
            RemoveAllViews();
            base.Close();
        }

        protected override void AddChildren()
        {
            AddAsset(null);
            AddSkipButtonArea();
        }

        private void ClearTimingTimer()
        {
            Timer.ClearTimeout(mItemsTimingId);
            Timer.ClearTimeout(mBeforeEffectTimingId);
        }

        private void StartAnimation()
        {
            ShowFloor(CameraHelper.Back2DStage, 0.2f);

            // Timeline: 0.13 s wait, a 0.3 s character zoom-out, a 0.1 s wait, then ShowItems,
            // which blocks until the item phase is done or tapped past. ShowAfterCard follows,
            // then a tap button that closes, and Skip closes anyway 4 s later, so Close can run
            // twice.
            mAnimationRoutine = Routine.Serial(
                Routine.Wait(0.13f),
                Routine.Func(()=>{
                    ZoomOutCharacter(CameraHelper.Back2DStage, mResult.BeforeCard.Id, 0.3f);
                }),
                Routine.Wait(0.1f),
                ShowItems(),
                ShowAfterCard(),
                Routine.Func(()=>{
                    // btn is declared before assignment so the lambda can capture it and destroy
                    // the very button that was tapped.
                    UIButton btn = null;
                    btn = CreateSkipButton(()=>{
                        Close();
                        btn.Destroy();
                    });
                }),
                Skip()
            );

            UnityUtils.StartCoroutine(mAnimationRoutine);
        }

        private void StartTitleAnimation()
        {
            mTitle_mc = new BraleZo.ReversiD.Main.Views.CardBox.EvolutionAnimationViewTitle(mResult.EvolutionCard, mEvolutionCard.EvoType);
            mAsset_mc.addChild(mTitle_mc);
            mTitle_mc.x = LayoutUtils.STAGE_W * 0.5f;
            mTitle_mc.y = LayoutUtils.STAGE_H * 0.18f;

            LayoutUtils.ScaleToStageScale(mTitle_mc);
            mTitle_mc.StartAnimation();
        }

        private void AddSkipButtonArea()
        {
            mSkipButtonArea_mc = new BackgroundView(0f, true);
            addChild(mSkipButtonArea_mc);
        }

        private void RemoveSkipButtonArea()
        {
            if ((mSkipButtonArea_mc != null)) {
                mSkipButtonArea_mc.Destroy();
                removeChild(mSkipButtonArea_mc);
                mSkipButtonArea_mc = null;
            }
            // Runs even when the area was already removed, so the background is restored on every
            // call.
            MainScene.Instance.HiddenBackground = false;
        }

        private void AddItems(System.Action completeCallback)
        {
            AudioManager.PlayAudioEvent("sfx_sys033");

            // The callback fires once, when the last item's animation reports completion.
            mItems_mc = new BraleZo.ReversiD.Main.Views.CardBox.EvolutionAnimationViewItems(mEvolutionCard.NeedItems);
            mItems_mc.StartAnimation((BraleZo.ReversiD.Main.Views.CardBox.EvolutionAnimationViewItems sender)=>{
                completeCallback();
            });
            mAsset_mc.addChild(mItems_mc);
        }

        private void RemoveItems()
        {
            if ((mItems_mc != null)) {
                mItems_mc.Destroy();
                mAsset_mc.removeChild(mItems_mc);
                mItems_mc = null;
            }
        }

        private void RemoveAllViews()
        {
            RemoveItems();
            RemoveSkipButtonArea();
            RemoveCharacter();
        }

        /// <summary>
        /// isDone is set either by tapping the skip button or by the final timeout, and the loop
        /// polls it once per frame. Unskipped timing is: items start at once with a sound; at 2200
        /// ms the before-effect particle appears; 300 ms after the items finish the light flashes;
        /// 1750 ms later a jingle plays and the phase ends. A tap makes each later callback skip
        /// its effect.
        /// </summary>
        private IEnumerator ShowItems()
        {
            bool isDone = false;
            var btn = CreateSkipButton(()=>{
                isDone = true;
            });

            // The sound plays even after a skip; only the particle depends on isDone.
            mBeforeEffectTimingId = Timer.SetTimeout(2200, () => {
                AudioManager.PlayAudioEvent("sfx_sys034");
                if((isDone == false)) {
                    mBeforeEffect_go = ParticleFactory.CreateEvolutionBefore(CameraHelper.Front3DLayer);
                    mBeforeEffect_go.transform.position = CameraHelper.ToWorld(mFloor_mc.x, mFloor_mc.y, CameraHelper.Front3D.GetComponent<Camera>());
                }
            });

            AddItems(()=>{
                if((isDone == false)) {
                    // Each check of isDone happens at fire time, so a tap between stages stops the
                    // chain there.
                    mItemsTimingId = Timer.SetTimeout(300, () => {
                        if((isDone == false)) {
                            ShowBrightnessLight(1200f, 0.75f, 0.65f);
                            mItemsTimingId = Timer.SetTimeout(1750, () => {
                                isDone = true;
                                AudioManager.PlayAudioEvent("jingle006");
                            });
                        }
                    });
                }
            });

            while((isDone == false))
            {
                yield return null;
            }

            // The button is destroyed here so later taps go only to the button created after
            // ShowAfterCard.
            btn.Destroy();
            yield return null;
        }

        private IEnumerator ShowAfterCard()
        {
            // Clears the item phase before the result particle and the evolved character appear;
            // mEffect_go is inherited state.
            UnityEngine.Object.Destroy(mBeforeEffect_go);
            RemoveItems();
            mEffect_go = ParticleFactory.CreateEvolutionResult(CameraHelper.Front3DLayer, CameraHelper.Back3DLayer);

            RemoveCharacter();
            ZoomInCharacter(mAsset_mc, mResult.EvolutionCard.Id, 0.55f);

            ShowRarity(mResult.EvolutionCard.RarityType, 0.2f, 0.6f);

            StartTitleAnimation();
            yield return null;
        }

        /// <summary>
        /// Every button created here targets the same shared tap area, so only one should exist at
        /// a time.
        /// </summary>
        private UIButton CreateSkipButton(System.Action callback)
        {
            var btn = new UIButton(mSkipButtonArea_mc, (UIButton sender)=>{
                callback();
            });
            return btn;
        }

        private IEnumerator Skip()
        {
            // WaitForSeconds uses scaled game time.
            yield return new WaitForSeconds(4);
            Close();
        }

    }
}
