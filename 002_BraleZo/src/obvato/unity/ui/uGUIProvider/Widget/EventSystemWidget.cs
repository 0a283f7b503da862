/*
 * Adds an EventSystem to the given GameObject and exposes its first selected object, navigation
 * flag and drag threshold as properties that read and write the component directly.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using obvato.unity.ui.uGUIProvider.Core;

namespace obvato.unity.ui.uGUIProvider.Widget
{
    /// <summary>
    /// <para>EventSystem [1] eventSystem [3] is component by events in scene.</para>
    /// <para>Please attach your script as a variable for eventSystem.</para>
    /// </summary>
    public class EventSystemWidget : IEventSystem
    {
        public EventSystemWidget(GameObject gameObject)
        {
            // Each construction adds a new EventSystem component to the object passed in.
            EventSystemScript = gameObject.AddComponent<EventSystem>();
        }

        #region IEventSystem
        public EventSystem EventSystemScript { get; set; }

        public GameObject FirstSelectedGameObject
        {
            get
            {
                return EventSystemScript.firstSelectedGameObject;
            }

            set
            {
                EventSystemScript.firstSelectedGameObject = value;
            }
        }

        /// <summary>
        /// When false, the EventSystem sends no move, submit or cancel events.
        /// </summary>
        public bool SendNavigationEvents
        {
            get
            {
                return EventSystemScript.sendNavigationEvents;
            }

            set
            {
                EventSystemScript.sendNavigationEvents = value;
            }
        }

        /// <summary>
        /// Distance in pixels the pointer has to move before the EventSystem treats the motion as a
        /// drag.
        /// </summary>
        public int PixelDragThreshold
        {
            get
            {
                return EventSystemScript.pixelDragThreshold;
            }

            set
            {
                EventSystemScript.pixelDragThreshold = value;
            }
        }
        #endregion
    }
}
