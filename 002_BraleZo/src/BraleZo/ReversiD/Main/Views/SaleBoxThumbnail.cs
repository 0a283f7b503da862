/*
 * Thumbnail that only loads the sale-box art from the purchase asset set.
 */
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Views
{
	public class SaleBoxThumbnail : Thumbnail
	{
		public SaleBoxThumbnail()
		{
			AddChildren();
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		protected void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.PURCHASE, "SaleBoxThumbnail"));
		}
	}
}
