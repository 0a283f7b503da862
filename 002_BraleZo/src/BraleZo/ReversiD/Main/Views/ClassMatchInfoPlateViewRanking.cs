/*
 * Lays out the ranking-mode plate. After the base constructor has picked colours, it finds the two
 * centre placeholders and builds the shared base children. It then adds a centred row of rank
 * icon, rank number and "R", a centred row of points and the promotion text, and the best-class
 * block. Both rows are centred within a band 920 wide starting at x=67.
 */
using System;
using pumpkin.display;
using pumpkin.text;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;


namespace BraleZo.ReversiD.Main.Views
{
	
	public class ClassMatchInfoPlateViewRanking : ClassMatchInfoPlateViewBase
	{
		// ランキング
		private MovieClip mCenterViewRankingTop_mc;
		private MovieClip mCenterViewRankingBottom_mc;
		
		public ClassMatchInfoPlateViewRanking(MovieClip asset, ImmutableClassMatchStatusModel statusModel) : base(asset, statusModel)
		{
			mCenterViewRankingTop_mc    = AsMovieClip(mAsset_mc, "center_view_ranking_top_mc");
			mCenterViewRankingBottom_mc = AsMovieClip(mAsset_mc, "center_view_ranking_bottom_mc");
			
			// The centre clips must be looked up before AddChildren, because the overridden
			// AddChildren reads them.
			AddChildren();
			Layout();
		}

		protected override void AddChildren()
		{
			base.AddChildren();
			
			AddCenterViewRankingTop();
			AddCenterViewRankingBottom();
			AddLastHighestClassInforView();
		}
		
		protected override void Layout()
		{
			base.Layout();
		}
		
		private void AddCenterViewRankingTop()
		{
			// 自分ランク
			BitmapFontDisplay rankText = SetBitmapText(mCenterViewRankingTop_mc, "ranking_plate_rank_num", mNowClassPointStyle, 105, mStatusModel.ClassRank.ToString(), Align.LEFT);
		
			// R
			BitmapFontDisplay rankLabel = BitmapFontDisplay.Create( LinkageSWF.MAIN_NUMBERS, mNowClassPointStyle, Align.LEFT);
			rankLabel.Size = 87.75f;
			rankLabel.String = "R";

			// アイコン
			MovieClip rankIconMC = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON,"Icon_ClassRanking");
			// Ranks above 101 all use frame 101 of the ranking icon; for example rank 250 shows
			// frame 101 while rank 5 shows frame 5.
			int classIndex = mStatusModel.ClassRank > 101 ? 101 : mStatusModel.ClassRank;
			rankIconMC.y = 16;
			rankIconMC.gotoAndStop(classIndex);

			// レイアウト
			rankText.x = rankIconMC.x + rankIconMC.width + 20;
			rankText.y = -3.5f;

			rankLabel.x = rankText.x + rankText.width;
			rankLabel.y = 10;

			MovieClip rankContainer = new MovieClip();
			rankContainer.addChild(rankIconMC);
			rankContainer.addChild(rankText);
			rankContainer.addChild(rankLabel);
			// This centres the row inside the band. For example, a container 300 wide gets x = 67
			// + (920 - 300) * 0.5 = 377.
			rankContainer.x = 67f + (920.0f-rankContainer.width)*0.5f;
			rankContainer.y = 200;
			mAsset_mc.addChild(rankContainer);
		}
		
		private void AddCenterViewRankingBottom()
		{
			// 点数
			BitmapFontDisplay score = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CLASS_DIAMOND100i);
			score.Size = 55.0f;
			score.String = mStatusModel.ClassPoint.ToString();
			score.Align = Align.LEFT;
		
			score.x = 0;
			score.y = 0;
		
			// 「pt」
			MovieClip point = AsMovieClip( mCenterViewRankingBottom_mc
									    , "ranking_under_pt" );
			point.x = score.x+score.width+5;
			point.y = score.y;
			// The "pt" clip takes the darker text colour of the current class category.
			point.colorTransform = mTextColorDark;
												 
			// 昇格まで
			MovieClip boundaryView = AsMovieClip( mCenterViewRankingBottom_mc
											    , "ranking_plate_under_text");
			boundaryView.x = point.x + point.width + 76;
			boundaryView.y = point.y + 15;

			// レイアウト
			float x = 67;
			float w = 920;
		
			MovieClip container = new MovieClip();
			container.addChild(score);
			container.addChild(point);
			container.addChild(boundaryView);
		
			container.x = x + (w - container.width) * 0.5f;
			// Only the horizontal position is centred; the vertical position comes from the bottom
			// placeholder.
			container.y = mCenterViewRankingBottom_mc.y;
			
			mAsset_mc.addChild(container);
		}
		
		private void AddLastHighestClassInforView()
        {
            MovieClip classBestLabel = AsMovieClip(mAsset_mc, "ranking_best_label_mc");
            AddLastHighestClassInformation(classBestLabel);
		}
	}
}
