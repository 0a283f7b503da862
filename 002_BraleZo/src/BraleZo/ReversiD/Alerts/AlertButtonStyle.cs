/*
 * Lists alert button styles, three dark and three light brown shades.
 */
namespace BraleZo.ReversiD.Alerts
{
    public enum AlertButtonStyle
    {
        UNKONWN,
        DARK_BROWN_1,
        DARK_BROWN_2,
        DARK_BROWN_3,
        LIGHT_BROWN_1,
        LIGHT_BROWN_2,
        LIGHT_BROWN_3,
    }
}
