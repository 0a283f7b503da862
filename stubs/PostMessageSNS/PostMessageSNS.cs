// Stand-in for the PostMessageSNS native plug-in, which hands a message and a link to the device's
// LINE, Twitter or Facebook app for the player to post. There are no such apps here: the message
// is written to the log and the callback is called, as when the app has been closed.
using System;
using UnityEngine;

public static class PostMessageSNS
{
	public static void PostMessage2LINE(string message, string url, Action callback)
	{
		Post("LINE", null, message, url, callback);
	}

	public static void PostMessage2Twitter(string message, string url, Action callback)
	{
		Post("Twitter", null, message, url, callback);
	}

	public static void PostMessage2Facebook(string title, string message, string url, string facebookAppId, Action callback)
	{
		Post("Facebook", title, message, url, callback);
	}

	private static void Post(string sns, string title, string message, string url, Action callback)
	{
		Debug.Log(string.Format("[PostMessageSNS] {0}: {1}\n{2}\n{3}", sns, title, message, url));
		if (callback != null)
		{
			callback();
		}
	}
}
