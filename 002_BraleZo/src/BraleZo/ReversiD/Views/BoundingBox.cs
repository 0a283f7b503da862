/*
 * Holds a fully transparent "BlackRectangle" clip, so the container takes the rectangle's size
 * without drawing anything.
 */
using BraleZo.ReversiD.Assets;
using pumpkin.display;

namespace BraleZo.ReversiD.Views
{
    public class BoundingBox : DisplayObjectContainer
    {
        private MovieClip mBox_mc;

        public BoundingBox(float alpha = 0.0f)
        {
            mBox_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "BlackRectangle");
            mBox_mc.alpha = 0;
            addChild(mBox_mc);
        }
    }
}
