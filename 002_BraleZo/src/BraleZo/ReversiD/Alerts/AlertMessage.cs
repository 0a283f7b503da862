/*
 * Message text for alerts: centred gothic text at size 42 from one shared format, cached under the
 * alert-message key and set through the HTML helper. TextHeight reports the rendered height, which
 * the base alert uses to place the second line.
 */
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;

namespace BraleZo.ReversiD.Alerts
{
	/**
	 * アラート用説明文表示
	 */
	public class AlertMessage : CachedText
	{
        private static readonly Color DEFAULT_COLOR = ReversidText.COLOR_BROWN_DARK;
        private static readonly TextFormat TEXT_FORMAT = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, DEFAULT_COLOR, 42, TextFieldAlign.CENTER, true, 1.4F);
        /// <summary>
        /// Room for 50 lines: font size 42 times the format's line multiplier times 50.
        /// </summary>
        private static readonly float TEXT_HEIGHT = TEXT_FORMAT.size * TEXT_FORMAT.swfTTFLineMultiplier * 50f;

        public AlertMessage(float maxWidth, string message) {
            mKey = TTFCacheKey.ALERT_MESSAGE;
            AddText(TEXT_FORMAT);
            m_txt.width = maxWidth;
            m_txt.height = TEXT_HEIGHT;

            Text = message;
        }

        public override void Destroy ()
		{
			base.Destroy ();
		}

		public float TextHeight
		{
			get
			{	// テキストの基本の高さ
				// Assumes m_txt is a BitmapTextField; otherwise the as cast yields null and the
				// next call throws.
				var bft = (this.m_txt as BitmapTextField);
				return bft.getTextContainer().height;
			}
		}

		public float NumOfLines
		{
			get
			{	// 何行か知る
				return this.m_txt.numLines;
			}
		}

		public void SetColor(Color newColor)
		{
			this.m_txt.textFormat.color = newColor;
        }

        public void SetDefaultColor() {
            this.m_txt.textFormat.color = DEFAULT_COLOR;
        }

        protected override void Layout()
		{
			base.Layout ();
		}

        /// <summary>
        /// Writes go through HtmlUtils, while reads return the base text.
        /// </summary>
        protected string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                HtmlUtils.SetHtmlText(m_txt, value);
            }
        }
    }
}
