/*
 * Adds a TouchInputModule to the given GameObject and exposes its allowActivationOnStandalone flag
 * through the stored script. Each construction adds another component, and assigning
 * TouchInputModuleScript redirects later reads and writes.
 */
using UnityEngine;
using obvato.unity.ui.uGUIProvider.Core;

namespace obvato.unity.ui.uGUIProvider.Widget {
	public class TouchInputModuleWidget : ITouchInputModule {
		public TouchInputModuleWidget(GameObject gameObject) {
			TouchInputModuleScript = gameObject.AddComponent<UnityEngine.EventSystems.TouchInputModule>();
		}
		#region ITouchInputModule impl
		public UnityEngine.EventSystems.TouchInputModule TouchInputModuleScript {
			get; set;
		}
		public bool AllowActivationOnStandalone {
			get { return TouchInputModuleScript.allowActivationOnStandalone; }
			set { TouchInputModuleScript.allowActivationOnStandalone = value; }
		}
		#endregion
	}
}
