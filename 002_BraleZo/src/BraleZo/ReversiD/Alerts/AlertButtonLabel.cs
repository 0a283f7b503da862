/*
 * Centred single-colour text for alert buttons, drawn through the shared text cache under the
 * alert-button key, at the caller's width and a fixed height of 1000.
 */
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.text;
using pumpkin.swf;
using UnityEngine;

namespace BraleZo.ReversiD.Alerts
{
	/**
	 * アラートボタン内表示テキスト
	 */
	public class AlertButtonLabel : CachedText
	{
		public AlertButtonLabel(float maxWidth, Color color, int fontSize):base()
		{
            mKey = TTFCacheKey.ALERT_BUTTON;

            TextFormat format = new TextFormat ();
			format.align = TextFieldAlign.CENTER;
			format.font = ReversidText.FONT_MINCYO;
			format.color = color;
			format.size = fontSize;
            AddText(format);
            m_txt.textFormat = format;
            m_txt.width = maxWidth;
            m_txt.height = 1000;
        }
	}
}
