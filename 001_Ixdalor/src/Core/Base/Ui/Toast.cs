/*
 * Shows short text notices over the GUI. Toast.Show creates a new GameObject with a ToastObj
 * component for each message and schedules its destruction after the given duration; each ToastObj
 * then draws its own text in OnGUI. In overlap mode, a new notice is placed 3 pixels below the
 * last one's rectangle, which ToastObj recomputes on each GUI pass. The static lastToastObj and
 * displayingCount are shared by all notices.
 */
using UnityEngine;
using System;
using Ixdalor.Core.Base.Util;

namespace Ixdalor.Core.Base.Ui
{
	/// <summary>
	/// GUI画面用の通知処理を行う
	/// </summary>
	public class Toast
	{
	    /// <summary>
	    /// Most recent notice. Unity compares a destroyed component as equal to null, so it is
	    /// ignored once that notice is gone.
	    /// </summary>
	    static ToastObj lastToastObj = null;
	    public Toast(){}

	    static Vector2 defaultPosition = Vector2.zero;

	    public static void Show(string text)
	    {
	        // Null or empty text shows nothing.
	        if ( String.IsNullOrEmpty ( text ) ) return;
	        Show(text, defaultPosition, null, 5.0f, true);
	    }

	    public static void Show( string text, Vector2 position, GUIStyle style, float duration = 5, bool overlapMode = true )
	    {
	        // Stacks below the previous notice only while one exists and the shown count is at
	        // least 1; x becomes 0, which GetTextRect centers.
	        if ( overlapMode &&
	             lastToastObj != null &&
	             ToastObj.displayingCount >= 1)
	        {
	            position = new Vector2(0, lastToastObj.toastRect.y + lastToastObj.toastRect.height + 3);
	        }

	        ToastObj toast = (new GameObject()).AddComponent<ToastObj>();
	        toast.name = "Toast" + toast.GetHashCode();
	        toast.Text = text;
	        toast.TextGUIStyle = style;
	        toast.TextPosition = position;
	        toast.ShowToast();

	        lastToastObj = toast;

	        // The notice lives for duration seconds, 5 by default.
	        UnityEngine.Object.DestroyObject(toast.gameObject, duration);
	    }
	}

	/// <summary>
	/// 通知処理の本体
	/// </summary>
	public class ToastObj : MonoBehaviour
	{
	    public Rect toastRect { get; private set; }
	    public string Text { get; set; }
	    public GUIStyle TextGUIStyle { get; set; }
	    public Vector2 TextPosition { get; set; }

	    bool displayed = false;
	    /// <summary>
	    /// Increased by ShowToast and read by Toast.Show for stacking.
	    /// </summary>
	    public static int displayingCount = 0;

	    private static GUIStyle defaultStyle = null;

	    /// <summary>
	    /// Builds the shared default style once, picks a font size by text length and recomputes
	    /// toastRect on each pass before drawing.
	    /// </summary>
	    void OnGUI()
	    {
	        if (defaultStyle == null)
	        {
	            defaultStyle = new GUIStyle(GUI.skin.box);
	            defaultStyle.normal.textColor = Color.white;
	            defaultStyle.fontSize = 24;
	            defaultStyle.alignment = TextAnchor.MiddleCenter;
	            // Word wrap is enabled everywhere except the Windows editor and the PC player.
	            if (!Ixdalor.Core.Base.Util.Runtime.IsWindowsUnityEditorOrPCPlayer())
	            {
	                defaultStyle.wordWrap = true;
	            }
	        }
	        if ( TextGUIStyle == null ) TextGUIStyle = defaultStyle;

	        // 表示するテキストが長い時は、フォントを少し小さくする。
	        if (Text.Length > 100)
	        {
	            // The style may be the shared default, so the font size is set on every pass in
	            // both branches.
	            TextGUIStyle.fontSize = 16;
	        }
	        else
	        {
	            TextGUIStyle.fontSize = 24;
	        }

	        // 通知を表示する場所の作成
	        toastRect = GetTextRect();

	        if (displayed)
	        {
	            GUI.Label(toastRect, new GUIContent(Text), TextGUIStyle);
	        }
	    }

	    void OnDestroy()
	    {
	    }

	    public void ShowToast()
	    {
	        displayed = true;
	        displayingCount = displayingCount + 1;
	    }

	    /// <summary>
	    /// Sizes the box from the text's measured size. Example: a measured 200x30 on a
	    /// 1000-pixel-wide screen gives 260x54, with x at (1000-260)/2 = 370 and y at 5 when the
	    /// position is zero.
	    /// </summary>
	    protected Rect GetTextRect()
	    {
	        Rect tmpToastRect = new Rect();

	        Vector2 boxSize = TextGUIStyle.CalcSize(new GUIContent(Text));
	        tmpToastRect.width = boxSize.x * 1.3f;
	        tmpToastRect.height = boxSize.y * 1.8f;

	        // 表示するテキストが長い時は、さらに行数を増やす
	        if (Text.Length > 60)
	        {
	            // Over 60 characters, the box gets extra height for wrapped lines.
	            tmpToastRect.height = boxSize.y * 2.8f;
	        }

	        // 幅、縦幅の調査
	        if (tmpToastRect.width > Screen.width)
	        {
	            tmpToastRect.width = Screen.width;
	        }

	        if (tmpToastRect.height > Screen.height * 0.8f)
	        {
	            tmpToastRect.height = Screen.height * 0.8f;
	        }

	        {
	            float x_position;
	            float y_position;

	            x_position = this.TextPosition.x;
	            // An x of 0 means centered horizontally.
	            if (x_position == 0)
	            {
	                x_position = (Screen.width - tmpToastRect.width) / 2;
	            }
	            tmpToastRect.x = x_position;

	            y_position = this.TextPosition.y;
	            // A y of 0 means 5 pixels from the top.
	            if (y_position == 0)
	            {
	                y_position = 5;
	            }
	            tmpToastRect.y = y_position;
	        }

	        return tmpToastRect;
	    }

	    /// <summary>
	    /// A notice is removed as soon as the application pauses, before its timed destruction.
	    /// </summary>
	    void OnApplicationPause(bool pauseStatus)
	    {
	        if (pauseStatus)
	            UnityEngine.Object.DestroyObject(this.gameObject);
	    }
	}
}
