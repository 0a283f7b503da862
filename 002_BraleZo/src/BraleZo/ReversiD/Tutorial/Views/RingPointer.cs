/*
 * Shows a blinking ring marker in round, wide or rectangular shape. It goes hidden onto the "2D
 * Camera Front" stage if that exists, else onto the overlay layer. Show makes it visible with the
 * clip fully transparent and starts a looping coroutine. Every 2 seconds that loop launches a
 * separate pulse that fades the clip in over 1 s and out over 1 s. Remove stops the loop, fades
 * the container's alpha from its current value and then calls Destroy. front2D is static and
 * shared by all rings.
 */
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Tutorial.Views
{

    public class RingPointer : DisplayObjectContainer
    {
        public enum Type
        {
            NORMAL=0,
            WIDE=1,
            SQUARE=2
        }

        internal MovieClip asset;

        /// <summary>
        /// Created once in the constructor so StartMotion and StopMotion start and stop the same
        /// coroutine object.
        /// </summary>
        private IEnumerator blinkMotion;

        /// <summary>
        /// Static, so the last Create that found the front camera decides where every Destroy
        /// removes from.
        /// </summary>
        private static MovieClipOverlayCameraBehaviour front2D;

        private RingPointer(MovieClip mc)
        {
            asset = mc;
            addChild(asset);
            blinkMotion = BlinkMotion();
            visible = false;
        }

        public static RingPointer Create(Type type)
        {
            // NORMAL and WIDE pick their clips; any other value gives the rectangular ring.
            var pt =
                (type == Type.NORMAL) ? new RingPointer(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_FIRSTPLAY, "ring")) :
                (type == Type.WIDE) ? new RingPointer(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_FIRSTPLAY, "ring_wide")) :
                new RingPointer(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_FIRSTPLAY, "ring_rect"));

            var obj = GameObject.Find("2D Camera Front");
            if (obj != null)
            {
                front2D = GameObject.Find("2D Camera Front").GetComponent<MovieClipOverlayCameraBehaviour>();
                pt.scaleY = pt.scaleX = UniSWFUtils.fluidScale;
                front2D.stage.addChildAt(pt, 0);
            }
            else
            {
                UniSWFUtils.AddToDisplayList(pt, true, Layer.OVERLAY);
            }
            
            return pt;
        }

        public IEnumerator Show()
        {
            return Routine2.Serial(
                Routine2.Func(() => { visible = true; asset.alpha = 0; }),
                Routine2.Func(StartMotion)
            );
        }

        public IEnumerator Remove()
        {
            // The loop is stopped first so no new pulse starts during the fade. A pulse already
            // launched runs as its own coroutine and keeps changing the clip alpha, while this
            // tween fades the container alpha.
            return Routine2.Serial(
                Routine2.Func(StopMotion),
                Tween.Create(this.alpha, 0f, 0.2f, 0f, Easing.easeInOutExpo).OnUpdate((float v) =>
                {
                    alpha = v;
                }).ToRoutine(),
                Routine2.Func(Destroy)
            );
        }

        public void Destroy()
        {
            // Also stops the loop here, because Destroy can be called directly without Remove.
            StopMotion();
            if (front2D != null)
            {
                front2D.stage.removeChild(this);
            }
            else
            {
                UniSWFUtils.RemoveFromDisplayList(this);
            }
        }

        private void StartMotion()
        {
            UnityUtils.StartCoroutine(blinkMotion);
        }
        private void StopMotion()
        {
            UnityUtils.StopCoroutine(blinkMotion);
        }

        private IEnumerator BlinkMotion()
        {
            // One WaitForSeconds instance is reused on every iteration.
            var waitForSeconds = new WaitForSeconds(2);
            while(true)
            {
                // Each pulse takes 1 s in and 1 s out, matching the 2 s wait, so pulses run back
                // to back.
                UnityUtils.StartCoroutine(Routine2.Serial(
                    Tween.Create(0, 1, 1, 0f, Easing.easeInOutCirc).OnUpdate((float v) =>
                    {
                        asset.alpha = v;
                    }).ToRoutine(),
                    Tween.Create(1, 0, 1, 0f, Easing.easeInOutCirc).OnUpdate((float v) =>
                    {
                        asset.alpha = v;
                    }).ToRoutine()
                ));
                yield return waitForSeconds;
            }
        }
    }
}
