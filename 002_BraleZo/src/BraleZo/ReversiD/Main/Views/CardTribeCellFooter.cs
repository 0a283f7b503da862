/*
 * Footer strip of a helper cell that holds a username status view and a right-aligned rank number
 * at fixed positions. Update copies a battle helper's cup title, class ids, friend flag, name,
 * official flag and rank into them.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Views
{
    public class CardTribeCellFooter : AppDisplayObjectContainer
    {
        private UsernameStatusView mUsernameStatus_mc;
        private BitmapFontDisplay mRank_txt;
        public CardTribeCellFooter(MovieClip asset) : base(asset)
        {
            AddChildren();
        }

        public override void Destroy()
        {
            mUsernameStatus_mc.Destroy();
            mRank_txt.Destroy();
            base.Destroy();
        }

        public void Update(ImmutableBattleHelperModel helper)
        {
            // A null helper leaves the previous footer contents unchanged.
            if(helper == null)
            {
                return;
            }
            mUsernameStatus_mc.Update(helper.CupTitleId, helper.LastHighestClassId, helper.LastClassRankId, helper.IsFriend, helper.Username, helper.IsOfficial);
            // Concatenating with string.Empty turns the rank into text for the bitmap font.
            mRank_txt.String = helper.Rank + string.Empty;
        }

        private void AddChildren()
        {
            AddUsernameStatus();
            AddRank();
        }

        private void AddUsernameStatus()
        {
            mUsernameStatus_mc = new UsernameStatusView(UsernameStatusView.Style.CELL);
            mUsernameStatus_mc.x = 31;
            mUsernameStatus_mc.y = 17;
            mAsset_mc.addChild(mUsernameStatus_mc);
        }

        private void AddRank()
        {
            var rank_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.RIGHT);
            rank_mc.Size = 44;
            rank_mc.x = 925;
            // Size-44 cream number whose x is 925 and y is 21 2/3.
            rank_mc.y = 21 + 2 / 3f;
            mAsset_mc.addChild(rank_mc);
            mRank_txt = rank_mc;
        }
    }
}
