/*
 * Six internal landscape states; an unset State holds CACHING, its first member.
 */
namespace BraleZo.ReversiD.LandScape
{
    enum State
    {
        CACHING,
        READY,
        GETTING_BUNDLE,
        HOLD_TEXTURE,
        TEXTURED,
        FAILED_DOWNLOAD
    }
}
