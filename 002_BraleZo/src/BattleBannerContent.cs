/// <summary>
/// Kinds of content a battle banner can hold, with UNKNOWN and NONE as extra values.
/// </summary>
public enum BattleBannerContent
{
    UNKNOWN,
    WEBVIEW,
    BROWSER,
    TRANSITION,
    NONE
}
