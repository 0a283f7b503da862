using UnityEngine;
using UnityEngine.EventSystems;

namespace obvato.unity.ui.uGUIProvider.Core {

	/// <summary>
	/// Touch input module interface.
	/// </summary>
	public interface ITouchInputModule {

		// ================================================================= //
		// public property

		/// <summary>
		/// Gets or sets the touch input module script.
		/// </summary>
		/// <value>The touch input module script.</value>
		TouchInputModule TouchInputModuleScript
		{
			// This is Unity's EventSystems TouchInputModule instance that the interface exposes.
			get; set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether this
		/// <see cref="obvato.unity.ui.uGUIProvider.Core.ITouchInputModule"/> allow activation on standalone.
		/// </summary>
		/// <value><c>true</c> if allow activation on standalone; otherwise, <c>false</c>.</value>
		bool AllowActivationOnStandalone
		{
			// Same meaning as TouchInputModule.allowActivationOnStandalone: it lets the module run
			// on standalone platforms without touch support.
			get; set;
		}
	} // end of interface
}
