// Stand-in for uniSWF (pumpkin.text.UITextField): a text field for UI. Named by the files, not called.
namespace pumpkin.text
{
	public class UITextField : TextField
	{
	}
}
