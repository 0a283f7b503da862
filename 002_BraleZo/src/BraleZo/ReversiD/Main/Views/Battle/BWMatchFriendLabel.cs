/*
 * Draws one friend entry for a team panel: a small thumbnail of the friend's leader card tinted by
 * team, with the friend's username beside it. A null friend leaves the label empty, since nothing
 * is built.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.tweener;

namespace BraleZo.ReversiD.Main.Views.Battle
{
    //-------------------------------------------------------------------------
    // BWMatchFriendLabel：戦友表示
    //-------------------------------------------------------------------------
    public class BWMatchFriendLabel : BWMatchLabel
    {
        private IFriend mFriend;
        private CardThumbnail mThumb_mc;

        /// <summary>
        /// The null check returns before `AddChildren`, so `mThumb_mc` stays null and `Destroy`
        /// skips its removal.
        /// </summary>
        public BWMatchFriendLabel(IFriend friend, BWMatchTeam team) : base(team) {
            mFriend = friend;
            if (mFriend == null) {
                return;
            }
            AddChildren();
        }

        public override void Destroy() {
            RemoveThumbnail();
            base.Destroy();
        }

        private void AddChildren() {
            AddAsset(null);
            AddThumbnail();
            AddName();
        }

        private void AddThumbnail() {
            mThumb_mc = CardThumbnail.Create(null);
            // The piece color is white exactly when the team is W, and the thumbnail is shown at
            // 30 percent size.
            mThumb_mc.Update(mFriend.LeaderCard, CardSort.GETTIME); 
            mThumb_mc.UpdatePieceColor(mTeam == BWMatchTeam.W);
            mThumb_mc.StatusLabelHidden = true;
            Scale(mThumb_mc, 0.3f);
            mAsset_mc.addChild(mThumb_mc);
        }

        private void AddName() {
            // The name starts 65 px to the right of the thumbnail's origin and is limited to 330
            // px width.
            mName_txt = CreateNameLabel(65, 8, 330);
            mName_txt.text = mFriend.Username;
            mAsset_mc.addChild(mName_txt);
        }

        /// <summary>
        /// Destroys the thumbnail and detaches it from `mAsset_mc`, then clears the field so a
        /// second call does nothing.
        /// </summary>
        private void RemoveThumbnail() {
            if (mThumb_mc != null) {
                mThumb_mc.Destroy();
                mAsset_mc.removeChild(mThumb_mc);
                mThumb_mc = null;
            }
        }
    }
}
