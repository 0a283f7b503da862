// Stand-in for the game's native security library (SecureLibPlugin): its checks of the device, the
// build and an attached debugger run in native code that can't be had here. It is a tamper check, so
// it is not passed: Validate always answers that the environment could not be verified.
// ApplicationMain.ValidateSecure then shows its error and the start goes no further.

public static class SecureLibPlugin
{
	/// <summary>Why the game is taken as insecure; 0 is none.</summary>
	public enum InsecureReason
	{
		NONE = 0,
		UNVERIFIED = 1,
	}

	public static void DenyDebuggerAttach()
	{
	}

	public static InsecureReason Validate()
	{
		return InsecureReason.UNVERIFIED;
	}
}
