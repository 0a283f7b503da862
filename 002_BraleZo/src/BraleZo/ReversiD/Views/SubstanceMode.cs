/*
 * Whether a substance step zooms the camera or not.
 */
namespace BraleZo.ReversiD.Views
{
    public enum SubstanceMode
    {
        WITHOUT_CAMERAZOOM,
        CAMERAZOOM
    }
}
