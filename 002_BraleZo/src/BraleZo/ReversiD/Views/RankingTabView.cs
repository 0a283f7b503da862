/*
 * A tab view that adds a status bar clip at y 110 and shows a ranking number drawn twice with
 * bitmap fonts. A black layer at y 146 sits under a beige layer at y 142, giving a shadow 4 units
 * below the text. SetRanking writes the same string to both layers.
 */
using System;

using pumpkin.display;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Views {
	public class RankingTabView : TabView {
		private const float TEXT_SHADOW_OFFSET_Y = 4f;

		private BitmapFontDisplay mText_mc;
		private BitmapFontDisplay mTextShadow_mc;

		private MovieClip mStatusBar_mc;

		public RankingTabView ( MovieClip asset, int total, Action<TabView,int> callback ) : base ( asset, total, callback ) {

			this.Addheader();
			this.AddRankingText();
		}

		public override void Destroy () {
			// Both text layers are created together, so checking one covers both.
			if ( mText_mc != null ) {
				mText_mc.Destroy();
				mTextShadow_mc.Destroy();
				mText_mc       = null;
				mTextShadow_mc = null;
			}

			base.Destroy();
		}

		public void SetRanking ( int ranking ) {
			if ( mText_mc == null ) {
				return;
			}
			// A ranking of 0 or less shows "- R"; 12 shows "12R".
			var rank = ( ranking <= 0 ? "- " : ranking.ToString() ) + "R";

			mText_mc.String = rank;
			mTextShadow_mc.String = rank;
		}

		private void AddRankingText () {
			mTextShadow_mc = this.CreateBitmapFontDisplay ( NumberStyle.BLACK100, Align.LEFT, 42.0f, 245, 146);
			// Added first so the beige text added after it is drawn on top.
			this.addChild ( mTextShadow_mc );

			mText_mc = this.CreateBitmapFontDisplay ( NumberStyle.BEIGE100, Align.LEFT, 42.0f, 245, 142);
			this.addChild ( mText_mc );
		}

		private BitmapFontDisplay CreateBitmapFontDisplay ( NumberStyle style, Align align, float size, float x, float y) {
			var mc = BitmapFontDisplay.Create( LinkageSWF.MAIN_NUMBERS, style, align, 1.0f );
			mc.x = x;
			mc.y = y;
			mc.Size = size;

			return ( mc );
		}

		private void Addheader () {
			// Unlike the text layers, which go on this view, the status bar is added to mAsset_mc.
			mStatusBar_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "RankingTabStatusBar");
			mAsset_mc.addChild( mStatusBar_mc );
			mStatusBar_mc.x = 0f;
			mStatusBar_mc.y = 110f;
		}
	}
}
