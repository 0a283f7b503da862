/*
 * Shows a battle coin thumbnail: construction attaches the BattleCoinThumbnail movie clip from the
 * main assets, and Update passes the amount to the inherited UpdateAmount.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;

using pumpkin.display;

namespace BraleZo.ReversiD.Main.Views
{
    public class BattleCoinThumbnail : Thumbnail
    {
        public BattleCoinThumbnail()
            : base()
        {
            this.AddChildren();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public void Update(long amount) {
            this.UpdateAmount(amount);
        }

        /// <summary>
        /// The constructor calls this, so an override runs before the subclass constructor body.
        /// </summary>
        protected virtual void AddChildren()
        {
            this.AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "BattleCoinThumbnail"));
        }
    }
}
