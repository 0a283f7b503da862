/*
 * Builds a vertically stretchable frame of a requested height from a header clip, repeated body
 * tiles, a footer clip and two side shadows stretched to the body length. It then tints the four
 * corner pieces with the given colour. AddStitchedFrameViewWithGuide sizes such a frame from a
 * guide clip, inserts it under the guide's parent and hides the guide.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.UIControls;

public class StitchedFrameView : AppDisplayObjectContainer
{
    public enum WidthType
    {
        FULL,
        HALF
    }
    /// <summary>
    /// Indexed by the WidthType value: FULL uses the base clip names and HALF appends "Half", so
    /// the array order must match the enum.
    /// </summary>
    private static readonly string[] WIDTH_TYPE_SUFFIX = new string[]
    {
        string.Empty,
        "Half"
    };

    public StitchedFrameView(float height, Color color, WidthType widthType = WidthType.FULL)
    {
        AddChildren(height, color, widthType);
        Layout();
    }

    #region convenient methods
    public static StitchedFrameView AddStitchedFrameViewWithGuide(
        string guideName, DisplayObject target,
        Color color, WidthType widthType = WidthType.FULL)
    {
        var guide = AsMovieClip(target, guideName);
        // The frame height is twice the guide's y, so a guide at y 200 gives a 400-high frame.
        // Index 0 puts it behind the guide's siblings.
        var frame = new StitchedFrameView(guide.y * 2, color, widthType);
        guide.parent.addChildAt(frame, 0);
        guide.visible = false;

        return frame;
    }
    #endregion

    private void AddChildren(float height, Color color, WidthType widthType)
    {
        var typeStr = WIDTH_TYPE_SUFFIX[(int)widthType];

        AddAsset(null);
        x = y = 0;

        var header = "StitchedFrameHeader" + typeStr;
        var body = "StitchedFrameBody" + typeStr;
        var footer = "StitchedFrameFooter" + typeStr;

        var item_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, body);
        var rightShadow_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "StitchedFrameRightShadow");
        var leftShadow_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "StitchedFrameLeftShadow");
        var footer_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, footer);
        var header_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, header);

        // Gives the number of body tiles that fit between header and footer, which can be
        // fractional. Example: height 500 with a 50-high header and footer and a 100-high body
        // gives 4.0.
        var addRate = (height - header_mc.height - footer_mc.height) / item_mc.height;

        addChild(header_mc);

        // The shadows are offset by half their widths, so the left one starts at the frame's left
        // edge and the right one follows the body width.
        leftShadow_mc.x = leftShadow_mc.width * 0.5f;
        rightShadow_mc.x = leftShadow_mc.width + rightShadow_mc.width * 0.5f + item_mc.width;
        // The shadows are stretched by the same rate and centred on the body span. With rate 4 and
        // a 100-high shadow, the centre is at 50 + 200 = 250.
        leftShadow_mc.y = rightShadow_mc.y = header_mc.height + rightShadow_mc.height * addRate * 0.5f;
        leftShadow_mc.height *= addRate;
        rightShadow_mc.height *= addRate;
        footer_mc.y = header_mc.height + item_mc.height * addRate;

        item_mc.y = header_mc.height;
        addChild(leftShadow_mc);
        addChild(rightShadow_mc);
        addChild(item_mc);

        // Further tiles stack below the first. In the example, i runs from 1 to 3, giving tiles at
        // 150, 250 and 350 and a footer at 450. With a rate of 3.5 the loop still reaches 3, so
        // the last tile runs past the footer's top, and the footer, added afterwards, is drawn
        // over it.
        for (var i = 1; i < addRate; i++)
        {
            item_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, body);
            item_mc.y = header_mc.height + item_mc.height * i;
            addChild(item_mc);
        }

        addChild(footer_mc);

        // Only the four corner pieces receive the colour.
        AsMovieClip(header_mc, "rightup").colorTransform = color;
        AsMovieClip(header_mc, "leftup").colorTransform = color;
        AsMovieClip(footer_mc, "rightbottom").colorTransform = color;
        AsMovieClip(footer_mc, "leftbottom").colorTransform = color;
    }
}
