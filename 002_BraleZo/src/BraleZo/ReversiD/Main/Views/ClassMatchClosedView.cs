/*
 * Shows a notice that the class match is closed: a centred title, a message and an info button,
 * stacked vertically inside a scroll view that covers the content area. The constructor stores the
 * text and the callback, AddChildren builds the fields inside mAsset_mc and wraps it in the scroll
 * view, and Layout positions everything. Layout stacks the parts 60 px apart using the rendered
 * text heights, then sets the scroll content height from the scaled asset. When no scrolling is
 * needed, it centres the block vertically.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;
using BraleZo.ReversiD.Common;
using System;

namespace BraleZo.ReversiD.Main.Views
{
    public class ClassMatchClosedView : AppDisplayObjectContainer
    {
        private const float SCROLL_PADDING = 70;

        private Rect mContentRect;
        private string mTitle;
        private string mMessage;
        private UIShiftDownButton mInfoButton;
        private Action mCloseInfoButtonCallback;
        private ScrollView mScrollView_mc;
        private UnityTTFBitmapTextField mTitle_txt;
        private UnityTTFBitmapTextField mMessage_txt;

        public ClassMatchClosedView(string title, string message, Action closeInfoButtonCallback)
        {
            mContentRect = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;
            mTitle = title;
            mMessage = message;
            mCloseInfoButtonCallback = closeInfoButtonCallback;

            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            if (mInfoButton != null)
            {
                mInfoButton.Destroy();
                mInfoButton = null;
            }

            base.Destroy();
        }

        protected override void Layout()
        {
            base.Layout();

            // The art is authored for a 1024 px width.
            float scale = mContentRect.width / 1024;

            mScrollView_mc.x = (LayoutUtils.STAGE_W - mContentRect.width) * 0.5f;
            mScrollView_mc.y = mContentRect.y;

            // The asset's origin sits at the horizontal middle of the content, so each child is
            // centred by setting x to -width / 2.
            mAsset_mc.x = mContentRect.width * 0.5f;

            Scale(mAsset_mc, scale);

            mTitle_txt.x = -mTitle_txt.width * 0.5f;

            mMessage_txt.x = -mMessage_txt.width * 0.5f;
            // Uses the rendered text height instead of the field height, because the field is set
            // to a full stage height.
            mMessage_txt.y = mTitle_txt.y + mTitle_txt.getTextContainer().height + 60;

            mInfoButton.Asset.y = mMessage_txt.y + mMessage_txt.getTextContainer().height + 60;
            mInfoButton.Asset.x = -mInfoButton.Asset.width * 0.5f;
            mInfoButton.Update(6);

            var contentSize = mScrollView_mc.ContentSize;
            // Measured after Scale, so the scroll content height matches the scaled size.
            contentSize.y = mAsset_mc.height;
            mScrollView_mc.ContentSize = contentSize;

            // Tall content starts at the top and scrolls; otherwise it is centred in the content
            // height minus 140.
            if (mScrollView_mc.ScrollRequired)
            {
                mAsset_mc.y = 0;
            }
            else
            {
                mAsset_mc.y = (mContentRect.height - 140 - mAsset_mc.height) * 0.5f;
            }
        }


        private void AddChildren()
        {
            AddAsset();

            mScrollView_mc = new ScrollView(mContentRect.width, mContentRect.height, SCROLL_PADDING, SCROLL_PADDING);

            AddTitle();
            AddMessage();

            AddInformationButton();

            mScrollView_mc.AddItem(mAsset_mc);
            addChild(mScrollView_mc);
        }

        private void AddTitle()
        {
            var titleFormat = ReversidText.CreateFormat(
                ReversidText.FONT_MINCYO,
                ReversidText.COLOR_YELLOW_BASIC,
                42,
                TextFieldAlign.CENTER,
                true,
                1.5f);
            mTitle_txt = ReversidText.CreateField(titleFormat);
            mTitle_txt.width = 850;
            // The field is made a full stage tall (twice that for the message) so long text is not
            // cut off; Layout uses the rendered height.
            mTitle_txt.height = LayoutUtils.STAGE_H;
            mTitle_txt.text = mTitle;

            mAsset_mc.addChild(mTitle_txt);
        }

        private void AddMessage()
        {
            var msgFormat = ReversidText.CreateFormat(
                ReversidText.FONT_MINCYO,
                ReversidText.COLOR_YELLOW_BASIC,
                36,
                TextFieldAlign.CENTER,
                true,
                1.5f);
            mMessage_txt = ReversidText.CreateField(msgFormat);
            mMessage_txt.width = 850;
            mMessage_txt.height = LayoutUtils.STAGE_H * 2;
            mMessage_txt.text = mMessage;

            mAsset_mc.addChild(mMessage_txt);
        }

        private void AddInformationButton()
        {
            var informationBn_mc = LinkageSWF.CreateMovieClip(LinkageSWF.CLASSMATCH, "InformationButton");
            mAsset_mc.addChild(informationBn_mc);
            // The callback is null-checked, so the view also accepts no callback.
            mInfoButton = new UIShiftDownButton(informationBn_mc, (sender) =>
            {
                if (mCloseInfoButtonCallback != null)
                {
                    mCloseInfoButtonCallback();
                }
            });
        }
    }
}
