// Stand-in for uniSWF (pumpkin.display.Sprite): a container with a Graphics that records what is
// drawn into it (nothing is drawn).
namespace pumpkin.display
{
	public class Sprite : DisplayObjectContainer
	{
		Graphics mGraphics;

		public Graphics graphics
		{
			get {
				if (mGraphics == null) {
					mGraphics = new Graphics();
				}
				return mGraphics;
			}
		}

		internal override void AddBounds(Affine m, ref Box box)
		{
			if (mGraphics != null) {
				foreach (var op in mGraphics.drawOPs) {
					box.Add(m, op.drawX, op.drawY, op.drawWidth, op.drawHeight);
				}
			}
			base.AddBounds(m, ref box);
		}
	}
}
