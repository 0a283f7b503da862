/*
 * A description label whose field comes from TTFCache under CELL_DESCRIPTION. mKey is set first
 * because Empty reads it; a format is built only when that key's cache is empty, and the height is
 * three times maxHeight.
 */
using pumpkin.text;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
    public class CellDescriptionText : CachedText
    {
        public CellDescriptionText(float maxWidth, float maxHeight)
        {
            mKey = TTFCacheKey.CELL_DESCRIPTION;

            TextFormat format = null;
            if (Empty)
            {
                format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_LIGHT, 32, 
                TextFieldAlign.LEFT, true, 1.2f);
            }
            this.AddText(format);
            m_txt.width = maxWidth;
            m_txt.height = maxHeight * 3;
        }
    }
}
