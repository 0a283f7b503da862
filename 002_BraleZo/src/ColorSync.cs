/*
 * Copies the alpha values of four guide display objects into the red, green, blue and alpha
 * channels of a target's colour transform. For example, a red guide at alpha 0.5 with the other
 * guides at 1 gives the colour (0.5, 1, 1, 1).
 */
using pumpkin.display;
using UnityEngine;

public class ColorSync
{
    readonly DisplayObject ctfm_R;
    readonly DisplayObject ctfm_G;
    readonly DisplayObject ctfm_B;
    readonly DisplayObject ctfm_A;

    private Color _color;

    public ColorSync(DisplayObject guide_R, DisplayObject guide_G, DisplayObject guide_B, DisplayObject guide_A)
    {
        // A missing guide is replaced by a new DisplayObject, so Sync never reads alpha from null.
        this.ctfm_R = guide_R ?? new DisplayObject();
        this.ctfm_G = guide_G ?? new DisplayObject();
        this.ctfm_B = guide_B ?? new DisplayObject();
        this.ctfm_A = guide_A ?? new DisplayObject();
    }

    public void Sync(DisplayObject target)
    {
        if (target == null)
        {
            return;
        }

        _color.r = ctfm_R.alpha;
        _color.g = ctfm_G.alpha;
        _color.b = ctfm_B.alpha;
        _color.a = ctfm_A.alpha;

        // The same Color field is reused between calls, and every channel is overwritten before it
        // is assigned.
        target.colorTransform = _color;
    }
}
