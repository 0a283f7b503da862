/*
 * Shows an enemy's dialogue as a stack of speech balloons. AddBalloon builds a Balloon from the
 * given lines, stores it by its child index together with the tween that fades it in, and returns
 * that tween. WaitTap waits for a mouse-down, stops the tween, shows the text in full and advances
 * Current, so the next added balloon becomes the front one. ShowNext attaches the shared "next"
 * marker under the front balloon. Because Current and the dictionary keys both count balloons from
 * 0, callers are expected to alternate AddBalloon and WaitTap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniLinq;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;

using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Battles.Views {
    public class EnemyBalloon : DisplayObjectContainer {
        int Current = 0;
        DisplayObjectContainer container;
        Dictionary<int, BalloonObject> balloons = new Dictionary<int, BalloonObject>();
        MovieClip next;
        bool waitingTap = true;

        public EnemyBalloon(MovieClip asset) {
            addChild(asset);
            width = Screen.width;
            height = Screen.height * 0.7f;
            y = 190 * UniSWFUtils.fluidScale;
            container = new DisplayObjectContainer();
            // Balloons are placed relative to this horizontally centred point.
            container.x = Screen.width / 2;
            container.y = 222 * UniSWFUtils.fluidScale;

            UniSWFUtils.AddToDisplayList(container, true, Layer.CONTENT);

            next = asset.getChildByName<MovieClip>("next");
            // The marker stays hidden until ShowNext fades it in.
            ResetNext();
        }

        public static EnemyBalloon Create() {
            EnemyBalloon balloon = new EnemyBalloon(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_UI, "enemyBalloon"));
            UniSWFUtils.AddToDisplayList(balloon, false, Layer.BACKGROUND);
            return balloon;
        }

        private Balloon CurrentBalloon {
            get {
                // Matches on the index given at creation, not on child order.
                return UniSWFUtils.getAllChildren<Balloon>(container).FirstOrDefault(balloon => balloon.Index == Current);
            }
        }

        public IEnumerator AddBalloon(List<string> serif) {
            // The index is the number of balloons already in the container, so the first is 0, the
            // second 1, and so on, in step with Current.
            Balloon balloon = Balloon.Create(serif, container.numChildren);
            balloon.alpha = 0;
            container.addChild(balloon);

            Routine routine = ShowBalloon(balloon);
            // If an index repeats, the first entry is kept and the new tween is not tracked for
            // skipping.
            if (!balloons.ContainsKey(balloon.Index)) {
                balloons.Add(balloon.Index, new BalloonObject(balloon, routine));
            }
            
            return routine;
        }

        public IEnumerator ShowNext() {
            return Routine.Tween(
                    Tween.Create(0, 1, 0.4f, easing:Easing.easeInOutExpo)
                    .OnStart(() => {
                        next.gotoAndPlay(1);
                        next.x = 0;
                        // Re-parenting the marker into the balloon makes it follow that balloon's
                        // layout, 3 units below its bottom edge.
                        next.y = CurrentBalloon.height + 3;
                        CurrentBalloon.addChild(next);
                        next.visible = true;
                    })
                    .OnUpdate(v => next.alpha = v)
                    );
        }

        public IEnumerator WaitTap() {

            // This listener only clears the flag; the loop below polls it once per frame.
            addEventListener(MouseEvent.MOUSE_DOWN, e => waitingTap = false);

            while (waitingTap == true) {
                yield return null;
            }
            // Restored so the next WaitTap call waits again.
            waitingTap = true;

            // The listener is an anonymous lambda, so it is removed by event type.
            removeAllEventListeners(MouseEvent.MOUSE_DOWN);

            ResetNext();

            // Stops the balloon's tween early and forces its text fully visible before moving on.
            SkipBalloon(Current);

            Current++;
        }

        private void SkipBalloon(int index) {
            if (!balloons.ContainsKey(index)) return;

            balloons[index].routine.Stop();
            balloons[index].Balloon.ShowTextImmidiately();
        }

        public IEnumerator Dispose() {
            next.stop();
            UniSWFUtils.RemoveFromDisplayList(this);
            UniSWFUtils.RemoveFromDisplayList(container);
            container = null;
            balloons = null;
            yield return null;
        }

        private void ResetNext() {
            next.alpha = 0;
            next.visible = false;
        }

        private Routine ShowBalloon(Balloon balloon) {

            return Routine.Tween(
                Tween.Create(0, 1, 0.4f, easing:Easing.easeOutBack)
                .OnStart(()=> {
                    AudioManager.PlayAudioEvent("sfx_sys006");
                    // The text is shown at full at the start; the tween itself only drives Layout.
                    balloon.ShowTextImmidiately();
                })
                .OnUpdate(Layout));
        }

        /// <summary>
        /// Lays out from the front balloon (Current) back to 0, so every index from 0 to Current
        /// must already be in the dictionary. For example, at v = 0.5 the front balloon gets alpha
        /// 0.5 and y = -10, and the one behind it gets alpha 0.15 and y = -10 + frontHeight + 20.
        /// </summary>
        private void Layout(float v) {
            float y = 0;
            bool first = true;
            for (int i = Current; i >= 0; i--) {
                Balloon b = balloons[i].Balloon;
                b.alpha = first ? v : v * 0.3f;
                b.y = (1 - v) * -20 + y;
                y += balloons[i].originalHeight + 20;
                first = false;
            }
        }

        class BalloonObject {
            internal BalloonObject(Balloon balloon, Routine r) {
                this.Balloon = balloon;
                // Height is read once at creation, so later children such as the marker do not
                // change the spacing.
                originalHeight = balloon.height;
                routine = r;
            }

            internal Balloon Balloon { get; private set; }
            internal float originalHeight { get; private set; }
            internal Routine routine { get; private set; }
        }
    }

    class Balloon : DisplayObjectContainer {
        readonly List<UnityTTFBitmapTextField> texts;

        public Balloon(MovieClip asset, List<string> serif, int index) {
            addChild(asset);
            Index = index;
            texts = CreateTF(serif);

            asset.mouseEnabled = false;
            asset.mouseChildrenEnabled = false;
        }

        public static Balloon Create(List<string> serif, int index) {
            // The asset is chosen by line count, so three lines load "balloon3".
            string len = serif.Count.ToString();
            return new Balloon(
                LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_UI, "balloon" + len),
                serif, index);
        }

        internal int Index { get; private set; }

        List<UnityTTFBitmapTextField> CreateTF(IEnumerable<string> serif) {
            // Lines are stacked 60 apart from 108, giving 108, 168 and 228 for three lines.
            int tfy = 108;
            return serif.
                Select(s => {
                    UnityTTFBitmapTextField tf = ReversidText.CreateTF(FontFace.MODEMIN, 42, ReversidColor.SERIF_BLACK, pumpkin.text.TextFieldAlign.LEFT, 1, 2);
                    tf.width = 850;
                    tf.height = 60;
                    tf.x = -430;
                    tf.y = tfy;
                    tf.alpha = 0;
                    tf.scaleY = 0;
                    tf.text = s;
                    addChild(tf);
                    tfy += 60;
                    return tf;
                }).
                ToList();
        }

        internal IEnumerator ShowText() {
            // Starting at -0.2 gives the first line a delay of 0, then 0.2, 0.4 and so on, so
            // lines appear one after another.
            float delay = -0.2f;
            return Routine.Parallel(texts.
                Select(tf => Routine.Tween(
                    Tween.Create(0, 1, 0.4f, delay += 0.2f, Easing.easeInOutExpo)
                    .OnUpdate(v => {
                        tf.alpha = v;
                        tf.scaleY = v;
                    })
                )).ToArray()
                );
        }

        public void ShowTextImmidiately() {
            texts.ForEach(tf => {
                tf.alpha = 1;
                tf.scaleY = 1;
            });
        }
    }
}
