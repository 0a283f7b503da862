/*
 * Shows a thinking indicator near the screen's right edge on the overlay layer, with the latest
 * created instance kept in a static property. Setting Value picks one of three frames, re-rolls
 * the speech clip on that frame and sets how fast it pulses. Show fades and slides the indicator
 * in and starts an endless pulse and a periodic hop, which Reset stops.
 */
using System.Collections;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using UnityEngine;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Views
{
    public class ThinkingDisplay : DisplayObjectContainer
    {
        readonly MovieClip _asset;
        MovieClip serif;
        readonly float initY;

        public ThinkingDisplay(MovieClip asset)
        {
            _asset = asset;
            addChild(asset);
            // The rest y scales with the fluid UI scale; Show and Jump move the indicator around
            // it.
            initY = 190 * UniSWFUtils.fluidScale;
            x = UnityEngine.Screen.width * 0.89f;
            y = initY;
            Reset();
        }

        public static ThinkingDisplay Create()
        {
            Instance = new ThinkingDisplay(
                LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_PVP, "thinking")
                );
            UniSWFUtils.AddToDisplayList(Instance, true, BraleZo.ReversiD.Utils.Layer.OVERLAY);
            return Instance;
        }

        public static ThinkingDisplay Instance { get; private set; }

        public void Reset()
        {
            visible = false;
            alpha = 0;
            _asset.gotoAndStop(1);
            SetSerif();
            StopBlink();
        }

        private void SetSerif()
        {
            serif = _asset.getChildByName<MovieClip>("serif");
            // Picks a random frame of the speech clip each time. The child is looked up again
            // because changing the parent frame can swap it.
            serif.gotoAndStop(Mathf.FloorToInt(Random.value * serif.totalFrames));
        }

        public float Value
        {
            set
            {
                int frame = _asset.currentFrame;
                // Lower values show higher frames: 0.3 gives frame 3 at speed 0.1, 0.5 gives frame
                // 2 at 0.05, and 0.6 or more gives frame 1 at 0.03.
                int nextFrame = value < 0.4f ? 3 : value < 0.6f ? 2 : 1;
                if (frame != nextFrame)
                {
                    _asset.gotoAndStop(nextFrame);
                    SetSerif();
                }
                blinkSpeed =
                    nextFrame == 3 ? 0.1f :
                    nextFrame == 2 ? 0.05f :
                    0.03f;
                // At zero the pulse stops and the speech is left fully opaque.
                if (ReversidUtils.IsEqualsFloat(value, 0))
                {
                    StopBlink();
                    serif.alpha = 1;
                }
            }
        }

        Routine blink;
        float blinkSpeed;
        void StopBlink()
        {
            if (blink != null) blink.Stop();
            blink = null;
        }

        public void Show()
        {
            visible = true;
            Tween.Create(0, 1, 0.4f, 0, Easing.easeOutBack)
                .OnUpdate(v =>
                {
                    alpha = v;
                    // Slides down from 30 above the rest position as it fades in.
                    y = (1 - v) * -30 + initY;
                }).Play();

            blink = Routine.Parallel(Blink(), Jump());
            UnityUtils.StartCoroutine(blink);
        }


        private IEnumerator Blink()
        {
            float t = 0;
            for (; ; )
            {
                float n = Mathf.Sin(t += blinkSpeed);
                if (serif != null)
                {
                    // Maps the sine from -1..1 to an alpha of 0.2..1.0; for example, n = 0 gives
                    // 0.6.
                    serif.alpha = ((n * 0.8f) + 0.8f) / 2 + 0.2f;
                }
                yield return null;
            }
        }
        private IEnumerator Jump()
        {
            int t = 0;
            for (; ; )
            {
                // The check passes when t is 151 before the increment, so a hop 7 down and back
                // starts about every 152 frames. The hop runs as its own coroutine so this loop
                // keeps counting.
                if (t++ > 150)
                {
                    t = 0;
                    UnityUtils.StartCoroutine(Routine.SerialTween(
                        Tween.Create(0, 1, 0.2f, 0, Easing.easeInExpo)
                            .OnUpdate(v => { y = initY + v * 7; }),
                        Tween.Create(1, 0, 0.4f, 0, Easing.easeOutExpo)
                            .OnUpdate(v => { y = initY + v * 7; })
                        ));
                }
                yield return null;
            }
        }
    }
}
