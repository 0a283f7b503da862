/*
 * An indicator that can appear, appear in black, and disappear, with a settable IsAnimating flag.
 */
#region Usage


#endregion

namespace BraleZo.ReversiD.Utils
{
    interface IIndicator
    {
		bool IsAnimating {get;set;}

		void Appear();
		void AppearBlack();
		void Disappear();

	}
}
