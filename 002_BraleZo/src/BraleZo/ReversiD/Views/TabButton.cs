/*
 * A tab that wraps a display asset. Its UIButton reports taps to the owner's callback with the
 * tab's index, and each button state change moves an inner container between y 0 (raised) and y
 * 20. Selecting a tab disables its button, so a selected tab cannot be tapped again. Decorations
 * are created on demand. The number text and status value live inside the moving container, while
 * the new icon and badge are added to the tab itself and stay put. Destroy tears the decorations
 * down before the base object.
 */
using pumpkin.display;
using System;

using UnityEngine;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;

namespace BraleZo.ReversiD.Views {

    public class TabButton : AppDisplayObjectContainer {

        public UIButton mButton;
        /// <summary>
        /// Holds the parts that shift with the button state; mouse input is disabled on it so taps
        /// reach the button.
        /// </summary>
        protected MovieClip mContainer_mc;
        NewIcon mNew_mc;
        BadgeNumberView mBadge_mc;
        BitmapFontDisplay mText_mc;

        CurrentStatusValueView mStatusValue_mc;

        public TabButton(int index, MovieClip asset, Action<TabButton, int> callback) : base(asset) {

            Index = index;

            mContainer_mc = new MovieClip();
            mContainer_mc.mouseEnabled = false;

            addChild(mContainer_mc);

            // init button
            mButton = new UIButton(mAsset_mc, (sender) => {
                // The callback receives both the tab and the index captured at construction.
                callback(this, index);
            }, (sender, frame) => {
                // Highlighted and selected frames raise the content; any other frame lowers it.
                var isUp = frame == ButtonStateFrame.HIGHLIGHTED || frame == ButtonStateFrame.SELECTED;
                UpdatePosition(isUp);
            });

            mButton.DisabledColor = Color.white;
            mButton.PressedColor = Color.white;
            mButton.EnabledFrame = true;

            // Starts unselected: the button is enabled and the content sits 20 lower.
            Select(false);
        }

        public override void Destroy() {

            mButton.Destroy();
            RemoveNew();
            RemoveBadge();
            RemoveText();

            base.Destroy();
        }

        public int Index { get; protected set; }

        public void Select(bool isSelect) {
            mButton.Enabled = !isSelect;
            UpdatePosition(isSelect);
        }

        public void UpdateNew(bool isNew) {
            if (isNew) {
                AddNew();
            } else {
                RemoveNew();
            }
        }

        /// <summary>
        /// The badge is created on the first call. x is recomputed after Update because the width
        /// can change with the count; for example, a width of 40 gives x = 30.
        /// </summary>
        public void UpdateBadge(int count) {
            AddBadge();
            mBadge_mc.Update(count);

            mBadge_mc.x = mBadge_mc.width * 0.5f + 10f;
        }

        public int GetBadgeCount() {
            // Returns -1 when no badge exists, so callers can tell that apart from a real count of
            // 0.
            return mBadge_mc != null ? mBadge_mc.GetCount() : -1;
        }

        public void SetNewIconY(float y) {
            if (mNew_mc != null) {
                mNew_mc.y = y;
            }
        }

        public void SetText(string value) {
            // Does nothing until AddText has created the text view.
            if (mText_mc == null) return;
            mText_mc.String = value;
        }

        public void SetCurrentStatusValueText(int currentValue, int maxValue) {
            // mStatusValue_mc is null until AddCurrentStatusValueText has run, so that call must
            // come first.
            mStatusValue_mc.Update(currentValue, maxValue);
        }

        public void AddText() {
            mText_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.RIGHT);
            mText_mc.x = 483f;
            mText_mc.y = 24f;
            mText_mc.Size = 44;

            mContainer_mc.addChild(mText_mc);
        }

        public void AddCurrentStatusValueText(NumberStyle numberStyle) {
            mStatusValue_mc = new CurrentStatusValueView(41, Align.RIGHT, numberStyle);
            mContainer_mc.addChild(mStatusValue_mc);

            mStatusValue_mc.x = 483f;
            mStatusValue_mc.y = 25f;
        }

        void AddNew() {
            // Reuses an existing icon, so repeated calls only re-show it.
            if (mNew_mc == null) {
                mNew_mc = new NewIcon(NewIconType.TAB, true);
                // Aligns the icon to the asset's right edge with a 10-unit margin.
                mNew_mc.x = mAsset_mc.width - mNew_mc.width - 10;
                mNew_mc.y = 8f;
                addChild(mNew_mc);
            }
            mNew_mc.visible = true;
        }

        void RemoveNew() {
            if (mNew_mc == null) return;
            mNew_mc.Destroy();
            removeChild(mNew_mc);
            mNew_mc = null;
        }

        void AddBadge() {
            if (mBadge_mc == null) {
                mBadge_mc = new BadgeNumberView();
                mBadge_mc.y = 15f;
                addChild(mBadge_mc);
            }
        }

        void RemoveBadge() {
            if (mBadge_mc == null) return;
            mBadge_mc.Destroy();
            removeChild(mBadge_mc);
            mBadge_mc = null;
        }

        void RemoveText() {
            if (mText_mc != null) mText_mc.Destroy();
            if (mStatusValue_mc != null) mStatusValue_mc.Destroy();
            mText_mc = null;
            mStatusValue_mc = null;
        }

        void UpdatePosition(bool isSelect) {
            mContainer_mc.y = isSelect ? 0 : 20;
        }
    }
}
