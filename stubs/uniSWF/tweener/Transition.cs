// Stand-in for uniSWF (pumpkin.tweener.Transition): the names of the easing curves a tween can take.
namespace pumpkin.tweener
{
	public static class Transition
	{
		public const string LINEAR = "linear";
		public const string OUT_SINE = "easeOutSine";
	}
}
