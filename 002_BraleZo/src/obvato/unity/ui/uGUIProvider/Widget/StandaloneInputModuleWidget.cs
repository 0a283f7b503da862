/*
 * Adds a StandaloneInputModule to the given GameObject. Its axis and button names, repeat rate and
 * forced activation are exposed as properties that read and write the component directly.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using obvato.unity.ui.uGUIProvider.Core;

namespace obvato.unity.ui.uGUIProvider.Widget
{
    /// <summary>
    /// Settings for standalone module.
    /// </summary>
    public class StandaloneInputModuleWidget : IStandaloneInputModule
    {
        public StandaloneInputModuleWidget(GameObject gameObject)
        {
            // Each construction adds a new StandaloneInputModule component to the object passed
            // in.
            StandaloneInputModuleScript = gameObject.AddComponent<StandaloneInputModule>();
        }

        #region IStandaloneInputModule
        public StandaloneInputModule StandaloneInputModuleScript { get; set; }

        /// <summary>
        /// Axis and button names refer to entries in the Input Manager. The module reads those
        /// inputs for navigation, submit and cancel.
        /// </summary>
        public string HorizontalAxis
        {
            get
            {
                return StandaloneInputModuleScript.horizontalAxis;
            }

            set
            {
                StandaloneInputModuleScript.horizontalAxis = value;
            }
        }

        public string VerticalAxis
        {
            get
            {
                return StandaloneInputModuleScript.verticalAxis;
            }

            set
            {
                StandaloneInputModuleScript.verticalAxis = value;
            }
        }

        public string SubmitButton
        {
            get
            {
                return StandaloneInputModuleScript.submitButton;
            }

            set
            {
                StandaloneInputModuleScript.submitButton = value;
            }
        }

        public string CancelButton
        {
            get
            {
                return StandaloneInputModuleScript.cancelButton;
            }

            set
            {
                StandaloneInputModuleScript.cancelButton = value;
            }
        }

        /// <summary>
        /// How many navigation moves per second are sent while an axis is held.
        /// </summary>
        public float InputActionsPerSecond
        {
            get
            {
                return StandaloneInputModuleScript.inputActionsPerSecond;
            }

            set
            {
                StandaloneInputModuleScript.inputActionsPerSecond = value;
            }
        }

        /// <summary>
        /// Maps to forceModuleActive, which forces the module to be active regardless of the device
        /// it runs on; the property name differs from the field it wraps.
        /// </summary>
        public bool AllowActivationOnMobileDevice
        {
            get
            {
                return StandaloneInputModuleScript.forceModuleActive;
            }

            set
            {
                StandaloneInputModuleScript.forceModuleActive = value;
            }
        }
        #endregion
    }
}
