/*
 * Wraps a movie clip in a hidden container with mouse input turned off; the container takes over
 * the clip's position so both move and scale as one unit.
 */
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Views
{
    public class DetailView : DisplayObjectContainer
    {
        public DetailView(MovieClip asset)
        {
            Vector2 point = new Vector2(asset.x, asset.y);
            asset.x = 0;
            asset.y = 0;
            addChild(asset);

            this.x = point.x;
            this.y = point.y;

            asset.mouseEnabled = asset.mouseChildrenEnabled = false;
            visible = false;
        }
    }
}
