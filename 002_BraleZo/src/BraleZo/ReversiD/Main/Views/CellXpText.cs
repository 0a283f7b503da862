/*
 * An XP label from TTFCache under CELL_XP, built like the description label but in lime. The
 * format is made only for an empty cache, and the field's height is three times maxHeight.
 */
using pumpkin.text;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
    public class CellXpText : CachedText
    {
        public CellXpText(float maxWidth, float maxHeight)
        {
            mKey = TTFCacheKey.CELL_XP;

            TextFormat format = null;
            if (Empty)
            {
                format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_LIME, 32,
                TextFieldAlign.LEFT, true, 1.2f);
            }
            this.AddText(format);
            m_txt.width = maxWidth;
            m_txt.height = maxHeight * 3;
        }
    }
}
