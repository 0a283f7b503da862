/*
 * Builds the premium gacha plate. The constructor stores the detail and bingo callbacks, then runs
 * AddChildren, InitPlate and Layout in that order. AddChildren loads the "GachaTopViewPremium"
 * clip and finds its container, banner base and footer clips. InitPlate fills those clips with the
 * draw buttons, the period text, the detail button, an optional free-draw balloon and the banners.
 * The banners set the banner base height, and that height moves the footer down. Destroy releases
 * every child it created and nulls the field, then hands off to the base class.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Views;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views.Gacha
{
	public class PremiumGachaPlateView : AbstractGachaPlateView
	{
		private System.Action mDetailCallback;
		private System.Action mSelectBingoCallback;
		private UIControls.UIShiftDownButton mDetailButton;
		private UIControls.UIButton mSelectBingoButton;
		private SlideBanner mSlideBanner_mc;
		private SlideBanner mBingoBanner_mc;

		private FreeRestBalloon mFreeBalloon_mc;

		protected pumpkin.display.MovieClip mContainer_mc;
		protected pumpkin.display.MovieClip mBannerBase_mc;
		protected pumpkin.display.MovieClip mFooter_mc;

		public PremiumGachaPlateView( ImmutableGachaModel gacha, Action<int> selectedCallback , Action detailCallback , Action selectBingoCallback ) : base( gacha , selectedCallback )
		{
			this.mDetailCallback = detailCallback;
			this.mSelectBingoCallback = selectBingoCallback;

			// AddChildren must run before InitPlate, because every InitPlate step reads
			// mContainer_mc, mBannerBase_mc or mFooter_mc, which AddChildren assigns.
			AddChildren();
			InitPlate();
			Layout();
		}

		public override void Destroy()
		{
			// Each child is destroyed and then nulled, so a second Destroy call skips the ones
			// already released.
			if ( mSlideBanner_mc != null )
			{
				mSlideBanner_mc.Destroy();
				mSlideBanner_mc = null;
			}

			if ( mBingoBanner_mc != null )
			{
				mBingoBanner_mc.Destroy();
				mBingoBanner_mc = null;
			}

			if ( mDetailButton != null )
			{
				mDetailButton.Destroy();
				mDetailButton = null;
			}

			if ( mSelectBingoButton != null )
			{
				mSelectBingoButton.Destroy();
				mSelectBingoButton = null;
			}

			RemoveBalloon();

			base.Destroy();
		}

		protected override void Layout()
		{
			base.Layout();
		}

		protected virtual void AddChildren()
		{
			AddAsset( Assets.LinkageSWF.CreateMovieClip( Assets.LinkageSWF.GACHA , "GachaTopViewPremium" ) );
			mContainer_mc 	= mAsset_mc.AsMovieClip( "container_mc" );
			mBannerBase_mc 	= mContainer_mc.AsMovieClip( "bannerBase_mc" );
			mFooter_mc 		= mContainer_mc.AsMovieClip( "footer_mc" );
		}

		private void InitPlate()
		{
			// 共通部品のセットアップ.
			InitFooterButtons();
			AddFooterMessage();
			InitFooterDetailButton();

			// フッター下の残り時間管理.
			CheckTimeToFree();

			// バナー部分のセットアップ.
			LoadSlideBanners();

			// This step must follow LoadSlideBanners, because it places the bingo banner just
			// below mSlideBanner_mc using that banner's y and Size.y.
			LoadBingoBannerIfExists();
		}

		protected virtual void InitFooterButtons()
		{
			var btn1 = mFooter_mc.AsMovieClip( "exec_1_btn" );
			var btn2 = mFooter_mc.AsMovieClip( "exec_2_btn" );

			// Button 1 runs a single draw and button 2 a ten draw, each priced from
			// GetRequiredStarPiece. Button 2's flag is set when the 11 draw is either free or on
			// sale.
			mButton_1 = InitButtonAt( btn1 , 1 , mGacha.GetRequiredStarPiece( 1 ) , mGacha.IsSalePriceNow_1 , available : true );
			mButton_2 = InitButtonAt( btn2 , 10 , mGacha.GetRequiredStarPiece( 10 ) , mGacha.IsFreeNow_11 || mGacha.IsSalePriceNow_11 , available : true );

			mButton_1.Enabled = ! mGacha.Disable_1;
			mButton_2.Enabled = ! mGacha.Disable_11;
			
			var baseMc1 = btn1.AsMovieClip( "base_mc" );
			// The single-draw base shows frame 2 during a sale and frame 1 otherwise.
			baseMc1.gotoAndStop( mGacha.IsSalePriceNow_1 ? 2 : 1 );	// セール時は2
			var baseMc2 = btn2.AsMovieClip( "base_mc" );
			
			// The ten-draw button may have no base_mc, and then its frame is left unchanged.
			if ( baseMc2 != null )
			{
				// Frames are chosen in this order, free first, then sale, then normal, each with
				// or without IsSConfirm. Free gives 4 or 2, sale gives 6 or 5, and normal gives 3
				// or 1.
				if ( mGacha.IsFreeNow_11 )
				{
					baseMc2.gotoAndStop( mGacha.IsSConfirm ? 4 : 2 );
				}
				else if ( mGacha.IsSalePriceNow_11 )
				{
					baseMc2.gotoAndStop( mGacha.IsSConfirm ? 6 : 5 );
					// SaleCount_11 maps to sale_num frames 1 to 10. For example, 3 shows frame 4,
					// 12 is clamped to 9 and shows frame 10, and -1 is clamped to 0 and shows
					// frame 1.
					int stage = Mathf.Clamp( mGacha.SaleCount_11 , 0 , 9 );
					var saleNum = baseMc2.AsMovieClip( "sale_num" );
					saleNum.gotoAndStop( stage + 1 );
				}
				else
				{
					baseMc2.gotoAndStop( mGacha.IsSConfirm ? 3 : 1 );
				}
			}
		}

		private void AddFooterMessage()
		{
			var format = ReversidText.CreateFormat( ReversidText.FONT_GOTHIC , ColorUtils.HexToColor( 0xF5D289 ) , 30 , pumpkin.text.TextFieldAlign.LEFT , false , 1.2f );

			var field = ReversidText.CreateField( format );

			mFooter_mc.addChild( field );

			// The text is built from the gacha's ToTime and placed at (35, 33) inside the footer.
			field.text 		= ReversiD.Utils.DateTimeUtils.CreateDurationText( mGacha.ToTime , "開催期間" );
			field.x 		= 35;
			field.y 		= 33;
		}

		private void InitFooterDetailButton()
		{
			var asset = mFooter_mc.AsMovieClip( "detail_btn" );

			// Removing and re-adding detail_btn moves it to the top of the footer's display list,
			// above the text field added just before.
			mFooter_mc.removeChild( asset );
			mFooter_mc.addChild( asset );

			mDetailButton = new UIControls.UIShiftDownButton( asset , ( sender ) =>
			{
				mDetailCallback();
			});
		}

		private void LoadSlideBanners()
		{
			// The banner area is 985 by 570. The base is set to 570 high and the footer starts
			// right below it, at bannerBase.y + 570.
			Vector2 size = new Vector2( 985 , 570 );
			mBannerBase_mc.height = size.y;
			mFooter_mc.y = mBannerBase_mc.y + mBannerBase_mc.height;

			if ( mGacha.BannerURLs != null )
			{
				mSlideBanner_mc = new SlideBanner( mGacha.BannerURLs , size );
				mSlideBanner_mc.x = 15;
				mSlideBanner_mc.y = mBannerBase_mc.y;
				// Load is given half the banner size, which here is (492.5, 285).
				mSlideBanner_mc.Load( size.x * 0.5f , size.y * 0.5f );
				mContainer_mc.addChild( mSlideBanner_mc );
			}
			else
			{
				// When there are no banner URLs, only an error is logged and no slide banner is
				// created.
				Debug.LogError( "Banner設定が不正です。" );
			}
		}

		private void LoadBingoBannerIfExists()
		{
			// The bingo banner is added only when both Bingo and its Banner1URL are present. It is
			// a one-URL SlideBanner, so it shows a single 985 by 178 image.
			if ( mGacha.Bingo != null && mGacha.Bingo.Banner1URL != null )
			{
				var urls = new System.Collections.Generic.List<string>();
				urls.Add( mGacha.Bingo.Banner1URL );

				var size = new Vector2( 985 , 178 );
				mBingoBanner_mc = new SlideBanner( urls , size );
				mBingoBanner_mc.x = 15;
				mBingoBanner_mc.y = mSlideBanner_mc.y + mSlideBanner_mc.Size.y;
				mBingoBanner_mc.Load( size.x * 0.5f , size.y * 0.5f );
				mContainer_mc.addChild( mBingoBanner_mc );

				// The base grows from 570 to 748, and the footer moves down to bannerBase.y + 748.
				mBannerBase_mc.height += size.y;
				mFooter_mc.y = mBannerBase_mc.y + mBannerBase_mc.height;

				// Tapping the whole bingo banner calls the bingo callback. The null check lets the
				// callback be omitted.
				mSelectBingoButton = new UIControls.UIButton( mBingoBanner_mc , ( sender ) =>
				{
					if ( mSelectBingoCallback != null )
					{
						mSelectBingoCallback();
					}
				});
			}
		}

		private void CheckTimeToFree()
		{
			// The balloon is shown only while the 11 draw is conditionally free and there is time
			// left. It is placed at (755, 275) in footer coordinates.
			if ( mGacha.IsConditionallyFree_11 && mGacha.TimeToFree_11 > 0 )
			{
				mFreeBalloon_mc = new FreeRestBalloon( mGacha.TimeToFree_11 );
				mFreeBalloon_mc.x = 755;
				mFreeBalloon_mc.y = 275;

				mFooter_mc.addChild( mFreeBalloon_mc );
			}
		}

		private void RemoveBalloon()
		{
			if (mFreeBalloon_mc != null)
			{
				mFreeBalloon_mc.Destroy();
				mFreeBalloon_mc = null;
			}
		}
	}
}
