/*
 * Draws text with a drop shadow, using two fields in one format. The black copy is shifted by
 * (offsetX, offsetY) and added first so it sits behind the label. Setting Text writes both fields
 * so they match.
 */
using BraleZo.ReversiD.Common;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;

namespace BraleZo.ReversiD.Views
{
    public class DropshadowTextView : AppDisplayObjectContainer
    {
        public UnityTTFBitmapTextField Label { get; private set; }
        public UnityTTFBitmapTextField Shadow { get; private set; }

        public DropshadowTextView(TextFormat labelFormat, float toWidth, float toHeight, float offsetX = 0.0f, float offsetY = 4.0f)
        {
            Label = ReversidText.CreateField(labelFormat);
            // Cloned so that making the shadow black leaves the label's format as given.
            TextFormat shadowFormat = labelFormat.clone();
            shadowFormat.color = Color.black;
            Shadow = ReversidText.CreateField(shadowFormat);
            Label.width = toWidth;
            Shadow.width = toWidth;
            // A height of zero or less keeps the height that CreateField gave.
            if (toHeight > 0.0f)
            {
                Label.height = toHeight;
                Shadow.height = toHeight;
            }
            Shadow.x += offsetX;
            Shadow.y += offsetY;
            addChild(Shadow);
            addChild(Label);
        }

        public string Text
        {
            get { return Label.text; }
            set
            {
                Label.text = value;
                Shadow.text = value;
            }
        }

        public override void Destroy()
        {
            Label = null;
            Shadow = null;
            base.Destroy();
        }
    }
}
