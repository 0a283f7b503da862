// Stand-in for the unity-webview plug-in's WebViewObject, a component that shows a web page over the game.
// A browser can't be had here: no page is loaded or shown, so no page calls back.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public void Init(Action<string> callback, Action<string> errorCallback)
	{
	}

	public void LoadURL(string url)
	{
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
	}

	public void SetVisibility(bool visibility)
	{
	}

	public void EvaluateJS(string js)
	{
	}
}
