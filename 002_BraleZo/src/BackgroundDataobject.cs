/*
 * Maps a Tribe value to two image resource paths, one for the background and one for its highlight
 * effect, and stores both in properties when the object is built. Four private lookups share the
 * same switch shape and cover DEMON, GOD and DRAGON. The constructor uses only the 1024x256 pair,
 * while the other two lookups return the 1280x248 variants of the same images.
 */
using BraleZo.ReversiD.Common;

internal class BackgroundDataobject
{
    #region properties

    /// <summary>
    /// The constructor sets this to the 1024x256 background path; it is null when the tribe has no
    /// matching case.
    /// </summary>
    public string Background { get; set; }
    public string BackgroundEffect { get; set; }
    
    #endregion

    #region methods

    /// <summary>
    /// Both properties are filled from the tribe only here, so switching tribe needs a new
    /// instance.
    /// </summary>
    public BackgroundDataobject(Tribe tribe)
    {
        Background = TargetBGImage256(tribe);
        BackgroundEffect = TargetEffectImage256(tribe);
    }

    string TargetBGImage(Tribe tribe)
    {
        string result = null;
        // There is no default branch, so any tribe other than DEMON, GOD or DRAGON leaves result
        // null.
        switch (tribe)
        {
            case Tribe.DEMON:
                result =  "Masks/Images/bg_evil_1280x248";
                break;
            case Tribe.GOD:
                result = "Masks/Images/bg_god_1280x248";
                break;
            case Tribe.DRAGON:
                result = "Masks/Images/bg_dragon_1280x248";
                break;
        }
        return result;
    }

    string TargetBGImage256(Tribe tribe)
    {
        string result = null;
        switch (tribe)
        {
            case Tribe.DEMON:
                result =  "Masks/Images/bg_evil_1024x256";
                break;
            case Tribe.GOD:
                result = "Masks/Images/bg_god_1024x256";
                break;
            case Tribe.DRAGON:
                result = "Masks/Images/bg_dragon_1024x256";
                break;
        }
        return result;
    }

    string TargetEffectImage(Tribe tribe)
    {
        string result = null;
        switch (tribe)
        {
            case Tribe.DEMON:
                result = "Masks/Images/bg_evil_highlight_1280x248";
                break;
            case Tribe.GOD:
                result = "Masks/Images/bg_god_highlight_1280x248";
                break;
            case Tribe.DRAGON:
                result = "Masks/Images/bg_dragon_highlight_1280x248";
                break;
        }
        return result;
    }

    string TargetEffectImage256(Tribe tribe)
    {
        string result = null;
        switch (tribe)
        {
            case Tribe.DEMON:
                result = "Masks/Images/bg_evil_highlight_1024x256";
                break;
            case Tribe.GOD:
                result = "Masks/Images/bg_god_highlight_1024x256";
                break;
            case Tribe.DRAGON:
                result = "Masks/Images/bg_dragon_highlight_1024x256";
                break;
        }
        return result;
    }

    
    #endregion
}
