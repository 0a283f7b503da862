/*
 * Plays a full-screen reach or bingo effect: a base asset with a rotating ray, plus a text clip on
 * the shared foreground 2D stage, and for BINGO a star particle on the front 3D layer. Timings and
 * animation curves come from a settings asset loaded once in the constructor. Appear fades the
 * text and base in, starts the ray spin without waiting for it, plays a type-specific sound and
 * waits for the text to scale in. For REACH it also fades both out before finishing. Destroy
 * undoes what was set up outside this container: it stops the ray, destroys the particle and
 * switches off the camera layers.
 */
using System;
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    /// <summary>
    /// ビンゴエフェクトビュー
    /// </summary>
    public class GachaBingoEffectView : AppDisplayObjectContainer
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GachaBingoEffectView(ImmutableGachaBingoModel.Type bingoType)
        {
            mBingoType = bingoType;
            // Appear, RotateRay and AddText read their durations and animation settings from this
            // asset.
            mViewSettings = Resources.Load<GachaBingoViewSettings>("GachaBingo/GachaBingoViewSettings");

            AddChildren();
            Layout();
        }

        /// <summary>
        /// エフェクト出現
        /// </summary>
        public IEnumerator Appear()
        {
            // テキスト
            mTextMc.alpha = 0;
            mTextMc.visible = true;
            FadeIn(mTextMc, mViewSettings.effectTextFadeInDuration, 0, false, "linear");

            // ベース
            mAsset_mc.alpha = 0;
            mAsset_mc.visible = true;
            FadeIn(mAsset_mc, mViewSettings.effectFadeInDuration, mViewSettings.effectTextFadeInDuration, false, "linear");

            // ライン
            UnityUtils.StartCoroutine(RotateRay());

            // SE
            AudioManager.PlayAudioEvent(mBingoType == ImmutableGachaBingoModel.Type.REACH ? "sfx_sys072_s" : "sfx_sys073_s");

            // テキスト追加
            yield return UnityUtils.StartCoroutine(AddText());

            // Only REACH fades out here. BINGO ends the coroutine with the effect still on screen.
            if (mBingoType == ImmutableGachaBingoModel.Type.REACH)
            {
                // リーチの場合は演出を終了する
                FadeOut(mTextMc, mViewSettings.effectTextFadeInDuration, 0, false, "linear");
                FadeOut(mAsset_mc, mViewSettings.effectTextFadeInDuration, 0, false, "linear");
                // Both fade-outs use the text fade duration, so waiting that long ends the
                // coroutine as they finish.
                yield return new WaitForSeconds(mViewSettings.effectTextFadeInDuration);
            }
        }

        /// <summary>
        /// 廃棄
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();

            // mRayAnim stays null if Appear never started the ray.
            if (mRayAnim != null)
            {
                mRayAnim.Stop();
            }

            if (mStarParticle != null)
            {
                GameObject.Destroy(mStarParticle);
                // The 3D layer is switched off only when a particle exists, matching the
                // BINGO-only activation in AddChildren.
                CameraHelper.Activate3Ds(false);
            }

            if (mTextMc != null)
            {
                // The text was added to the shared foreground stage, not to this view, so it is
                // removed here explicitly. The foreground layer is then switched off.
                CameraHelper.Foreground2DStage.removeChild(mTextMc);
                CameraHelper.ActivateForeground2D(false);
                mTextMc = null;
            }
        }

        /// <summary>
        /// AppSpriteに子アセットを追加
        /// </summary>
        private void AddChildren()
        {
            MovieClip asset = LinkageSWF.CreateMovieClip(LinkageSWF.GACHA_BINGO, "BingoEffect");
            asset.visible = false;
            AddAsset(asset);

            mRayMc = AppDisplayObjectContainer.AsMovieClip(asset, "Ray");
            // Frame 2 is used for BINGO and frame 1 for any other type. The text clip below
            // follows the same rule.
            mRayMc.gotoAndStop(mBingoType == ImmutableGachaBingoModel.Type.BINGO ? 2 : 1);

            mTextMc = LinkageSWF.CreateMovieClip(LinkageSWF.GACHA_BINGO, "BingoText");
            mTextMc.visible = false;
            mTextMc.gotoAndStop(mBingoType == ImmutableGachaBingoModel.Type.BINGO ? 2 : 1);
            CameraHelper.Foreground2DStage.addChild(mTextMc);
            // This activation is paired with the deactivation in Destroy.
            CameraHelper.ActivateForeground2D(true);

            if (mBingoType == ImmutableGachaBingoModel.Type.BINGO)
            {
                mStarParticle = ParticleFactory.CreateGachaBingoParticle(CameraHelper.Front3DLayer);
                CameraHelper.Activate3Ds(true);
            }
        }

        /// <summary>
        /// 整列
        /// </summary>
        protected override void Layout()
        {
            LayoutUtils.FitToStageWidth(mAsset_mc);
            LayoutUtils.FitToStageWidth(mTextMc);
            // Both clips are centred on the stage. For example, a stage width of 960 gives x =
            // 480.
            mTextMc.x = mAsset_mc.x = LayoutUtils.STAGE_W * 0.5f;
            mTextMc.y = mAsset_mc.y = LayoutUtils.STAGE_H * 0.5f;
        }

        /// <summary>
        /// ライン回転
        /// </summary>
        private IEnumerator RotateRay()
        {
            // The rotation is re-applied each frame from 0 to 360 degrees until the operation
            // stops waiting.
            mRayAnim = new AnimateOperation(0, 360, mViewSettings.effectRayAnim);
            while (mRayAnim.keepWaiting)
            {
                mRayMc.rotation = mRayAnim.value;
                yield return null;
            }
        }

        /// <summary>
        /// テキスト追加
        /// </summary>
        private IEnumerator AddText()
        {
            // The text starts at three times its current scale and shrinks back. For example,
            // scaleX 0.5 animates from 1.5 down to 0.5, and scaleY copies it so the text scales
            // uniformly.
            AnimateOperation animation = new AnimateOperation(mTextMc.scaleX * 3, mTextMc.scaleX, mViewSettings.effectTextAnim);
            while (animation.keepWaiting)
            {
                mTextMc.scaleY = mTextMc.scaleX = animation.value;
                yield return null;
            }
        }

        private ImmutableGachaBingoModel.Type mBingoType;
        private GachaBingoViewSettings mViewSettings;
        private MovieClip mRayMc;
        private MovieClip mTextMc;
        private GameObject mStarParticle;
        private AnimateOperation mRayAnim;
    }
}
