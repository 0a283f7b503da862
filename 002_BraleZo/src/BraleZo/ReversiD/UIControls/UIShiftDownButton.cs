/*
 * Makes a button sink while pressed by moving its asset down by ShiftDistance from the rest
 * position UpY. It moves the asset back when the press ends by click, cancel or long touch. UpY is
 * taken from the asset at construction and must be refreshed through SetY or Update after the
 * asset moves.
 */
using pumpkin.display;
using pumpkin.events;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.UIControls {

    public class UIShiftDownButton : UIButton {

        public const float SHIFT_DOWN_DISTANCE = 6f;
        public float UpY;
        public float ShiftDistance = SHIFT_DOWN_DISTANCE;

        public static UIShiftDownButton Create(DisplayObjectContainer asset, Action<UIButton> selectedCallback = null, Action<UIButton, ButtonStateFrame> stateChangeCallback = null) {
            return new UIShiftDownButton(asset, selectedCallback, stateChangeCallback);
        }

        public UIShiftDownButton(DisplayObjectContainer asset, Action<UIButton> selectedCallback = null, Action<UIButton, ButtonStateFrame> stateChangeCallback = null) : base(asset, selectedCallback, stateChangeCallback) {
            UpY = asset.y;
        }

        /// <summary>
        /// Moves the asset and rebases UpY on the new position; it also resets ShiftDistance to the
        /// default 6.
        /// </summary>
        public void SetY(float y) {
            this.Asset.y = y;
            this.Update(SHIFT_DOWN_DISTANCE);
        }

        /// <summary>
        /// Takes the current y as the rest position, so a call during a press would make the sunken
        /// y the new rest.
        /// </summary>
        public void Update(float shiftDistance = SHIFT_DOWN_DISTANCE) {
            this.ShiftDistance = shiftDistance;
            this.UpY = this.Asset.y;
        }

        protected override void OnMouseDown(CEvent e) {
            base.OnMouseDown(e);
            // The base already ignores disabled buttons; this check keeps them from sinking as
            // well.
            if (!this.Enabled) {
                return;
            }
            this.Down();
        }

        protected override void OnCancelOrDrag(CEvent e = null) {
            base.OnCancelOrDrag(null);
            this.Up();
        }

        /// <summary>
        /// The base calls OnMouseClick, which already calls Up; this second Up sets the same y
        /// again.
        /// </summary>
        protected override void OnLongTouch() {
            base.OnLongTouch();
            this.Up();
        }

        protected override void OnMouseClick(CEvent e = null) {
            base.OnMouseClick(null);
            this.Up();
        }

        private void Down() {
            if (this.Asset == null) {
                return;
            }
            // Example: UpY 100 and ShiftDistance 6 put the pressed asset at 106, and Up returns it
            // to 100.
            this.Asset.y = UpY + ShiftDistance;
        }

        private void Up() {
            if (this.Asset == null) {
                return;
            }
            this.Asset.y = UpY;
        }

    }
}
