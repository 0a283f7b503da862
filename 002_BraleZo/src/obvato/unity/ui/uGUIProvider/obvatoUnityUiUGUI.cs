/*
 * Declares the contracts for uGUI wrapper objects. Each interface pairs a reference to the Unity
 * component it wraps, such as ButtonScript, ImageScript or Canvas, with get/set properties for
 * that component's settings. IuGUICanvas is the only interface that builds on another: it inherits
 * every layout member of IuGUIGameObject and its Initialize method. The other interfaces stand
 * alone, so a type that wraps a component and also needs RectTransform layout must implement both
 * interfaces.
 */
using UnityEngine;
using System;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace obvato.unity.ui.uGUIProvider
{
	public interface IuGUIButton 
	{
		Button ButtonScript { get; set; }
		/// <summary>
		/// Button.Transition and Selectable.Transition in IuGUIInputField name the same nested
		/// enum, because Button derives from Selectable.
		/// </summary>
		Button.Transition Transition { get; set; }
		ColorBlock ColorBlock { get; set; }
		Color NormalColor { get; set; }
		Color HighlightedColor { get; set; }
		Color PressedColor { get; set; }
		Color DisabledColor { get; set; }
		float ColorMultiplier { get; set; }
		float FadeDuration { get; set; }
		Navigation Navigation { get; set; }
		Button.ButtonClickedEvent OnClick { get; set; }
	}


	/// <summary>
	/// An implementer must supply every IuGUIGameObject member, Initialize included, as well as the
	/// canvas, scaler and raycaster settings below.
	/// </summary>
	public interface IuGUICanvas : IuGUIGameObject
	{
		RenderMode RenderMode { get; set; }
		/// <summary>
		/// Camera has no setter through this interface; WorldCamera is the camera property that
		/// callers can assign.
		/// </summary>
		Camera Camera { get; }
		Camera WorldCamera { get; set; }
		float PlaneDistance { get; set; }
		bool PixelPerfect { get; set; }
		/// <summary>
		/// RenderOrder is read-only here, unlike the other canvas ordering setting,
		/// SortingLayerName.
		/// </summary>
		int RenderOrder { get; }
		string SortingLayerName { get; set; }
		CanvasScaler.ScaleMode uiScaleMode { get; set; }
		float ScaleFactor { get; set; }
		float ReferencePixelsPerUnit { get; set; }
		bool IgnoreReversedGraphics { get; set; }
		GraphicRaycaster.BlockingObjects BlockingObject { get; set; }
		Canvas Canvas { get; set; }
		CanvasScaler CanvasScaler { get; set; }
		GraphicRaycaster GraphicRaycaster { get; set; }
	}
	public interface IuGUICanvasRenderer
	{
		CanvasRenderer CanvasRenderer { get; set; }
	}
	public interface IuGUIGameObject
	{
		/// <summary>
		/// Initialize is the only method declared in these interfaces; every other member is a
		/// property.
		/// </summary>
		void Initialize();
		GameObject GameObject { get; set; }
		Transform Parent { get; set; }
		/// <summary>
		/// Transform has only a getter, so callers move the object in the hierarchy through Parent.
		/// </summary>
		Transform Transform { get;  }
		RectTransform RectTransform { get; set; }
		Vector2 AnchoredPosition { get; set; }
		Vector3 AnchoredPosition3D { get; set; }
		Vector2 AnchoredMax { get; set; }
		Vector2 AnchoredMin { get; set; }
		Vector2 OffsetMax { get; set; }
		Vector2 OffsetMin { get; set; }
		Vector2 Pivot { get; set; }
		/// <summary>
		/// Rect is a read-only Vector2, while SizeDelta can be both read and written.
		/// </summary>
		Vector2 Rect { get;  }
		Vector2 SizeDelta { get; set; }
		float X { get; set; }
		float Y { get; set; }
		float Width { get; set; }
		float Height { get; set; }
	}

	public interface IuGUIImage 
	{
		Image ImageScript { get; set; }
		Sprite Sprite { get; set; }
		Color Color { get; set; }
		Material Material { get; set; }
		/// <summary>
		/// The type is fully qualified because the file imports System, so a bare Type would name
		/// System.Type instead of the image's fill type.
		/// </summary>
		UnityEngine.UI.Image.Type Type { get; set; }
		bool FillCenter { get; set; }
		float Alpha { get; set; }
	}

	public interface IuGUIInputField
	{
		InputField InputFieldScript { get; set; }
		Selectable.Transition Transition { get; set; }
		ColorBlock ColorBlock { get; set; }
		Color NormalColor { get; set; }
		Color HighlightedColor { get; set; }
		Color PressedColor { get; set; }
		Color DisabledColor { get; set; }
		float ColorMultiplier { get; set; }
		float FadeDuration { get; set; }
		Navigation Navigation { get; set; }
		/// <summary>
		/// TextComponent is the Text component that displays the input, while Text below is the
		/// string value itself.
		/// </summary>
		Text TextComponent { get; set; }
		string Text { get; set; }
		int CharacterLimit { get; set; }
		InputField.ContentType ConvertType { get; set; }
		InputField.LineType LineType { get; set; }
		Graphic Placeholder { get; set; }
		float CaretBlinkRate { get; set; }
		Color SelectionColor { get; set; }
		bool ShouldHideMobileInput { get; set; }
		/// <summary>
		/// OnChangeEvent has only a setter, so callers cannot read the assigned event back through
		/// this interface.
		/// </summary>
		InputField.OnChangeEvent OnChangeEvent { set; }
	}
	public interface IuGUIRawImage 
	{
		RawImage RawImageScript { get; set; }
		Texture Texture { get; set; }
		Color Color { get; set; }
		Material Material { get; set; }
		float Alpha { get; set; }
	}

	public interface IuGUIText 
	{
		Text TextScript { get; set; }
		/// <summary>
		/// Text is the displayed string; TextScript above is the Unity Text component that holds
		/// it.
		/// </summary>
		string Text { get; set; }
		Color Color { get; set; }
		Font Font { get; set; }
		int FontSize { get; set; }
		FontStyle FontStyle { get; set; }
		float LineSpacing { get; set; }
		bool SupportRichText { get; set; }
		TextAnchor Alignment { get; set; }
		HorizontalWrapMode HorizontalOverflow { get; set; }
		VerticalWrapMode VerticalOverflow { get; set; }
		float Alpha { get; set; }
	}
}
