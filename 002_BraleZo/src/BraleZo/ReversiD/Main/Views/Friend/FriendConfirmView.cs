/*
 * A confirmation dialog that shows one friend's cell and asks the user to apply or cancel. The
 * cell is created disabled and filled with the friend before the buttons are placed, because their
 * y position depends on the cell's height. Apply and cancel both go to one callback, with true or
 * false. Taps on the leader or helper card inside the cell go to their own optional callbacks.
 * Layout centres the asset in the area outside the tab and nav bars.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Friend
{
    public class  FriendConfirmView : AppDisplayObjectContainer
    {
        System.Action mLeaderCardCallback;
        System.Action<bool> mSelectCallback;
        System.Action<ImmutableCardModel> mHelperCardCallback;

        UIShiftDownButton mApplyButton;
        UIShiftDownButton mCancelButton;

        ImmutableFriendModel mFriend;
        FriendCell mCell_mc;

        public FriendConfirmView(ImmutableFriendModel friend, System.Action leaderCardCallback, System.Action<bool> selectCallback, System.Action<ImmutableCardModel> helperCallback)
        {
            mFriend = friend;
            mLeaderCardCallback = leaderCardCallback;
            mSelectCallback = selectCallback;
            mHelperCardCallback = helperCallback;
            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            mApplyButton.Destroy();
            mCancelButton.Destroy();

            base.Destroy();
        }

        protected override void Layout()
        {
            base.Layout();

            LayoutUtils.SetCenterOfRectExcludeTabNavBar(mAsset_mc);
        }

        void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.FRIEND, "FriendConfirmView"));

            mCell_mc =
              new FriendCell(sender => { if (null != mLeaderCardCallback) mLeaderCardCallback(); },
                             null, (sender, card) => { if (null != mHelperCardCallback) mHelperCardCallback(card); });
            mCell_mc.Enabled = false;
            mCell_mc.Update(mFriend, true);
            mAsset_mc.addChild(mCell_mc);

            InitButtons();
        }

        void InitButtons()
        {
            var cancel_btn = AsMovieClip(mAsset_mc, "cancel_btn");
            var apply_btn = AsMovieClip(mAsset_mc, "apply_btn");

            // Both buttons sit 30 units below the cell: a 400-high cell puts them at y = 430.
            float posY = mCell_mc.height + 30;
            apply_btn.y = cancel_btn.y = posY;

            mCancelButton = new UIShiftDownButton(cancel_btn, sender =>
            {
                // The select callback is called without a null check, so the dialog needs one from
                // its caller.
                mSelectCallback(false);
            });

            mApplyButton = new UIShiftDownButton(apply_btn, sender =>
            {
                mSelectCallback(true);
            });
        }
    }
}
