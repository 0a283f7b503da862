/*
 * Overlays a disable-reason graphic on a card thumbnail, looked up by the reason's name in the
 * piece library. Setting a new Reason replaces the old clip, while OK and several other reasons
 * show no clip at all.
 */
namespace BraleZo.ReversiD.Main.Views
{
    using BraleZo.ReversiD.Assets;
    using BraleZo.ReversiD.Views;
    using pumpkin.display;
    using UnityEngine;

    public class CardThumbnailDisableReason : AppDisplayObjectContainer
    {
        private CardDisableReason mReason;
        private MovieClip mReason_mc = null;

        public CardThumbnailDisableReason()
            : base()
        {
        }

        public override void Destroy()
        {
            RemoveReason();
            base.Destroy();
        }

        public CardDisableReason Reason
        {
            get { return this.mReason; }
            set
            {
                // Assigning the current reason again does nothing, so the clip is not rebuilt.
                if (this.mReason == value) { return; }
                this.mReason = value;
                this.AddReason();
            }
        }

        private void AddReason()
        {
            RemoveReason();
            // These reasons store the value but draw nothing. OK in particular leaves the overlay
            // empty, and the thumbnail relies on this when it clears a reason.
            if (this.mReason == CardDisableReason.OK
                    || this.mReason == CardDisableReason.USELESS
                    || this.mReason == CardDisableReason.REINFORCE_CARDTYPE
                    || this.mReason == CardDisableReason.MISMATCH_ITEM
                    || this.mReason == CardDisableReason.SHORT_GOLD
                    || this.mReason == CardDisableReason.MAX_SELECTED) {
                return;
            }
            try {
                // The linkage name is built from the enum name, so a reason named X loads
                // "PieceDisableReason_X".
                string linkage = "PieceDisableReason_" + this.mReason.ToString();
                this.mReason_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_PIECE, linkage);
                this.addChild(this.mReason_mc);
                this.mReason_mc.mouseEnabled = false;
            } catch (System.Exception e) {
                // If the clip cannot be created, the error is logged and no graphic is shown for
                // this reason.
                Debug.LogError("CardDisableReason: " + this.mReason + "\nNot found MovieClip.\n" + e);
            }
        }

        private void RemoveReason()
        {
            if (this.mReason_mc != null) {
                this.removeChild(this.mReason_mc);
                this.mReason_mc = null;
            }
        }
    }
}
