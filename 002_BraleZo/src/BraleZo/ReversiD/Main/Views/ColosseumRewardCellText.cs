/*
 * A colosseum reward label from TTFCache under COLOSSEUM_REWARD_CELL, using a 36-size Mincho
 * format when the cache is empty, with a height of twice maxHeight. It has no Destroy override, so
 * CachedText's return-to-cache step runs directly.
 */
using pumpkin.text;
using pumpkin.display;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Views;


namespace BraleZo.ReversiD.Main.Views
{
    public class ColosseumRewardCellText : CachedText
    {

        public ColosseumRewardCellText(float maxWidth, float maxHeight)
        {
            mKey = TTFCacheKey.COLOSSEUM_REWARD_CELL;

            TextFormat format = null;
            if (Empty)
            {
                format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_ULTRA_LIGHT, 36,
                TextFieldAlign.LEFT);
            }
            this.AddText(format);
            m_txt.width = maxWidth;
            m_txt.height = maxHeight * 2;
        }
    }
}
