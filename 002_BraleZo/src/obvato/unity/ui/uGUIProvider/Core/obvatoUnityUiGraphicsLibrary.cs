/*
 * Declares interfaces for wrappers around an EventSystem, a GameObject and a
 * StandaloneInputModule. Each interface exposes the wrapped Unity object and settable properties
 * for that object's settings.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace obvato.unity.ui.uGUIProvider.Core {
	public interface IEventSystem
	{
		EventSystem EventSystemScript { get; set; }
		GameObject FirstSelectedGameObject { get; set; }
		bool SendNavigationEvents { get; set; }
		int PixelDragThreshold { get; set; }
	}
	public interface IGameObject 
	{
		/// <summary>
		/// Transform has only a getter while Parent has a setter, so code using this interface
		/// reparents the object through Parent.
		/// </summary>
		GameObject GameObject { get; set; }
		Transform Parent { get; set; }
		Transform Transform {  get; }
	}


	public interface IStandaloneInputModule
	{
		StandaloneInputModule StandaloneInputModuleScript { get; set; }
		string HorizontalAxis { get; set; }
		string VerticalAxis { get; set; }
		string SubmitButton { get; set; }
		string CancelButton { get; set; }
		float InputActionsPerSecond { get; set; }
		bool AllowActivationOnMobileDevice { get; set; }
	}
}
