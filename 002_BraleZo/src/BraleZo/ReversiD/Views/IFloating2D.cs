/*
 * Something placed by a settable 2D Location.
 */
using UnityEngine;

namespace BraleZo.ReversiD.Views
{
	public interface IFloating2D
	{
		Vector2 Location { set;get;}
	}
}
