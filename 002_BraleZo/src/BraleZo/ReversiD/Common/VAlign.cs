/*
 * Vertical alignment choices; TOP is zero, so it is the default value.
 */
namespace BraleZo.ReversiD.Common
{
    public enum VAlign
    {
        TOP,
        MIDDLE,
        BOTTOM
    }
}
