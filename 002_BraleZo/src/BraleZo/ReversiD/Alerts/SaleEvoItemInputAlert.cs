/*
 * Builds a sell dialog for an evo item: a title, the item name as the message, a gold icon with
 * the price beside it, a count input and Sell/Close buttons. The constructor stores the name,
 * price and starting count, builds every child in InitBody and then calls Layout. AlignAssets
 * positions the pieces, and the width of the price text decides where the icon row sits. Count
 * reads and writes the live input view, so it reflects what the user has typed. Destroy releases
 * that view before the base alert.
 */
using UnityEngine;
using System;
using pumpkin.swf;
using pumpkin.display;
using pumpkin.text;

using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Alerts
{
	/*
	EvoItem.Sale
	 */
	public class SaleEvoItemInputAlert : AbstractAlert
	{
		/// <summary>
		/// Passed to InputNumberView as its digit count, so the count input is two digits wide.
		/// </summary>
		private const int MAX_DIGITS = 2;
		public SaleEvoItemInputAlert( string evoItemName, long price, int count, Action<IAlert, int> callback ) : base( callback )
		{
			mEvoItemName = evoItemName;
			mPrice = price;
			mCount = count;

			InitBody();
			Layout();
		}
		/// <summary>
		/// Reads straight from the input view, so the value is the user's current entry. After
		/// Destroy the view is null and this property must not be used.
		/// </summary>
		public int Count
		{
			get
			{
				return mInput_mc.Number;
			}
			set
			{
				mInput_mc.Number = value;
			}
		}
		public override void Destroy ()
		{
			// The null check lets Destroy run more than once without touching the released view.
			if( mInput_mc != null )
			{
				mInput_mc.Destroy();
				mInput_mc = null;
			}
			base.Destroy ();
		}
		protected override global::pumpkin.display.MovieClip CreateBody ()
		{
			MovieClip mc = Linkage( "AlertView" );
			return ( MovieClip )mc.getChildByName<MovieClip>( "body_mc" );
		}
		protected override void AlignAssets ()
		{
			AlignForDefaultAlert( 65, 50 );
			
			// The row width is the icon plus 32 units per price character. For example, price 1500
			// has 4 characters, giving the icon width + 128.
			float iconWidth		= mIcon_mc.width + 32 * mPrice_txt.text.Length;
			// Centres the icon-and-price row inside the left 65% of the inner area.
			mIcon_mc.x			= InnerLeft + ( InnerWidth * 0.65f - iconWidth  ) * 0.5f;
			mIcon_mc.y			= ( float )mMessage_mc.y + mMessage_mc.TextHeight + 60;
			
			mCountInput_mc.x	= 500;
			// Centres the count input vertically on the icon row.
			mCountInput_mc.y	= mIcon_mc.y + ( ( mIcon_mc.height - mCountInput_mc.height ) * 0.5f );
			
			mHLine_2_mc.y		= mCountInput_mc.y + mCountInput_mc.height + 70;
			AlignFooter( mHLine_2_mc );
		}
		
		private string mEvoItemName; // for CostumeEvoItem
		private long mPrice;
		private int mCount;
		/// [icon_btn]			<gold s>
		private UnityTTFBitmapTextField mPrice_txt;
		private MovieClip mIcon_mc;
		/// [count_input_mc]	<count input view>
		private MovieClip mCountInput_mc;
		/// [input_mc]			<input number>
		private InputNumberView mInput_mc;
		
		private void InitBody()
		{
			InitLines();
			
			string title 	= AlertDefinition.EnumToTitle( AlertDefinition.Title.SALE_EVO_ITEM );
			
			AddTitle( title, 53 );
			AddMessage( HtmlUtils.CardName( mEvoItemName ), 305 );

			AddIconAndPrice();
			AddCountInput();
			
			string ok		= AlertDefinition.EnumToLabel( AlertDefinition.Label.SELL );
			string cancel	= AlertDefinition.EnumToLabel( AlertDefinition.Label.CLOSE );
			Add2ColumnButtons( ok, cancel );
			
			// This step needs the buttons, so it must come after Add2ColumnButtons. The starting
			// count is written only once the field is set up.
			SetUpInputField( mInput_mc, mButtons[ 1 ], 1, null );
			mInput_mc.Number = mCount;
		}
		
		private void AddIconAndPrice()
		{
			mIcon_mc = IconFactory.Gold_S( 55f );
			
			TextFormat format	= ReversidText.CreateFormat(
				ReversidText.FONT_GOTHIC, ReversidText.COLOR_GOLD_DARK, 48, TextFieldAlign.LEFT, false, 1.2f );
			
			mPrice_txt = ReversidText.CreateField( format );
			// The price's character count here also drives the row width in AlignAssets.
			mPrice_txt.text	= mPrice + "";
			// The text is a child of the icon, so it sits 10 units right of the icon and moves
			// with it.
			mPrice_txt.x	= mIcon_mc.width + 10;
			mPrice_txt.y	= 4;
			
			mIcon_mc.addChild( mPrice_txt );
			mBody_mc.addChild( mIcon_mc );
		}
		
		private void AddCountInput()
		{
			mCountInput_mc = LinkageSWF.CreateMovieClip( LinkageSWF.EMBED_ALERT, "CountInputView" );
			mBody_mc.addChild( mCountInput_mc );
			// Wraps the "input_mc" clip inside the loaded CountInputView, limited to MAX_DIGITS
			// digits.
			mInput_mc		= new InputNumberView( AppDisplayObjectContainer.AsMovieClip( mCountInput_mc, "input_mc" ), 42, MAX_DIGITS );
			mCountInput_mc.addChild( mInput_mc );
		}
	}
}
