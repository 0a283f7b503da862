/*
 * Builds a navigation-bar label that pairs right-aligned bitmap text with an icon, plus three
 * variants that differ in icon, icon scale and text style. The base constructor adds nothing. Each
 * variant calls AddAsset before AddIcon and AddTextField, since both attach to mAsset_mc, and the
 * text field must exist before Text is set. The icon stays hidden until the first Text assignment,
 * which also positions it.
 */
using UnityEngine;
using pumpkin.display;
using pumpkin.text;

using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Views
{

	/// <summary>
	/// ナビゲーションバー右に表示されているアイコン付きラベル
	/// </summary>
	public class NavigationBarRightLabel : AppDisplayObjectContainer
	{

		private BitmapText		mText_mc;
		private MovieClip		mIcon_mc;
		private string			mText;

		/// <summary>
		/// ナビゲーションバー右に表示されているアイコン付きラベル
		/// </summary>
		public NavigationBarRightLabel()
		{
		}


		public string Text
		{
			get{ return mText; }
			set{

				// Setting the text shows the icon and places it left of the right-aligned text
				// with a 20-unit gap. For example, a text width of 120 and an icon width of 40
				// give x = -180.
				mText				= value;
				mText_mc.Text		= mText;

				if( mIcon_mc != null){
					mIcon_mc.visible	= true;
					mIcon_mc.x			= -mText_mc.width - mIcon_mc.width - 20;
				}

			}
		}

		protected override void AddAsset( MovieClip asset = null )
		{
			base.AddAsset( asset );
			// Fixes the label's origin at x 999, y 20. The text is right-aligned, so longer values
			// grow leftward from that point.
			this.mAsset_mc.x	= 999;
			this.mAsset_mc.y	= 20;
		}

		protected void AddIcon( MovieClip icon, float scale = 1f)
		{
			mIcon_mc		= icon;
			mIcon_mc.visible= false;
			this.Scale(	mIcon_mc, scale);
			mAsset_mc.addChild( mIcon_mc );
		}

		protected void AddTextField( BitmapTextType type )
		{
			mText_mc					= new BitmapText( type, TextAlignment.Right, TextBaseline.TOP );

			mText_mc.y				= 10;

			mText_mc.FontSize(48, 100);
			mText_mc.ShadowOffset	= 10;
			mAsset_mc.addChild(mText_mc);
		}

	}//NavigationBarRightLabel

	public class NavigationBarRightLabelCard : NavigationBarRightLabel
	{

		public NavigationBarRightLabelCard() :base()
		{

			AddAsset();

			// Only the card icon is shrunk, to 0.75. The friend and gold icons keep the default
			// scale of 1.
			AddIcon( LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "NavigationBarCard") , 0.75f );
			AddTextField( BitmapTextType.BROWN_3 );
		}

		public void SetText( int total, int maxBoxSlot )
		{
			// Shown as current over capacity. For example, 12 and 50 display as "12/50".
			this.Text = total + "/" + maxBoxSlot;
		}

	}//NavigationBarRightLabelCard


	public class NavigationBarRightLabelFriend : NavigationBarRightLabel
	{

		public NavigationBarRightLabelFriend() :base()
		{

			AddAsset();

			AddIcon( LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "NavigationBarFriend")  );
			AddTextField( BitmapTextType.SILVER );
		}


	}//NavigationBarRightLabelFriend

	public class NavigationBarRightLabelGold : NavigationBarRightLabel
	{

		public NavigationBarRightLabelGold() :base()
		{

			AddAsset();

			AddIcon( LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "NavigationBarGold") );
			AddTextField( BitmapTextType.GOLD );

		}




	}//NavigationBarRightLabelGold




}//namespace
