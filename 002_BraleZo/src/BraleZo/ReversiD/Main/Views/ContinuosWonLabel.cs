/*
 * Builds a win-streak label once, in its constructor. Below MUSOU_COUNT it shows the count in gold
 * bitmap digits followed by a "ContinuosWonLabel" clip. At MUSOU_COUNT or more, a single
 * "ContinuosWonLabel_MUSOU" clip replaces both the number and the suffix.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Views
{
    public class ContinuosWonLabel : AppDisplayObjectContainer
    {
        private const int MUSOU_COUNT = 20; // 無双以上に変換する境界となる回数

        private int mWonCount;
        private BitmapFontDisplay mWonCount_txt;
        private MovieClip mMusou_mc;

        // *************************************************
        #region Public Methods

        public ContinuosWonLabel(int wonCount)
        {
            mWonCount = wonCount;
            AddChildren();
            Layout();
        }
        
        public int Count { get; private set; }

        public override void Destroy()
        {
            base.Destroy();
        }
        #endregion

        // *************************************************
        #region Private Methods

        private void AddChildren()
        {
            AddAsset(null);

            // For example, 19 shows "19" plus the suffix clip, while 20 shows only the MUSOU clip.
            if (mWonCount < MUSOU_COUNT)
            {
                AddContinuosWonCount();
            }
            else
            {
                AddMusou();
            }
        }

        private void AddContinuosWonCount()
        {
            // Winning Count
            mWonCount_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD164, Align.LEFT, 1f);
            mWonCount_txt.Size = 35;
            mAsset_mc.addChild(mWonCount_txt);
            // Appending string.Empty turns the integer into text for the bitmap font.
            mWonCount_txt.String = mWonCount + string.Empty;

            // mc
            var mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "ContinuosWonLabel");
            mAsset_mc.addChild(mc);
            // Puts the suffix 3px to the right of the number, with its bottom edge 4px below the
            // number's bottom edge.
            mc.x = mWonCount_txt.width + 3;
            mc.y = mWonCount_txt.height - mc.height + 4;
        }

        private void AddMusou()
        {
            var mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "ContinuosWonLabel_MUSOU");
            mAsset_mc.addChild(mc);
        }
        #endregion
    }
}
