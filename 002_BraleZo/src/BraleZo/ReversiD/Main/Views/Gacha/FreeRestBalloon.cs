/*
 * Builds a gacha balloon from the "BalloonFreeRest" asset and overlays two bitmap-font numbers:
 * the remaining count passed to the constructor in yellow, and a fixed 1 in pink. The constructor
 * stores the count, builds the children and lays them out, and Destroy tears the two number
 * displays down before the base teardown.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Views.Gacha
{
    /// <summary>
    /// 無料ガチャ回数吹き出しビュー
    /// </summary>
    public class FreeRestBalloon : AppDisplayObjectContainer
    {
        public FreeRestBalloon(int rest)
        {
            // The count must be stored before AddChildren, because AddRestCount reads mRest.
            mRest = rest;

            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            // Each remover nulls its field, so a second Destroy call skips the number displays.
            RemoveRestCount();
            RemoveFreeCount();
            base.Destroy();
        }

        protected override void Layout()
        {
            base.Layout();
        }

        private void AddChildren()
        {
            MovieClip asset = LinkageSWF.CreateMovieClip(LinkageSWF.GACHA, "BalloonFreeRest");
            asset.mouseEnabled = false;
            // The asset is added before the numbers because both number displays are attached as
            // children of mAsset_mc.
            AddAsset(asset);

            AddRestCount();
            AddFreeCount();
        }

        private void AddRestCount()
        {
            mRestCount_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.YELLOW100, Align.CENTER);
            mAsset_mc.addChild(mRestCount_mc);
            // Both numbers use size 48 and y 35; x values of -133 and 25 place them side by side.
            mRestCount_mc.Num = mRest;
            mRestCount_mc.Size = 48;
            mRestCount_mc.x = -133;
            mRestCount_mc.y = 35;
        }

        private void AddFreeCount()
        {
            mFreeCount_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.PINK100, Align.CENTER);
            mAsset_mc.addChild(mFreeCount_mc);
            // This number is always 1, unlike the remaining count, which comes from the
            // constructor.
            mFreeCount_mc.Num = 1;
            mFreeCount_mc.Size = 48;
            mFreeCount_mc.x = 25;
            mFreeCount_mc.y = 35;
        }

        private void RemoveRestCount()
        {
            if (mRestCount_mc == null) return;
            mRestCount_mc.Destroy();
            mRestCount_mc = null;
        }

        private void RemoveFreeCount()
        {
            if (mFreeCount_mc == null) return;
            mFreeCount_mc.Destroy();
            mFreeCount_mc = null;
        }

        private int mRest;

        private BitmapFontDisplay mRestCount_mc;
        private BitmapFontDisplay mFreeCount_mc;
    }
}
