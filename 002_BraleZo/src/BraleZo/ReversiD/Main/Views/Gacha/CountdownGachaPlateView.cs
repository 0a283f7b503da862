/*
 * A premium gacha plate variant that uses the special top-view asset and offers one ten-draw
 * button. It overrides only the asset setup and the footer buttons. Everything else, including the
 * constructor arguments, goes to PremiumGachaPlateView.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Views.Gacha
{
    public class CountdownGachaPlateView : PremiumGachaPlateView
    {
        public CountdownGachaPlateView(ImmutableGachaModel gacha, System.Action<int> selectedCallback, System.Action detailCallback, System.Action selectBingoCallback)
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
            var exec10_mc = AsMovieClip(mFooter_mc, "exec_btn");

            // Only mButton_2 is set here. It is bound to a 10-draw priced at the gacha's
            // star-piece cost for 10, and this override creates no other footer button.
            mButton_2 = InitButtonAt(exec10_mc, 10, mGacha.GetRequiredStarPiece(10), true, true);
            var base_mc = AsMovieClip(exec10_mc, "base_mc");
            // Shows frame 2 of the button's base clip.
            base_mc.gotoAndStop(2);
        }
    }
}
