/*
 * Shows the "Highlight" particle clip as an overlay that ignores the mouse and, unless
 * enabledBlink is false, blinks its alpha through BlinkView with BlinkAlpha(3, 0, 1).
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Views
{
    public class NewHighlight : BlinkView
    {
        public NewHighlight(bool enabledBlink = true)
        {
            AddChildren(enabledBlink);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        private void AddChildren(bool enabledBlink)
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_PARTICLES, "Highlight"));
            if (enabledBlink)
            {
                BlinkAlpha(3f, 0f, 1f);
            }
            (mAsset_mc as MovieClip).mouseEnabled = false;
        }
    }
}
