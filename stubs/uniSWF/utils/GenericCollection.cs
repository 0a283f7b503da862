// Stand-in for uniSWF (pumpkin.utils.GenericCollection): named values, such as a tween's settings.
using System.Collections.Generic;

namespace pumpkin.utils
{
	public class GenericCollection : Dictionary<string, object>
	{
	}
}
