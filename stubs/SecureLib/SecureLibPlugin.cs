// Stand-in for the SecureLib native plug-in, which tells whether the game runs where it may be tampered with.
// The device checks can't be made off a device, so the stand-in always refuses: it reports a debugger when one
// is attached, and otherwise that the device can't be verified. The game's security check stays in force.
using System.Diagnostics;

public static class SecureLibPlugin
{
	public enum InsecureReason
	{
		None = 0,
		DebuggerAttached = 1,
		DeviceNotVerified = 2,
	}

	// The native call stops debuggers from attaching; a .NET process can't refuse them, and Validate reports one.
	public static void DenyDebuggerAttach()
	{
	}

	public static InsecureReason Validate()
	{
		return Debugger.IsAttached ? InsecureReason.DebuggerAttached : InsecureReason.DeviceNotVerified;
	}
}
