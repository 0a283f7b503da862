/*
 * A right-aligned last-play-time label taken from TTFCache under its own key. A 28-size Mincho
 * format is built only while that key's cache is empty, else AddText gets null. Destroy just
 * defers to CachedText.
 */
using pumpkin.display;
using pumpkin.text;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
    public class CellLastPlayTimeText : CachedText
    {

        public CellLastPlayTimeText(float maxWidth)
        {
            mKey = TTFCacheKey.CELL_LAST_PLAY_TIME;

            TextFormat format = null;
            if (Empty)
            {
                format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_LIGHT, 28, TextFieldAlign.RIGHT);
            }
            this.AddText(format);
            m_txt.width = maxWidth;
        }
        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
