/*
 * Shows the battle progress counter, current battle over total, as a movie clip on the overlay
 * layer. Create builds it, places it where the world point (0, 1.1, 0) lands on screen, and adds
 * it to the display list.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class TurnProgressDisplay : TurnStartDisplay
{
    #region event handlers

    public static TurnProgressDisplay Create(int battleID, int battleTotal)
    {
        var display = new TurnProgressDisplay(battleID, battleTotal);

        //position
        Vector2 screenPosition = UnityUtils.WorldToScreen(new Vector3(0f, 1.1f, 0f));
        display.x = screenPosition.x;
        display.y = screenPosition.y;

        //add to display list
        UniSWFUtils.AddToDisplayList(display, true, BraleZo.ReversiD.Utils.Layer.OVERLAY);

        return display;
    }

    #endregion
    #region methods

    public TurnProgressDisplay(int battleID, int battleTotal) : base(new MovieClip("swf/battle/progress.swf:progress"), PlayerType.UNKNOWN, Region.UNKNOWN)
    {
        //	999/999
        NumberDisplay currNum = NumberDisplay.Create(NumberStyle.RED125, Align.RIGHT);
        currNum.Size = 125f;
        currNum.Num = battleID;
        _asset.getChildByName<MovieClip>("curr").addChild(currNum);

        NumberDisplay totalNum = NumberDisplay.Create(NumberStyle.RED125, Align.LEFT);
        totalNum.Size = 125f;
        totalNum.Num = battleTotal;
        _asset.getChildByName<MovieClip>("total").addChild(totalNum);
    }

    #endregion
}
