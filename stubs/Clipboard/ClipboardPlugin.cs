// Stand-in for the Clipboard native plug-in, which puts text on the device's clipboard.
// There is no device clipboard here: the text goes nowhere.
public static class ClipboardPlugin
{
	public static void Copy(string text)
	{
	}
}
