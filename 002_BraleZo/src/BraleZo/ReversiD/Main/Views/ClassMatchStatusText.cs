/*
 * A right-aligned italic number label from TTFCache under CLASS_MATCH_STATUS. The color goes into
 * the format only when the cache is empty, so it is set again on the field after AddText, giving a
 * reused field the caller's color too.
 */
using pumpkin.text;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
    public class ClassMatchStatusText : CachedText
    {
        public ClassMatchStatusText(float maxWidth,UnityEngine.Color color)
        {
            mKey = TTFCacheKey.CLASS_MATCH_STATUS;

            TextFormat format = null;
            if (Empty)
            {
                format = ReversidText.CreateFormat(ReversidText.FONT_NUMBER_ITALIC, color, 50,
                TextFieldAlign.RIGHT);
            }
            this.AddText(format);
            m_txt.textFormat.color = color;
            m_txt.width = maxWidth;
        }
        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
