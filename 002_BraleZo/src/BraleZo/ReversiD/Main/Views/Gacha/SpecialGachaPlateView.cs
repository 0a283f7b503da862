/*
 * Builds the special variant of the gacha plate from its own asset and binds the container, banner
 * base and footer that the base plate works with. It sets up a single footer button for 10 draws,
 * at the cost GetRequiredStarPiece returns for 10.
 */
using System;
using pumpkin.display;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Gacha
{
    public class SpecialGachaPlateView : PremiumGachaPlateView
    {
        public SpecialGachaPlateView(ImmutableGachaModel gacha, Action<int> selectedCallback, Action detailCallback, Action selectBingoCallback) 
            : base(gacha, selectedCallback, detailCallback, selectBingoCallback)
        {
        }

        protected override void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.GACHA, "GachaTopViewSpecial"));
            mContainer_mc = AsMovieClip(mAsset_mc, "container_mc");
            mBannerBase_mc = AsMovieClip(mContainer_mc, "bannerBase_mc");
            mFooter_mc = AsMovieClip(mContainer_mc, "footer_mc");
        }

        protected override void InitFooterButtons()
        {
            MovieClip place = AsMovieClip(mFooter_mc, "exec_btn");
            mButton_2 = InitButtonAt(place, 10, mGacha.GetRequiredStarPiece(10), true, true);

            MovieClip mc = AsMovieClip(place, "base_mc");
            // Shows the second frame of the button's base art; InitButtonAt above sets up the
            // button itself.
            mc.gotoAndStop(2);
        }
    }
}
