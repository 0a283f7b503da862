/*
 * Base class for table cells. It keeps a positive callback that SelectPositive invokes with the
 * cell itself, and an optional LiliaIcon that is switched through LiliaIconEnabled and attached
 * under mAsset_mc. It also has helpers that take text fields from TTFCache for a banner message
 * and a remaining-time label, both on the same row at y 235. Destroy drops the callback and the
 * icon before the base teardown runs.
 */
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using UnityEngine;
using Common = BraleZo.ReversiD.Common;
using Caches = BraleZo.ReversiD.Caches;

public abstract class AbstractCell : AppDisplayObjectContainer, ITableCell
{
    /// <summary>
    /// Set only by the one-argument constructor and cleared in Destroy. After that, SelectPositive
    /// does nothing.
    /// </summary>
    protected System.Action<ITableCell> mPositiveCallback;
    protected LiliaIcon mLiliaIcon_mc;
    public AbstractCell()
    {
    }

    public AbstractCell(System.Action<ITableCell> positiveCallback)
    {
        mPositiveCallback = positiveCallback;
    }

    /// <summary>
    /// Returns a rect at the origin sized to the current width and height. Subclasses may replace
    /// the width with that of an inner clip.
    /// </summary>
    public virtual Rect GetRect()
    {
        return new Rect(0, 0, width, height);
    }

    public int Index { get; set; }

    /// <summary>
    /// The getter reports false when no icon has been created. Setting true always builds a fresh
    /// icon and replaces any existing one; setting false removes the icon.
    /// </summary>
    public bool LiliaIconEnabled
    {
        get { return mLiliaIcon_mc == null ? false : mLiliaIcon_mc.visible; }
        set
        {
            if (value)
            {
                AddLiliaIcon();
            }
            else
            {
                RemoveLiliaIcon();
            }
        }
    }

    /// <summary>
    /// Runs before base.Destroy, so the callback can no longer fire and the icon is detached and
    /// destroyed while the cell still holds its asset.
    /// </summary>
    public override void Destroy()
    {
        mPositiveCallback = null;
        RemoveLiliaIcon();
        base.Destroy();
    }

    protected void SelectPositive()
    {
        if (mPositiveCallback != null)
        {
            mPositiveCallback(this);
        }
    }

    /// <summary>
    /// Does nothing when there is no asset. Otherwise it removes the previous icon first, so at
    /// most one LiliaIcon is ever attached, then adds a new one as a child of mAsset_mc.
    /// </summary>
    protected virtual void AddLiliaIcon()
    {
        if (mAsset_mc == null)
        {
            return;
        }
        RemoveLiliaIcon();
        mLiliaIcon_mc = new LiliaIcon();
        mAsset_mc.addChild(mLiliaIcon_mc);
    }

    private void RemoveLiliaIcon()
    {
        if (mAsset_mc == null)
        {
            return;
        }
        if (mLiliaIcon_mc != null)
        {
            mAsset_mc.removeChild(mLiliaIcon_mc);
            mLiliaIcon_mc.Destroy();
            mLiliaIcon_mc = null;
        }
    }

    /// <summary>
    /// Takes a left-aligned, size-30 gothic field from the cache under the message key and places
    /// it at x 30, y 235, as wide as the cell. The caller must add it to the display list.
    /// </summary>
    protected pumpkin.swf.UnityTTFBitmapTextField CreateMessageText(Color color)
    {
        var format = Common.ReversidText.CreateFormat(Common.ReversidText.FONT_GOTHIC, color, 30, pumpkin.text.TextFieldAlign.LEFT, false, 1.2f);
        var ttf = Caches.TTFCache.Get(Caches.TTFCacheKey.BASIC_BANNER_CELL_MESSAGE, format);
        ttf.width = width;
        ttf.x = 30;
        ttf.width = width;
        ttf.y = 235;
        ttf.textFormat.color = color;

        return ttf;
    }

    /// <summary>
    /// Builds a right-aligned field 300 wide whose right edge sits 25 px inside the cell. For a
    /// cell 1000 wide, x = 1000 - 25 - 300 = 675.
    /// </summary>
    protected pumpkin.swf.UnityTTFBitmapTextField CreateRestTimeText()
    {
        var format = Common.ReversidText.CreateFormat(Common.ReversidText.FONT_GOTHIC, Common.ReversidText.COLOR_YELLOW_BASIC, 30, pumpkin.text.TextFieldAlign.RIGHT, false, 1.2f);
        var ttf = Caches.TTFCache.Get(Caches.TTFCacheKey.BASIC_BANNER_CELL_RESTTIME, format);
        ttf.width = 300;
        ttf.x = width - 25 - ttf.width;
        ttf.y = 235;

        return ttf;
    }
}
