// Stands in for Unity (UnityEngine.EventSystems): the engine can't be had here. There is no pointer to
// raycast; events reach their handlers when code sends them (ExecuteEvents).
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// UIBehaviour gives subclasses empty lifecycle hooks to override; EventSystem keeps a static
    /// list of enabled systems from which current picks the first live enabled one, and handlers
    /// run only when code passes an event to ExecuteEvents.Execute.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }

        protected virtual void OnRectTransformDimensionsChange()
        {
        }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
            // The module is taken once, when the event data is made, unlike Unity, whose event
            // data asks its event system each time.
            currentInputModule = eventSystem != null ? eventSystem.currentInputModule : null;
        }

        public BaseInputModule currentInputModule { get; private set; }
        public bool used { get; private set; }

        public void Use()
        {
            used = true;
        }

        public void Reset()
        {
            used = false;
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public bool dragging { get; set; }
        public InputButton button { get; set; }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        // Calls the function on every enabled component of the target that implements T; true if one did.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }
            bool any = false;
            foreach (var c in target.GetComponents<Component>())
            {
                if (c is T handler && (!(c is Behaviour b) || b.isActiveAndEnabled))
                {
                    any = true;
                    try
                    {
                        functor(handler, eventData);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
            return any;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> sSystems = new List<EventSystem>();
        private GameObject mSelected;

        public static EventSystem current
        {
            get
            {
                sSystems.RemoveAll(s => s.mDestroyed);
                return sSystems.Find(s => s.isActiveAndEnabled);
            }
            set
            {
                if (value != null)
                {
                    sSystems.Remove(value);
                    sSystems.Insert(0, value);
                }
            }
        }

        protected override void OnEnable()
        {
            if (!sSystems.Contains(this))
            {
                sSystems.Add(this);
            }
        }

        protected override void OnDisable()
        {
            sSystems.Remove(this);
        }

        public BaseInputModule currentInputModule
        {
            get { return GetComponent<BaseInputModule>(); }
        }

        public GameObject firstSelectedGameObject { get; set; }
        public int pixelDragThreshold { get; set; } = 5;
        public bool sendNavigationEvents { get; set; } = true;

        /// <summary>
        /// Only stores the object here, unlike Unity, which also sends deselect and select events
        /// to the old and new objects.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            mSelected = selected;
        }

    }

    public abstract class BaseInputModule : UIBehaviour
    {
    }

    public abstract class PointerInputModule : BaseInputModule
    {
    }

    public class StandaloneInputModule : PointerInputModule
    {
        public bool forceModuleActive { get; set; }
        public bool allowActivationOnMobileDevice { get; set; }
        public string horizontalAxis { get; set; } = "Horizontal";
        public string verticalAxis { get; set; } = "Vertical";
        public string submitButton { get; set; } = "Submit";
        public string cancelButton { get; set; } = "Cancel";
        public float inputActionsPerSecond { get; set; } = 10f;
    }

    public class TouchInputModule : PointerInputModule
    {
        public bool forceModuleActive { get; set; }
        public bool allowActivationOnStandalone { get; set; }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
    }
}
