/*
 * Shows a flag graphic on a card thumbnail. Only PROTECTED produces a clip, placed at (48, 159).
 * Every other flag, NEW included, removes whatever clip was shown.
 */
namespace BraleZo.ReversiD.Main.Views
{
    using BraleZo.ReversiD.Assets;
    using BraleZo.ReversiD.Common;
    using BraleZo.ReversiD.Views;
    using pumpkin.display;

    public class CardThumbnailFlag : AppDisplayObjectContainer
    {
        private CardFlag mFlag;
        protected DisplayObjectContainer mFlag_mc = null;

        public CardThumbnailFlag()
            : base()
        {
        }

        public override void Destroy()
        {
            RemoveFlag();
            base.Destroy();
        }

        public virtual void Update(CardFlag flag)
        {
            // Passing the same flag again does nothing, so the clip is not recreated on every
            // reload.
            if (flag == this.mFlag) { return; }
            this.mFlag = flag;

            switch (this.mFlag) {
                case CardFlag.NEW:
                    this.RemoveFlag();
                    break;
                case CardFlag.PROTECTED:
                    this.AddProtected();
                    break;
                default:
                    this.RemoveFlag();
                    break;
            }
        }

        private void AddProtected()
        {
            // Any previous clip is removed first, so only one flag clip is ever attached.
            this.RemoveFlag();
            this.mFlag_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_PIECE, "PieceProtected");
            mFlag_mc.x = 48;
            mFlag_mc.y = 159;
            this.addChild(this.mFlag_mc);
        }

        private void RemoveFlag()
        {
            if (this.mFlag_mc != null) {
                this.removeChild(this.mFlag_mc);
                this.mFlag_mc = null;
            }
        }
    }
}
