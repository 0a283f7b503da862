/*
 * Cell highlight styles: flat, or blinking blue, orange or red.
 */
namespace BraleZo.ReversiD.Views
{
    public enum CellHighlight
    {
        UNKNOWN,
        FLAT,
        BLINK_BLUE,
        BLINK_ORANGE,
        BLINK_RED
    }
}
