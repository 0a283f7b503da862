/*
 * A view whose Show and Hide run as coroutines, plus Destroy.
 */
using System.Collections;

namespace BraleZo.ReversiD.Views
{
	public interface IDisplay
	{
		IEnumerator Show();
		IEnumerator Hide();

		void Destroy();
	}
}
