/*
 * Polls Unity touch input each frame to decide how a single press ends. A released touch calls
 * TouchUpCallback, movement past DRAG_DISTANCE from the start calls CancellOrDragCallback, and a
 * hold that reaches LONG_TOUCH_DURATION calls LongTouchCallback. Each of these outcomes destroys
 * the component. A static list of live instances lets CancelAll abort them all. SetDragDistance
 * has to run first, because DRAG_DISTANCE starts at 0.
 */
using pumpkin.display;
using pumpkin.events;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.UIControls {

    public class UIButtonCallback : MonoBehaviour {

        public const float LONG_TOUCH_DURATION = 0.2f;
        public static float DRAG_DISTANCE;
        private const float XXHDPI = 480;
        private const float XXXHDPI = 640;
        public bool IsTouching = true;
        public Action CancellOrDragCallback;
        public Action LongTouchCallback;
        public Action TouchUpCallback;
        private Vector2 m_startPosition;
        private Vector2 m_currentPosition;
        private double m_duration;
        private static List<UIButtonCallback> mList = new List<UIButtonCallback> ();

        public static void SetDragDistance() {
            // Example: a dpi of 300 gives 7, a dpi of 500 gives 21, and a dpi of 640 or more gives
            // 35.
            if (Screen.dpi <= XXHDPI) {
                DRAG_DISTANCE = 7f;
            } else if (Screen.dpi < XXXHDPI) {
                DRAG_DISTANCE = 21f;
            } else {
                DRAG_DISTANCE = 35f;
            }
        }

        public static void CancelAll () {
            // Object.Destroy is deferred to the end of the frame, so Cancel does not shrink mList
            // while ForEach is iterating over it.
            mList.ForEach (item => {
                item.Cancel();
            });
        }

        private void Awake () {
            mList.Add (this);
        }

        private void Start() {
            // Start runs before the first Update, so the drag origin is the touch position when
            // the press began.
            this.m_startPosition = this.GetTouchPosition();
        }

        private void OnDestroy () {
            mList.Remove (this);
        }

        private void Update() {
            // Release is checked first, so a touch that ends in the same frame it crosses the drag
            // distance counts as a tap.
            if (this.CheckTap()) {
                return;
            }
            if (this.CheckDrag()) {
                return;
            }
            this.CheckLongTouch();
        }

        /// <summary>
        /// Returns the position of the last active touch, or Vector2.zero when there is none.
        /// </summary>
        private Vector2 GetTouchPosition() {
            Vector2 result = Vector2.zero;
            for (int i = 0; i < Input.touchCount; i++) {
                result = Input.GetTouch(i).position;
            }
            return result;
        }

        private bool CheckDrag() {
            if (this.IsTouching) {
                this.m_currentPosition = this.GetTouchPosition();
                float distance = Vector2.Distance(this.m_currentPosition, this.m_startPosition);
                if (UIButtonCallback.DRAG_DISTANCE <= distance) {
                    this.Cancel();
                    return true;
                }
            }
            return false;
        }

        private bool CheckLongTouch() {
            if (this.IsTouching) {
                this.m_duration += (double)Time.deltaTime;
                if (this.LongTouchCallback != null && this.m_duration >= (double)LONG_TOUCH_DURATION) {
                    this.LongTouchCallback();
                    this.Destroy();
                    return true;
                }
            }
            return false;
        }

        private bool CheckTap() {
            for (int i = 0; i < Input.touchCount; i++) {
                // Any touch that ends counts, not only the one that started the press.
                if (Input.GetTouch(i).phase == TouchPhase.Ended) {
                    if (this.TouchUpCallback != null) {
                        this.TouchUpCallback();
                    }
                    this.Destroy();
                    return true;
                }
            }
            return false;
        }

        private void Cancel() {
            if (this.CancellOrDragCallback != null) {
                this.CancellOrDragCallback();
            }
            this.Destroy();
            // Clearing IsTouching stops the drag and long-touch checks in any Update that runs
            // before the deferred destruction.
            this.IsTouching = false;
        }

        private void Destroy() {
            UnityEngine.Object.Destroy(this);
        }
    }
}
