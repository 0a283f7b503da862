/*
 * Clickable gacha thumbnail: the "GachaThumbnail" clip is wrapped in a UIShiftDownButton whose
 * press invokes the callback when it is non-null. Update jumps the clip to frame pos.
 */
using System;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.UIControls;

namespace BraleZo.ReversiD.Main.Views
{
    public class GachaThumbnail : Thumbnail
    {
        public GachaThumbnail(Action callback)
        {
            AddChildren();

            // The button is not kept in a field; it is built around the asset clip.
            new UIShiftDownButton(this.mAsset_mc, (UIButton sender) =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                });
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public void Update(int pos)
        {
            // The as-cast gives null if a subclass's AddChildren supplies a non-MovieClip asset.
            MovieClip asset = this.mAsset_mc as MovieClip;
            asset.gotoAndStop(pos);
        }

        virtual protected void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "GachaThumbnail"));
        }
    }
}
