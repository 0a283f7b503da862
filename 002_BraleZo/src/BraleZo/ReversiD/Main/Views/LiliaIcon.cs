/*
 * Shows the Lilia icon with a hidden white overlay that flashes and fades each time the callback
 * passed to BounceScale runs.
 */
using BraleZo.ReversiD.Views;
using pumpkin.events;
using BraleZo.ReversiD.Main.Views;
namespace BraleZo.ReversiD.Main.Views
{
    public class LiliaIcon : BlinkView
    {
        public float NormalWidth { get; private set; }

        private pumpkin.display.MovieClip mWhite_mc;

        public LiliaIcon()
        {
            AddChildren();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        private void AddChildren()
        {
            AddAsset(IconFactory.Lilia(72));
            // Taken right after the asset is added, before any bounce scaling can change the
            // width.
            NormalWidth = this.width;

            // The white overlay is found by name inside the icon asset and starts fully
            // transparent.
            mWhite_mc = AppDisplayObjectContainer.AsMovieClip(this.mAsset_mc, "white_mc");
            mWhite_mc.alpha = 0;

            this.BounceScale(() =>
            {
                // The overlay jumps to 85% opacity and is then faded back to 0 with easeOutBounce
                // easing, giving a flash.
                mWhite_mc.alpha = 0.85f;
                this.FadeOut(mWhite_mc, 0.22f, 0f, false, "easeOutBounce");
            });
        }
    }
}
