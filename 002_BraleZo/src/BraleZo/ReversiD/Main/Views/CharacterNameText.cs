/*
 * A character-name label from TTFCache under CHARACTER_NAME. A new format is always created at
 * size 44, but after AddText the field's size is set to fontSize. Both fresh and reused cached
 * fields therefore end up at the caller's size.
 */
using pumpkin.text;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;


namespace BraleZo.ReversiD.Main.Views
{
    public class CharacterNameText : CachedText
    {
        public CharacterNameText(float maxWidth, int fontSize = 44)
        {
            mKey = TTFCacheKey.CHARACTER_NAME;

            TextFormat format = null;
            if (Empty)
            {
                format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO,
                                                   ReversidText.COLOR_BROWN_ULTRA_LIGHT2,
                                                   44,
                                                   TextFieldAlign.LEFT);
            }
            this.AddText(format);
            m_txt.width = maxWidth;
            m_txt.textFormat.size = fontSize;
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
