/*
 * Thumbnail for a gold amount, built from the "GoldThumbnail" clip. Update passes the amount to
 * the base class's UpdateAmount with false.
 */
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Views
{
    public class GoldThumbnail : Thumbnail
    {
        public GoldThumbnail()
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
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "GoldThumbnail"));
        }
    }
}
