// Stand-in for uniSWF (pumpkin.display.BlendMode): blend mode numbers; nothing is drawn, so they are only kept.
namespace pumpkin.display
{
	public static class BlendMode
	{
		public const int NORMAL = 0;
		public const int ADD = 1;
	}
}
