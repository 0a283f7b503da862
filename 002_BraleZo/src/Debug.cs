/*
 * Replaces Unity's logging and line drawing with a global Debug class. Unqualified Debug calls
 * resolve to it, because a type in the global namespace takes precedence over types imported with
 * using UnityEngine. Each method is compiled out of its callers unless DEBUG_MODE is defined. When
 * compiled in, it forwards to UnityEngine.Debug only if DebugMode found a debug build, so both
 * conditions must hold for any output.
 */
using System;
using System.Diagnostics;
using UnityEngine;

public static class DebugMode
{
	public static bool IsEnable { get; private set; }
	public static bool DefinedSymbol { get; private set; }
	static DebugMode ()
	{
		// The build flag is read once in the static constructor and cannot change at run time.
		IsEnable = UnityEngine.Debug.isDebugBuild;
        DefinedSymbol = true;
	}
}

public static class Debug
{
	/// <summary>
	/// Because of Conditional, the compiler drops the whole call when DEBUG_MODE is not defined in
	/// the calling code, including the evaluation of its arguments.
	/// </summary>
	[Conditional("DEBUG_MODE")]
	public static void Break ()
	{
		if (DebugMode.IsEnable)
			UnityEngine.Debug.Break();
	}
	[Conditional("DEBUG_MODE")]
	public static void Log (object message)
	{
		if (DebugMode.IsEnable)
			UnityEngine.Debug.Log(message);
	}
	[Conditional("DEBUG_MODE")]
	public static void Log (object message, UnityEngine.Object context)
	{
		if (DebugMode.IsEnable)
			UnityEngine.Debug.Log(message, context);
	}
	[Conditional("DEBUG_MODE")]
	public static void LogWarning (object message)
	{
		if (DebugMode.IsEnable)
			UnityEngine.Debug.LogWarning(message);
	}
	[Conditional("DEBUG_MODE")]
	public static void LogWarning (object message, UnityEngine.Object context)
	{
		if (DebugMode.IsEnable)
			UnityEngine.Debug.LogWarning(message, context);
	}
	[Conditional("DEBUG_MODE")]
	public static void LogError (object message)
	{
		if (DebugMode.IsEnable)
			UnityEngine.Debug.LogError(message);
	}
	[Conditional("DEBUG_MODE")]
	public static void LogError (object message, UnityEngine.Object context)
	{
		if (DebugMode.IsEnable)
			UnityEngine.Debug.LogError(message, context);
	}
	[Conditional("DEBUG_MODE")]
	public static void LogWarningFormat (string format, params object[] args)
	{
		if (DebugMode.IsEnable)
			UnityEngine.Debug.LogWarningFormat(format, args);
	}
	[Conditional("DEBUG_MODE")]
	public static void LogErrorFormat (string format, params object[] args)
	{
		if (DebugMode.IsEnable)
			UnityEngine.Debug.LogErrorFormat(format, args);
	}
	/* Debug */
	[Conditional("DEBUG_MODE")]
	public static void DrawLine (Vector3 v1, Vector3 v2)
	{
		if (DebugMode.IsEnable)
			UnityEngine.Debug.DrawLine(v1, v2);
	}
	[Conditional("DEBUG_MODE")]
	public static void DrawLine (Vector3 v1, Vector3 v2, Color c)
	{
		if (DebugMode.IsEnable)
			UnityEngine.Debug.DrawLine(v1, v2, c);
	}
	[Conditional("DEBUG_MODE")]
	public static void DrawLine (Vector3 v1, Vector3 v2, Color c, float d)
	{
		if (DebugMode.IsEnable)
			UnityEngine.Debug.DrawLine(v1, v2, c, d);
	}
	[Conditional("DEBUG_MODE")]
	public static void DrawLine (Vector3 v1, Vector3 v2, Color c, float d, bool depth)
	{
		if (DebugMode.IsEnable)
			UnityEngine.Debug.DrawLine(v1, v2, c, d, depth);
	}
}
