// Stand-in for uniSWF (pumpkin.swf.Loader): a display object that loads a swf. Named by the files,
// not called: no swf is read here.
using pumpkin.display;

namespace pumpkin.swf
{
	public class Loader : DisplayObjectContainer
	{
	}
}
