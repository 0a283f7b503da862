/*
 * Unity event-system handler interface, so ExecuteEvents can deliver area-map scroll data to
 * implementers.
 */
using UnityEngine.EventSystems;

namespace BraleZo.ReversiD.AreaMap
{
    public interface IAreaMapScrollHandler : IEventSystemHandler
    {
        void OnScroll(AreaMapScrollEventData eventData);
    }
}
