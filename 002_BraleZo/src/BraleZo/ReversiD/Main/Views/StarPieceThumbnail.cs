/*
 * Thumbnail for star pieces. The sale flag chooses between the normal art and the sale art.
 */
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Views
{
	public class StarPieceThumbnail : Thumbnail
	{
		private bool mIsSale;
		public StarPieceThumbnail(bool isSale = false)
		{
			// Must be set before AddChildren, which reads it to choose the linkage.
			mIsSale = isSale;
			AddChildren();
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		protected virtual void AddChildren()
		{
			string linkage = (!mIsSale) ? "StarPieceThumbnail" : "StarPieceSaleThumbnail";
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, linkage));
		}
	}
}
