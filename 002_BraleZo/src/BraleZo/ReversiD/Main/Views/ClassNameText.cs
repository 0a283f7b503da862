/*
 * A left-aligned 40-size Mincho class-name label from TTFCache under CLASS_NAME. The format is
 * built only when nothing is cached for that key, and only the width is set afterwards.
 */
using pumpkin.text;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
    public class ClassNameText : CachedText
    {

        public ClassNameText(float maxWidth)
        {
            mKey = TTFCacheKey.CLASS_NAME;

            TextFormat format = null;
            if (Empty)
            {
                format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_ULTRA_LIGHT,
                40, TextFieldAlign.LEFT);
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
