/*
 * Wraps a display-list clip as a tappable button. A MOUSE_DOWN listener enters the pressed state
 * and hands press tracking to a UIButtonCallback component on one shared persistent GameObject,
 * since the uniSWF listener path is switched off. That component reports release, drag-cancel and
 * long touch back to OnMouseClick, OnCancelOrDrag and OnLongTouch, and each of these tears the
 * tracking down again. Every visual change goes through UpdateState, which picks a frame and tint
 * from Enabled and Selected and then notifies the state callback. A release plays a sound and then
 * invokes the selected callback.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Views;
using pumpkin.display;
using pumpkin.events;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.UIControls {
    public class UIButton : UIControl {

        /// <summary>
        /// Seconds a press must be held before OnTouchUpdate fires a long touch; it is used only on
        /// the uniSWF path, and UIButtonCallback keeps its own value.
        /// </summary>
        public const float LONG_TOUCH_DURATION = 0.2f;
        /// <summary>
        /// Stage-pixel distance from the press point beyond which OnMouseMove cancels the press; it
        /// is checked only on the uniSWF path.
        /// </summary>
        public const float DRAG_DISTANCE = 15.0f;

        /// <summary>MC内にもうひとつ"base_mc"を置いておく</summary>
        private MovieClip mBase_mc;
        /// <summary>
        /// One persistent object shared by all buttons, created only when the uniSWF path is off;
        /// each pressed button adds its own UIButtonCallback component to it.
        /// </summary>
        private static readonly GameObject mGameObject;
        private Action<UIButton> mSelectedCallback;
        private Action<UIButton, ButtonStateFrame> mChangedStateCallback;
        private bool mEnabled;
        private bool mSelected;
        private double mTouchDuration;
        private Vector2 mMouseDownPosition;
        private HighlightParticle mHighlight;
        /// <summary>
        /// Sound event names passed to AudioManager; a null or empty name suppresses that sound.
        /// </summary>
        public string SeClickEnabled = "sfx_sys002";
        public string SeClickDisabled = "sfx_sys003";
        public string SeLongTouch = "sfx_sys002";
        /// <summary>
        /// Default pressed and disabled tints, which the constructor copies into PressedColor and
        /// DisabledColor; DefaultColor stays white.
        /// </summary>
        public static readonly Color PRESSED_COLOR = new Color(0.8352941f, 0.74509805f, 0.47058824f);
        public static readonly Color DISABLED_COLOR = new Color(0.5882353f, 0.5882353f, 0.5882353f);
        public Color PressedColor = Color.white;
        public Color DisabledColor = Color.white;
        public Color DefaultColor = Color.white;
        /// <summary>
        /// Fixed to false, so every branch on it takes the UIButtonCallback path.
        /// </summary>
        public static readonly bool USE_UNISWF_EVENT_SYSTEM = false;
        private bool mEnabledFrame = false;
        /// <summary>
        /// Read when a press starts, in AddButtonCallback, so changing it during a press only
        /// affects the next press.
        /// </summary>
        public bool EnabledLongTouch { get; set; }
        public bool EnabledFrame {
            get {
                return this.mEnabledFrame;
            }
            set {
                // base_mc is looked up again on every set; until this setter first runs, mBase_mc
                // stays null and UpdateState skips it.
                this.mBase_mc = ((DisplayObjectContainer)this.Asset).getChildByName<MovieClip>("base_mc");
                // UpdateState runs while mEnabledFrame still holds its old value, so a button
                // leaving frame mode first jumps its clips to the NORMAL frame.
                if (!value) {
                    this.UpdateState(ButtonStateFrame.NORMAL);
                }
                this.mEnabledFrame = value;
            }
        }
        public bool Enabled {
            get {
                return this.mEnabled;
            }
            set {
                // Turning off mouse input on the clip and its children, together with the Enabled
                // check in OnMouseDown, keeps a disabled button from starting a press.
                this.mEnabled = value;
                if (this.Asset is MovieClip) {
                    (this.Asset as MovieClip).mouseEnabled = value;
                    (this.Asset as MovieClip).mouseChildrenEnabled = value;
                }
                // Disabled wins over Selected: a disabled selected button shows DISABLED, and
                // re-enabling restores SELECTED or NORMAL.
                if (this.mEnabled) {
                    this.UpdateState((!this.mSelected) ? ButtonStateFrame.NORMAL : ButtonStateFrame.SELECTED);
                } else {
                    this.UpdateState(ButtonStateFrame.DISABLED);
                }
            }
        }
        public bool Selected {
            get {
                return this.mSelected;
            }
            set {
                this.mSelected = value;
                // Re-running the Enabled setter makes the frame and tint reflect the new
                // selection.
                this.Enabled = this.mEnabled;
            }
        }
        /// <summary>
        /// True only during the OnMouseClick call made by OnLongTouch, so PlaySE and the selected
        /// callback can tell a long touch from a tap.
        /// </summary>
        public bool IsLongTouch { get; private set; }

        /// <summary>
        /// Runs once before UIButton is first used, so the shared GameObject exists before any
        /// AddButtonCallback; DontDestroyOnLoad keeps it and its components across scene loads.
        /// </summary>
        static UIButton() {
            if (!USE_UNISWF_EVENT_SYSTEM) {
                mGameObject = new GameObject ("_UIButotn_");
                GameObject.DontDestroyOnLoad (mGameObject);
            }
        }

        public UIButton(DisplayObjectContainer asset, Action<UIButton> selectedCallback = null, Action<UIButton, ButtonStateFrame> stateChangeCallback = null) : base(asset) {

            this.PressedColor = UIButton.PRESSED_COLOR;
            this.DisabledColor = UIButton.DISABLED_COLOR;
            // Enabled is set before SetUp stores the callbacks, so this first NORMAL update
            // notifies no state callback.
            this.Enabled = true;
            this.Asset.addEventListener(MouseEvent.MOUSE_DOWN, new EventDispatcher.EventCallback(this.OnMouseDown));
            this.SetUp(selectedCallback, stateChangeCallback);
        }

        /// <summary>
        /// 後始末
        /// </summary>
        public override void Destroy() {

            // base.Destroy nulls Asset, so a second Destroy returns here.
            if (this.Asset == null) {
                return;
            }
            this.Asset.removeEventListener(MouseEvent.MOUSE_DOWN, new EventDispatcher.EventCallback(this.OnMouseDown));
            // RemoveEvents also destroys any live UIButtonCallback, so no release arrives after
            // destruction.
            mSelectedCallback = null;
            RemoveEvents();
            DestroyHighlight();
            base.Destroy();
        }

        public void SetUp(Action<UIButton> selectedCallback, Action<UIButton, ButtonStateFrame> stateChangeCallback = null) {
            this.mSelectedCallback = selectedCallback;
            this.mChangedStateCallback = stateChangeCallback;
        }

        /// <summary>
        /// UpdateState runs after the callbacks are cleared, so it sends no state notification;
        /// removing events then ends any press in progress.
        /// </summary>
        public void Reset() {
            this.mSelectedCallback = null;
            this.mChangedStateCallback = null;
            this.UpdateState(ButtonStateFrame.NORMAL);
            this.RemoveEvents();
        }

        /// <summary>
        /// Repaints NORMAL, SELECTED or DISABLED from the current flags and drops press tracking,
        /// without a sound or the selected callback.
        /// </summary>
        public void ResetState() {
            this.Enabled = this.mEnabled;
            this.RemoveEvents();
        }

        public void UpdateHighlight(bool highlighted, DisplayObjectContainer container = null) {
            if (highlighted) {
                GenerateHighlight(container);
            } else {
                DestroyHighlight();
            }
        }

        public void GenerateHighlight(DisplayObjectContainer container = null) {
            // A button has at most one particle; a repeat call keeps the existing one even if
            // another container is passed.
            if (mHighlight != null) {
                return;
            }
            mHighlight = new HighlightParticle(container != null ? container : Asset);
        }

        public void DestroyHighlight() {
            if (mHighlight != null) {
                mHighlight.Destroy();
                mHighlight = null;
            }
        }

        public override string ToString() {
            return string.Format("UIButotn (Tag = '{0}')", this.Tag);
        }

        /// <summary>
        /// A disabled button ignores the press. Otherwise the hold timer restarts, the HIGHLIGHTED
        /// tint is shown, the stage pointer is stored for the drag check, and release tracking is
        /// armed.
        /// </summary>
        protected virtual void OnMouseDown(CEvent e) {
            if (!this.Enabled) {
                return;
            }
            this.mTouchDuration = 0.0;
            this.UpdateState(ButtonStateFrame.HIGHLIGHTED);
            this.mMouseDownPosition = new Vector2((float)this.Asset.stage.mouseX, (float)this.Asset.stage.mouseY);
            this.AddEvents();
        }

        private void OnTouchUpdate(CEvent e) {
            // A single frame longer than the threshold, such as after a stall, cancels the press
            // instead of counting as a hold.
            if (Time.deltaTime > LONG_TOUCH_DURATION) {
                ResetState();
                return;
            }
            // Example: at 60 fps each frame adds about 0.0167 s, so the long touch fires after
            // roughly 12 frames.
            this.mTouchDuration += Time.deltaTime;
            if (this.mTouchDuration >= (double)LONG_TOUCH_DURATION) {
                OnLongTouch();
            }
        }

        private void OnMouseMove(CEvent e) {
            // On this path the move event is only cancelled; UIButtonCallback detects the drag
            // instead.
            if (!USE_UNISWF_EVENT_SYSTEM) {
                e.cancel();
                return;
            }
            Vector2 a = new Vector2((float)this.Asset.stage.mouseX, (float)this.Asset.stage.mouseY);
            // Example: a press at (100, 100) and the pointer at (112, 109) give a distance of 15,
            // which does not exceed DRAG_DISTANCE; one pixel further cancels the press.
            float distance = Vector2.Distance(a, this.mMouseDownPosition);
            if (distance > DRAG_DISTANCE) {
                this.OnCancelOrDrag(null);
            }
        }

        protected virtual void OnCancelOrDrag(CEvent e = null) {
            this.ResetState();
        }

        /// <summary>
        /// Runs the normal click path with IsLongTouch raised, so the sound and the selected
        /// callback see a long touch; the flag is lowered afterwards.
        /// </summary>
        protected virtual void OnLongTouch() {
            this.IsLongTouch = true;
            this.OnMouseClick();
            this.IsLongTouch = false;
        }

        protected virtual void OnMouseUp(CEvent e = null) {
            e.cancel();
        }

        /// <summary>
        /// Tracking is removed first so no further release, drag or long touch arrives; then the
        /// resting visuals return, the sound plays, and the selected callback runs last.
        /// </summary>
        protected virtual void OnMouseClick(CEvent e = null) {
            this.RemoveEvents();
            this.Enabled = this.mEnabled;
            this.PlaySE();
            if (this.mSelectedCallback != null) {
                this.mSelectedCallback(this);
            }
        }

        protected void PlaySE() {
            // A button with no selected callback plays no sound at all.
            if (this.mSelectedCallback == null) {
                return;
            }
            if (this.IsLongTouch) {
                if (!string.IsNullOrEmpty(this.SeLongTouch)) {
                    AudioManager.PlayAudioEvent(this.SeLongTouch);
                }
            } else {
                // The disabled sound plays only when the button is neither enabled nor selected.
                if (this.Enabled || this.Selected) {
                    if (!string.IsNullOrEmpty(this.SeClickEnabled)) {
                        AudioManager.PlayAudioEvent(this.SeClickEnabled);
                    }
                } else {
                    if (!string.IsNullOrEmpty(this.SeClickDisabled)) {
                        AudioManager.PlayAudioEvent(this.SeClickDisabled);
                    }
                }
            }
        }

        /// <summary>
        /// The clip is stopped first so it does not play on past the chosen frame; the enum value
        /// is used directly as the frame number.
        /// </summary>
        protected void UpdateState(ButtonStateFrame frame) {
            if (this.Asset == null) {
                return;
            }
            MovieClip asMovieClip = this.Asset as MovieClip;
            if (asMovieClip != null) {
                asMovieClip.stop();
            }
            if (this.EnabledFrame) {
                // The asset itself jumps only when it has more than one frame; base_mc jumps
                // whenever it was found.
                if (!USE_UNISWF_EVENT_SYSTEM && asMovieClip != null && asMovieClip.totalFrames > 1) {
                    asMovieClip.gotoAndStop((int)frame);
                }
                if (this.mBase_mc != null) {
                    this.mBase_mc.gotoAndStop((int)frame);
                }
            } else if (this.mBase_mc != null) {
                this.mBase_mc.stop();
            }
            // HIGHLIGHTED and DISABLED change only the tint and keep the current alpha; NORMAL and
            // SELECTED also restore alpha to 1.
            switch (frame) {
                case ButtonStateFrame.NORMAL:
                    this.Asset.alpha = 1f;
                    this.Asset.colorTransform = this.DefaultColor;
                    break;
                case ButtonStateFrame.HIGHLIGHTED:
                    this.Asset.colorTransform = this.PressedColor;
                    break;
                case ButtonStateFrame.DISABLED:
                    this.Asset.colorTransform = this.DisabledColor;
                    break;
                case ButtonStateFrame.SELECTED:
                    this.Asset.alpha = 1f;
                    this.Asset.colorTransform = this.DefaultColor;
                    break;
            }
            // Notifies after the visuals are applied, including when the same state is applied
            // again.
            if (this.mChangedStateCallback != null) {
                this.mChangedStateCallback(this, frame);
            }
        }

        /// <summary>
        /// Called once per press from OnMouseDown. The uniSWF branch listens on the asset, and on
        /// the stage when there is one; otherwise a UIButtonCallback component does the tracking.
        /// </summary>
        private void AddEvents() {
            if (USE_UNISWF_EVENT_SYSTEM) {
                this.Asset.addEventListener(MouseEvent.CLICK, new EventDispatcher.EventCallback(this.OnMouseClick));
                this.Asset.addEventListener(MouseEvent.MOUSE_UP, new EventDispatcher.EventCallback(this.OnMouseUp));
                if (EnabledLongTouch) {
                    this.Asset.addEventListener(CEvent.ENTER_FRAME, new EventDispatcher.EventCallback(this.OnTouchUpdate));
                }
                if (this.Asset.stage == null) {
                    return;
                }
                this.Asset.stage.addEventListener(MouseEvent.MOUSE_UP, new EventDispatcher.EventCallback(this.OnCancelOrDrag));
                this.Asset.stage.addEventListener(MouseEvent.MOUSE_MOVE, new EventDispatcher.EventCallback(this.OnMouseMove));
            } else {
                AddButtonCallback();
            }
        }

        /// <summary>
        /// Undoes AddEvents for the active path; it is reached from click, cancel, Reset,
        /// ResetState and Destroy.
        /// </summary>
        private void RemoveEvents() {
            if (USE_UNISWF_EVENT_SYSTEM) {
                this.Asset.removeEventListener(MouseEvent.CLICK, new EventDispatcher.EventCallback(this.OnMouseClick));
                this.Asset.removeEventListener(MouseEvent.MOUSE_UP, new EventDispatcher.EventCallback(this.OnMouseUp));
                this.Asset.removeEventListener(CEvent.ENTER_FRAME, new EventDispatcher.EventCallback(this.OnTouchUpdate));
                if (this.Asset.stage == null) {
                    return;
                }
                this.Asset.stage.removeEventListener(MouseEvent.MOUSE_UP, new EventDispatcher.EventCallback(this.OnCancelOrDrag));
                this.Asset.stage.removeEventListener(MouseEvent.MOUSE_MOVE, new EventDispatcher.EventCallback(this.OnMouseMove));
            } else {
                RemoveButtonCallback();
            }
        }

        #region Private UnityEvent
        private void AddButtonCallback() {
            // Drops any component left from an earlier press, so a button owns at most one
            // UIButtonCallback at a time.
            this.RemoveButtonCallback();
            this.mButtonCallback = UIButton.mGameObject.AddComponent<UIButtonCallback>();
            // Both lambdas go through the virtual methods, so subclasses such as UIShiftDownButton
            // see release and cancel.
            this.mButtonCallback.TouchUpCallback = () => {
                this.OnMouseClick();
            };
            this.mButtonCallback.CancellOrDragCallback = () => {
                this.OnCancelOrDrag();
            };
            // Without this line LongTouchCallback stays null, so holding the button only ends with
            // a release or a drag.
            if (EnabledLongTouch) {
                this.mButtonCallback.LongTouchCallback = this.OnLongTouch;
            }
            if (this.Asset != null) {
                this.Asset.addEventListener(MouseEvent.MOUSE_MOVE, new EventDispatcher.EventCallback(this.OnMouseMove));
            }
        }
        /// <summary>
        /// The component tracking the current press, or null when no press is in progress.
        /// </summary>
        UIButtonCallback mButtonCallback;
        private void RemoveButtonCallback() {
            // The callbacks are cleared before Destroy because Unity removes the component only at
            // the end of the frame, and its Update could still call back into this button before
            // then.
            if (this.mButtonCallback != null) {
                this.mButtonCallback.TouchUpCallback = null;
                this.mButtonCallback.LongTouchCallback = null;
                this.mButtonCallback.CancellOrDragCallback = null;
                UnityEngine.Object.Destroy (this.mButtonCallback);
                this.mButtonCallback = null;
            }
            if (this.Asset != null) {
                this.Asset.removeEventListener (MouseEvent.MOUSE_MOVE, new EventDispatcher.EventCallback (this.OnMouseMove));
            }
        }
        #endregion
    }
}
