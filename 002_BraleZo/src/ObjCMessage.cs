/*
 * Looks up Objective-C classes and selectors by name and sends messages, through runtime functions
 * linked into the running executable.
 */
using System;
using System.Runtime.InteropServices;

public class ObjCMessage {
	[DllImport ("__Internal")]
	private static extern IntPtr objc_getClass (string name);

	[DllImport ("__Internal")]
	private static extern IntPtr sel_registerName (string name);

	[DllImport ("__Internal")]
	private static extern IntPtr objc_msgSend (IntPtr self, IntPtr op);

	public static IntPtr GetClass (string name)
	{
		return objc_getClass (name);
	}

	public static IntPtr Selector (string name)
	{
		return sel_registerName (name);
	}

	/// <summary>
	/// Pairs a receiver, such as one from GetClass, with a selector from Selector, and passes no
	/// message arguments.
	/// </summary>
	public static IntPtr MsgSend (IntPtr self, IntPtr op)
	{
		return objc_msgSend (self, op);
	}
}
