/*
 * Renders a "current/max" pair in bitmap digits, drawing each part twice: a black shadow copy
 * shifted 4px down and right, with the styled text on top. Update rewrites all four strings and
 * repositions them for left or right alignment. When current exceeds max, only the current text is
 * rebuilt in red; the shadows keep their fixed black style. Shadows are added before their text,
 * so the text draws above them.
 */
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Views
{
    public class CurrentStatusValueView : AppDisplayObjectContainer
    {
        /// <summary>
        /// Used both as the shadow's y offset at creation and as its x shift in layout, so shadows
        /// sit 4px down and 4px right of their text.
        /// </summary>
        private const float SHADOW_OFFSET_Y = 4;

        private BitmapFontDisplay mTotal_mc;
        private BitmapFontDisplay mTotalShadow_mc;
        private BitmapFontDisplay mCurrent_mc;
        private BitmapFontDisplay mCurrentShadow_mc;
        private int mTextSize;
        private Align mAlign;
        private NumberStyle mNumberStyle;

        // *************************************************
        #region Public Methods

        public CurrentStatusValueView(int textSize, Align align, NumberStyle numberStyle)
        {
            mTextSize = textSize;
            mAlign = align;
            mNumberStyle = numberStyle;
            AddChildren();
        }

        public override void Destroy()
        {
            RemoveNormal();
            // Destroys and detaches the current pair first and then the total pair, nulling each
            // field so repeated calls skip them.
            RemoveTotal();
            base.Destroy();
        }

        public void Update(int current, int max)
        {
            // For example, 12 of 10 turns red, while 10 of 10 keeps the normal style.
            var isOver = current > max;
            AddCurrent(isOver);

            // Number対応
            mCurrent_mc.String = current.ToString();
            mCurrentShadow_mc.String = current.ToString();
            // The total always carries a leading slash, e.g. "/10".
            mTotal_mc.String = "/" + max;
            mTotalShadow_mc.String = "/" + max;

            // Any other alignment leaves the x positions as created.
            if (mAlign == Align.LEFT)
            {
                UpdateAlignLeftPosition();
            }
            else if (mAlign == Align.RIGHT)
            {
                UpdateAlignRightPosition();
            }
        }
        #endregion

        // *************************************************
        #region Private Methods

        private void AddChildren()
        {
            AddAsset(null);
            AddTotal();
            AddCurrent(false);
        }

        private void AddTotal()
        {
            // 影
            mTotalShadow_mc = CreateitmapFontDisplay(NumberStyle.BLACK100, SHADOW_OFFSET_Y);
            mAsset_mc.addChild(mTotalShadow_mc);

            // 影上
            mTotal_mc = CreateitmapFontDisplay(mNumberStyle);
            mAsset_mc.addChild(mTotal_mc);
        }

        private void AddCurrent(bool isOver)
        {
            var style = isOver ? NumberStyle.RED100 : mNumberStyle;

            // Rebuilds the current text only when its style changes. The rebuilt display is added
            // last, so it still draws above its shadow.
            if (mCurrent_mc != null && mCurrent_mc.Style != style)
            {
                mCurrent_mc.Destroy();
                mAsset_mc.removeChild(mCurrent_mc);
                mCurrent_mc = null;
            }
            
            // 影
            if (mCurrentShadow_mc == null)
            {
                mCurrentShadow_mc = CreateitmapFontDisplay(
                    NumberStyle.BLACK100,
                    SHADOW_OFFSET_Y);
                mAsset_mc.addChild(mCurrentShadow_mc);
            }

            // 影上
            if (mCurrent_mc == null)
            {
                mCurrent_mc = CreateitmapFontDisplay(style);
                mAsset_mc.addChild(mCurrent_mc);
            }
        }

        private void RemoveNormal()
        {
            if (mCurrent_mc != null)
            {
                mCurrent_mc.Destroy();
                mAsset_mc.removeChild(mCurrent_mc);
                mCurrent_mc = null;
            }

            if (mCurrentShadow_mc != null)
            {
                mCurrentShadow_mc.Destroy();
                mAsset_mc.removeChild(mCurrentShadow_mc);
                mCurrentShadow_mc = null;
            }
        }

        private void RemoveTotal()
        {
            if (mTotal_mc != null)
            {
                mTotal_mc.Destroy();
                mAsset_mc.removeChild(mTotal_mc);
                mTotal_mc = null;
            }

            if (mTotalShadow_mc != null)
            {
                mTotalShadow_mc.Destroy();
                mAsset_mc.removeChild(mTotalShadow_mc);
                mTotalShadow_mc = null;
            }
        }

        /// <summary>
        /// Right alignment keeps the total where it is and places the current value to its left.
        /// With the total shadow at x 4 and width 60, current.x = -4 - 60 - 2 = -66, and its shadow
        /// sits at -62.
        /// </summary>
        private void UpdateAlignRightPosition()
        {
            // Total
            mTotalShadow_mc.x = mTotal_mc.x + SHADOW_OFFSET_Y;

            // 現在回数
            mCurrent_mc.x = -mTotalShadow_mc.x - mTotalShadow_mc.width - 2;
            mCurrentShadow_mc.x = mCurrent_mc.x + SHADOW_OFFSET_Y;
        }

        /// <summary>
        /// Left alignment keeps the current value where it is and starts the total 5px after the
        /// current shadow's right edge. With the shadow at x 4 and width 30, the total lands at x
        /// 39 and its shadow at 43.
        /// </summary>
        private void UpdateAlignLeftPosition()
        {
            // 現在回数
            mCurrentShadow_mc.x = mCurrent_mc.x + SHADOW_OFFSET_Y;

            // Total
            mTotal_mc.x = mCurrentShadow_mc.x + mCurrentShadow_mc.width + 5;
            mTotalShadow_mc.x = mTotal_mc.x + SHADOW_OFFSET_Y;
        }

        /// <summary>
        /// Every display uses the view's alignment and text size; only shadows pass a y offset.
        /// </summary>
        private BitmapFontDisplay CreateitmapFontDisplay(NumberStyle style, float y = 0)
        {
            var scale = 1.0f;
            var numbers = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, style, mAlign, scale);
            numbers.y = y;
            numbers.Size = mTextSize;
            return numbers;
        }
        #endregion
    }
}
