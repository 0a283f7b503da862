/*
 * Thumbnail showing reverse-coin art. Update writes the amount without the "x" prefix, so 120
 * shows as "120".
 */
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Views
{
	public class ReverseCoinThumbnail : Thumbnail
	{
		public ReverseCoinThumbnail()
		{
			AddChildren();
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public void Update(long amount) 
		{
			UpdateAmount(amount, false);
		}

		protected virtual void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "ReverseCoinThumbnail"));
		}
	}
}
