/*
 * Wraps a reward clip in a container that takes over the clip's position, and Build adds a
 * right-aligned gold bitmap number to the left of that origin.
 */
using pumpkin.display;
using pumpkin.events;
using UnityEngine;
using BraleZo.ReversiD.Battles.Event;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Views
{
  public class RewardsView : DisplayObjectContainer
  {
    private BitmapFontDisplay winDisp;

    public RewardsView(MovieClip asset)
    {

      var pos = new Vector2(asset.x, asset.y);
      asset.x = 0;
      asset.y = 0;
      addChild(asset);

      x = pos.x;
      y = pos.y;

      asset.mouseEnabled = asset.mouseChildrenEnabled = false;

    }

    public void Build(int num)
    {
      // Single digits get a wider offset: num 5 puts root at x = -(67+103) = -170, while num 12
      // gives -160.
      int labelWidth = (num < 10) ? 67 : 57;
      int numWidth = 103;
      var root = new DisplayObjectContainer();

      winDisp = BitmapFontDisplay.Create(NumberStyle.GOLD164, Align.CENTER, 1.0f);
      winDisp.Align = Align.RIGHT;
      winDisp.Size = numWidth;
      winDisp.Num = num;


      root.y = 55;
      root.x = -(labelWidth + numWidth);
      root.addChild(winDisp);
      addChild(root);
    }
  }
}
