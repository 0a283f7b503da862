/*
 * A left-aligned name label drawn from TTFCache under CELL_NAME. fontSize, which defaults to 36,
 * is used only when the cache is empty and a new format is made; for a reused cached field null is
 * passed and its size is not set here.
 */
using pumpkin.text;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
    public class CellNameText : CachedText
    {

        public CellNameText(float maxWidth, int fontSize = 36)
        {
            mKey = TTFCacheKey.CELL_NAME;

            TextFormat format = null;
            if (Empty)
            {
                format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_ULTRA_LIGHT, fontSize,
                TextFieldAlign.LEFT);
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
