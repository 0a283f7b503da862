/*
 * Internal camera states: ready, field-of-view change, dolly zoom.
 */
namespace BraleZo.ReversiD.Presentations
{
    enum DollyStatus
    {
        READY,
        FOV_CHANGE,
        DOLLY_ZOOM
    }
}
