/*
 * Shows a maximum cost as a centred bitmap number of size 54, placed inside the asset's "MaxCost"
 * child clip.
 */
using pumpkin.display;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{	
	public class ClassMatchMaxCostView : AppDisplayObjectContainer
	{
		private int mCost;
		
		// コスト
		private BitmapFontDisplay mCostBitmap;
		
		public ClassMatchMaxCostView(MovieClip asset, int cost) : base(asset)
		{
			mCost = cost;
			
			AddChildren();
			Layout();
		}

		public override void Destroy()
		{
			mCostBitmap.Destroy();
			removeAllChildren();
			base.Destroy();
		}
		
		protected override void Layout()
		{
			base.Layout();
		}

		private void AddChildren()
		{
			AddCost();
		}
		
        // コスト表示
        private void AddCost()
        {
            // コスト
            MovieClip view = AsMovieClip(mAsset_mc, "MaxCost");	
				
			// Centre alignment keeps the number centred on the "MaxCost" clip's origin whatever
			// its digit count.
			mCostBitmap = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.SILVER100i, Align.CENTER);
			mCostBitmap.Size = 54;
			mCostBitmap.String = mCost.ToString();
			view.addChild(mCostBitmap);
        }
	}
}
