/*
 * Title text for alerts, cached under the alert-title key. A centred mincho format is built only
 * when the cache reports Empty, otherwise AddText gets null.
 */
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.text;

namespace BraleZo.ReversiD.Alerts
{
	/**
	 * アラートのタイトル
	 */
	public class AlertTitle : CachedText
	{
		public AlertTitle(float maxWidth, string title, int size):base()
		{
            TextFormat format = null;
            mKey = TTFCacheKey.ALERT_TITLE;
            if (Empty) {
                format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_DARK, size, TextFieldAlign.CENTER, true, 1.2f);
            }
            AddText(format);

            // Applied afterwards so the requested size also holds when the cache supplied the
            // format.
            m_txt.textFormat.size = size;
            m_txt.width = maxWidth;
            m_txt.height = 1000;
            Text = title;
        }

        protected string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }
    }
}
