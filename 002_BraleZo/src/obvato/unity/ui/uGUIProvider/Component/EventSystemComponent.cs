/*
 * Creates a GameObject that carries an EventSystem, a StandaloneInputModule and a
 * TouchInputModule, and exposes their settings as properties. Each property forwards to the Unity
 * script held by one of three widgets. Init builds those widgets from this component's GameObject,
 * so the properties depend on Init having run, which both constructors ensure.
 */
using UnityEngine;
using obvato.unity.ui.uGUIProvider.Core;
using obvato.unity.ui.uGUIProvider.Widget;

namespace obvato.unity.ui.uGUIProvider.Component {
	/// <summary>
	/// Componentクラス。
	/// UnityのEventSystemコンポーネント(EventSystemと、StandaloneInputModule, TouchInputModule)を操作する。
	/// </summary>
	public class EventSystemComponent : GameObjectComponent, IEventSystem, IStandaloneInputModule, ITouchInputModule {
		#region Global
		public EventSystemWidget eventSystemWidget;
		public StandaloneInputModuleWidget standaloneInputModuleWidget;
		public TouchInputModuleWidget touchInputModuleWidget;
		#endregion

		#region ctor
		/// <summary>
		/// Without a name, the object is called "EventSystem".
		/// </summary>
		public EventSystemComponent () : this("EventSystem") {}

		public EventSystemComponent ( string objectName ) : base( objectName) {
			// Init reads GameObject, so it runs only after the base constructor has finished.
			Init();
		}
		#endregion

		#region IEventSystem impl
		public UnityEngine.EventSystems.EventSystem EventSystemScript {
			get { return eventSystemWidget.EventSystemScript; }
			// Assigning a script here replaces the widget's reference, and every property below
			// then reads and writes the new script.
			set { eventSystemWidget.EventSystemScript = value; }
		}
		public UnityEngine.GameObject FirstSelectedGameObject {
			// These pass-throughs touch the EventSystem script directly, so if that script is null
			// they throw NullReferenceException.
			get { return EventSystemScript.firstSelectedGameObject; }
			set { EventSystemScript.firstSelectedGameObject = value; }
		}
		public bool SendNavigationEvents {
			get { return EventSystemScript.sendNavigationEvents; }
			set { EventSystemScript.sendNavigationEvents = value; }
		}
		public int PixelDragThreshold {
			get { return EventSystemScript.pixelDragThreshold; }
			set { EventSystemScript.pixelDragThreshold = value; }
		}
		#endregion

		#region IStandaloneInputModule impl
		public UnityEngine.EventSystems.StandaloneInputModule StandaloneInputModuleScript {
			get { return standaloneInputModuleWidget.StandaloneInputModuleScript; }
			set { standaloneInputModuleWidget.StandaloneInputModuleScript = value; }
		}
		/// <summary>
		/// These strings name axes and buttons as they are defined in Unity's input settings.
		/// </summary>
		public string HorizontalAxis {
			get { return StandaloneInputModuleScript.horizontalAxis; }
			set { StandaloneInputModuleScript.horizontalAxis = value; }
		}
		public string VerticalAxis {
			get { return StandaloneInputModuleScript.verticalAxis; }
			set { StandaloneInputModuleScript.verticalAxis = value; }
		}
		public string SubmitButton {
			get { return StandaloneInputModuleScript.submitButton; }
			set { StandaloneInputModuleScript.submitButton = value; }
		}
		public string CancelButton {
			get { return StandaloneInputModuleScript.cancelButton; }
			set { StandaloneInputModuleScript.cancelButton = value; }
		}
		public float InputActionsPerSecond {
			// Limits how many navigation moves per second are sent while an axis or button is
			// held.
			get { return StandaloneInputModuleScript.inputActionsPerSecond; }
			set { StandaloneInputModuleScript.inputActionsPerSecond = value; }
		}
		public bool AllowActivationOnMobileDevice {
			get { return StandaloneInputModuleScript.allowActivationOnMobileDevice; }
			set { StandaloneInputModuleScript.allowActivationOnMobileDevice = value; }
		}
		#endregion

		#region ITouchInputModule impl
		public UnityEngine.EventSystems.TouchInputModule TouchInputModuleScript {
			get { return touchInputModuleWidget.TouchInputModuleScript; }
			set { touchInputModuleWidget.TouchInputModuleScript = value; }
		}
		public bool AllowActivationOnStandalone {
			get { return TouchInputModuleScript.allowActivationOnStandalone; }
			set { TouchInputModuleScript.allowActivationOnStandalone = value; }
		}
		#endregion

		#region method
		public void Init() {
			// All three widgets are built on the same GameObject. Calling Init again creates new
			// widgets and replaces these fields.
			eventSystemWidget = new EventSystemWidget(GameObject);
			standaloneInputModuleWidget = new StandaloneInputModuleWidget(GameObject);
			touchInputModuleWidget = new TouchInputModuleWidget(GameObject);
		}
		#endregion
	}
}
