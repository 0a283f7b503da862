// Stand-in for the SecureLib native plug-in, which tells whether the game runs where it may be tampered with.
// The check that can be made here is made: a debugger attached to the process.
using System.Diagnostics;

public static class SecureLibPlugin
{
	public enum InsecureReason
	{
		None = 0,
		DebuggerAttached = 1,
	}

	// The native call stops debuggers from attaching; a .NET process can't refuse them, and Validate reports one.
	public static void DenyDebuggerAttach()
	{
	}

	public static InsecureReason Validate()
	{
		return Debugger.IsAttached ? InsecureReason.DebuggerAttached : InsecureReason.None;
	}
}
