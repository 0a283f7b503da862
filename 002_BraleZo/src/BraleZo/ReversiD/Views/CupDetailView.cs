/*
 * Wraps a given clip in a hidden container that takes over the clip's position, zeroes the clip's
 * own offset and turns off its mouse input.
 */
using pumpkin.display;
using UnityEngine;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Views
{
	public class CupDetailView : DisplayObjectContainer
	{

        private NumberDisplay winDisp;

        public CupDetailView(MovieClip asset) {
            Vector2 pos = new Vector2(asset.x, asset.y);
            asset.x = 0; asset.y = 0;
            addChild(asset);
            x = pos.x;
            y = pos.y;

            asset.mouseEnabled = false;
            asset.mouseChildrenEnabled = false;


            visible = false;
        }

	}
}
