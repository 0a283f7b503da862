/*
 * A user-comment label from TTFCache under CELL_USER_COMMENT, using a dark brown 28-size Gothic
 * format when one has to be built. Its height is maxHeight itself, unlike the description and XP
 * labels, which triple it.
 */
using pumpkin.text;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Views;
namespace BraleZo.ReversiD.Main.Views
{
    public class CellUserCommentText : CachedText
    {
        public CellUserCommentText(float maxWidth, float maxHeight)
        {
            mKey = TTFCacheKey.CELL_USER_COMMENT;

            TextFormat format = null;
            if (Empty)
            {
                format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_DARK, 28,
                TextFieldAlign.LEFT, true, 1.2f);

            }
            this.AddText(format);
            m_txt.width = maxWidth;
            m_txt.height = maxHeight;
        }
        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
