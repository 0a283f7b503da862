/*
 * Animates one required item orbiting a center point. The item shows either a card thumbnail or an
 * evolution-item thumbnail. Once StartAnimation is called, every frame places it on a circle from
 * mAngle, mCurrentRadius and mCenter, scales it by mCurrentScale, and adds a small random wobble
 * to its inner asset. A 3D particle is dragged along to the same world position. Two serial tweens
 * first pull the item in from double radius and scale while fading it in, then shrink both to zero
 * and report the item's index.
 */
using System;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
	public class EvolutionAnimationViewItem : AppDisplayObjectContainer
    {
        /// <summary>
        /// Both angles are in degrees and are converted to radians each frame.
        /// </summary>
        private float mAngle;
        private float mWaveAngle;
        /// <summary>
        /// Degrees added to mWaveAngle per frame, chosen between -5 and 5, so each item wobbles at
        /// its own speed and direction.
        /// </summary>
        private float mWaveSpeed;
        private float mRadius;
        private float mCurrentRadius;
        private float mCurrentScale;
        private Vector2 mCenter;
        private float mScale;
        private int mIndex;

        private Routine mRoutine;
        private GameObject mParticle_go;
        private Thumbnail mThumb_mc;

        public ImmutableEvolutionNeedItemModel NeedItem { get; private set; }

        public EvolutionAnimationViewItem(ImmutableEvolutionNeedItemModel needItem)
        {
            // Stays invisible until the first tween fades it in.
            alpha = 0;
            NeedItem = needItem;

            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            mThumb_mc.Destroy();
            mRoutine.Stop();
            UnityEngine.Object.Destroy(mParticle_go);
            base.Destroy();
        }

        public void StartAnimation(int index, float startAngle, float radius, Vector2 center, float scale, System.Action<int> completeCallback)
        {
            mIndex              = index;
            mAngle              = startAngle;
            mRadius             = radius;
            mCenter             = center;
            mScale              = scale;
            mWaveSpeed          = UnityEngine.Random.Range(-5f, 5f);
            // Starting at double the target values matches the first tween's v = 1 state, so the
            // first frame doesn't jump.
            mCurrentRadius      = mRadius * 2f;
            mCurrentScale       = mScale * 2f;

            addEventListener(CEvent.ENTER_FRAME, OnFrameChanged);
            // As v runs from 1 to 0, the first tween moves radius and scale from twice to exactly
            // their targets while alpha rises to 1. Its only index-dependent argument, mIndex *
            // 0.1 + 0.4 (0.4, 0.5, 0.6…), staggers the items. The second tween takes radius and
            // scale down to zero, collapsing the item into the center before it reports.
            mRoutine = Routine.Serial(
                Routine.Tween(
                    Tween.Create(1f, 0f, 0.5f, mIndex * 0.1f + 0.4f, Easing.easeOutExpo)
                        .OnUpdate((float v)=>{
                            mCurrentRadius = mRadius + (v * mRadius);
                            mCurrentScale = mScale + (v * mScale);
                            alpha = 1f - v;
                        })
                ),
                Routine.Tween(
                    Tween.Create(1f, 0f, 0.65f, 0.5f, Easing.easeInExpo)
                        .OnUpdate((float v)=>{
                            mCurrentRadius = mRadius * v;
                            mCurrentScale = mScale * v;
                        })
                        .OnComplete(()=>{
                            completeCallback(index);
                        })
                )
            );
            UnityUtils.StartCoroutine(mRoutine);
        }

        private void AddChildren()
        {
            AddAsset(null);
            if((NeedItem.Card != null)) {
                var thumb_mc = CardThumbnail.Create(null, false, false);
                thumb_mc.StatusHidden = true;
                thumb_mc.Update(NeedItem.Card, CardSort.GETTIME);
                mThumb_mc = thumb_mc;
            } else {
                var thumb_mc = new EvolutionItemThumbnail(false);
                thumb_mc.Update(NeedItem.EvoItem, true);
                mThumb_mc = thumb_mc;
            }

            mThumb_mc.x = -85;
            mThumb_mc.y = -85;
            mAsset_mc.addChild(mThumb_mc);
            Scale(mAsset_mc, LayoutUtils.MIN_SCALE * 0.7f);
        }

        private void OnFrameChanged(CEvent e)
        {
            // Degrees to radians: 90° gives π/2, so cos is 0 and the item sits straight off the
            // center along y.
            var angle = mAngle / 360f * 3.14159265359f * 2f;
            x = Mathf.Cos(angle) * mCurrentRadius + mCenter.x;
            y = Mathf.Sin(angle) * mCurrentRadius + mCenter.y;

            Scale(this, mCurrentScale);

            // The asset circles 10 units around the item's own position at mWaveSpeed degrees per
            // frame.
            mWaveAngle+=mWaveSpeed;
            angle = mWaveAngle / 360f * 3.14159265359f * 2f;
            mAsset_mc.x = Mathf.Cos(angle) * 10f;
            mAsset_mc.y = Mathf.Sin(angle) * 10f;
            UpdateParticle();
        }

        private void UpdateParticle()
        {
            // Uses the asset's wobbling position plus the item's position, so the particle follows
            // the thumbnail's wobble.
            var pos = CameraHelper.ToWorld(mAsset_mc.x + x, mAsset_mc.y + y, CameraHelper.Back3D.GetComponent<Camera>());
            // The particle is created lazily on the first frame; card items have no EvoItem and
            // use UNKNOWN.
            if((mParticle_go == null)) {
                EvolutionItemType type = EvolutionItemType.UNKNOWN;
                if((NeedItem.EvoItem != null)) {
                    type = NeedItem.EvoItem.Type;
                }
                mParticle_go = ParticleFactory.CreateEvolutionItem(type, pos, CameraHelper.Back3DLayer);
            }
            mParticle_go.transform.localPosition = pos;
        }

	}
}
