/*
 * Thumbnail for a cup-point amount, built from the "CupPointThumbnail" clip. Update passes the
 * amount to the base class's UpdateAmount with false.
 */
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Views
{
    public class CupPointThumbnail : Thumbnail
    {
        public CupPointThumbnail()
        {
            AddChildren();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public void Update(long amount)
        {
            UpdateAmount(amount, false);
        }

        virtual protected void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "CupPointThumbnail"));
        }
    }
}
