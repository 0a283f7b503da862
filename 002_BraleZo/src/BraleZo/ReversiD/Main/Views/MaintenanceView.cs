/*
 * Shows a centered maintenance notice made of a title line and a wrapping message, with an
 * optional dark background. The text fields are placed around x = 0, so the asset's origin is the
 * horizontal center of the content. The owner calls SetContentRect to scale and position the
 * notice inside a given rectangle and to turn the background on or off.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.geom;
using pumpkin.text;
using pumpkin.swf;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    public class MaintenanceView : AppDisplayObjectContainer
    {
        private float mMaxWidth = 0.0f;
        private string mTitle = "";
        private string mMessage = "";
        //
        private BackgroundView mBg_mc = null;
        
        /// <summary>
        /// maxWidth sets the width of both text fields; the title defaults to a fixed maintenance
        /// heading.
        /// </summary>
        public MaintenanceView(string message, string title = "＜メンテナンス中＞", float maxWidth = 800.0f)
        {
            mMaxWidth = maxWidth;
            //
            mMessage = message;
            mTitle = title;
            //
            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            RemoveBg();
            //
            base.Destroy();
        }

        /// <summary>
        /// Resets the scale to 1 before applying the new one, so repeated calls do not stack
        /// scales. The scale is rect.width / 1024, so a 512 wide rect gives 0.5. The y places the
        /// content 40% of the way down the free space: rect.y = 0, height = 1000 and a content
        /// height of 200 give y = 320.
        /// </summary>
        public void SetContentRect(Rect rect, bool bgEnabled)
        {
            Scale(mAsset_mc, 1.0f);
            //
            float scale = rect.width / 1024.0f;
            Scale(mAsset_mc, scale);
            //
            mAsset_mc.x = LayoutUtils.STAGE_W * 0.5f;
            mAsset_mc.y = rect.y + (rect.height - mAsset_mc.height) * 0.4f;
            //
            if(bgEnabled)
            {
                AddBg();
            }
            else
            {
                RemoveBg();
            }
        }

        protected override void Layout()
        {
            base.Layout();
        }

        #region "構築・破棄"
        private void AddChildren()
        {
            // Passing null makes an empty asset container to hold the text fields.
            AddAsset(null);
            AddTitle();
            AddMessage();
        }

        private void AddTitle()
        {
            TextFormat title_format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ColorUtils.HexToColor(0xF7E9BA), 36, TextFieldAlign.CENTER, false, 1.2f);
            //
            UnityTTFBitmapTextField title_txt = ReversidText.CreateField(title_format);
            title_txt.width = mMaxWidth;
            // A negative half-width offset centers the field on the asset origin, which
            // SetContentRect puts at the stage center.
            title_txt.x = -mMaxWidth * 0.5f;
            title_txt.y = 0;
            //
            mAsset_mc.addChild(title_txt);
            title_txt.text = mTitle;
        }

        private void AddMessage()
        {
            TextFormat message_format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ColorUtils.HexToColor(0xF7E9BA), 32, TextFieldAlign.CENTER, true, 1.8f);
            //
            UnityTTFBitmapTextField message_txt = ReversidText.CreateField(message_format);
            message_txt.width = mMaxWidth;
            // Height is set to the stage height so a long message can wrap onto many lines.
            message_txt.height = LayoutUtils.STAGE_H;
            message_txt.x = -mMaxWidth * 0.5f;
            message_txt.y = 75;
            //
            mAsset_mc.addChild(message_txt);
            message_txt.text = mMessage;
        }

        private void AddBg()
        {
            if (mBg_mc != null)
            {
                return;
            }
            // Inserted at child index 0 so it sits behind the content; the null check above keeps
            // repeated calls from adding a second background.
            mBg_mc = new BackgroundView(BackgroundStyle.BLACK, 0.7f, true);
            this.addChildAt(mBg_mc, 0);
        }
        private void RemoveBg()
        {
            if (mBg_mc == null)
            {
                return;
            }
            mBg_mc.Destroy();
            this.removeChild(mBg_mc);
            mBg_mc = null;
        }
        #endregion
    }
}
