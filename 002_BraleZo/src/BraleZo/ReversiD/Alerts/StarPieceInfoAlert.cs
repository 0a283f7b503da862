/*
 * Shows a dialog with the paid and free counts, each drawn as a number followed by "個". It has a
 * close button taken from the body's "close_btn" clip. Both text fields use the same right-aligned
 * format and sit at x 730, at y 375 and y 440.
 */
using UnityEngine;
using System;
using pumpkin.display;
using pumpkin.text;
using pumpkin.swf;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using pumpkin.swf;

namespace BraleZo.ReversiD.Alerts
{
	public class StarPieceInfoAlert : AbstractAlert
	{
		public StarPieceInfoAlert( int paid, int free, Action<IAlert, int> callback ) : base( callback )
		{
			InitBody( paid, free );
			Layout();
		}
		protected override MovieClip CreateBody ()
		{
			MovieClip mc = Linkage( "StarPieceInfoAlertView" );
			return ( MovieClip )mc.getChildByName<MovieClip>( "body_mc" );
		}
		private void InitBody( int paid, int free )
		{
			AddCloseButton( AlertButtonStyle.LIGHT_BROWN_2, AppDisplayObjectContainer.AsMovieClip( mBody_mc, "close_btn" ), false, CLOSE_LABEL );
			UnityTTFBitmapTextField paidPointText	= CreateTextField( paid + "個", 730, 375 );
			UnityTTFBitmapTextField freePointText	= CreateTextField( free + "個", 730, 440 );
			
			mBody_mc.addChild( paidPointText );
			mBody_mc.addChild( freePointText );
		}
		/// <summary>
		/// Builds one right-aligned, size-40 text field at the given position holding the given
		/// text.
		/// </summary>
		private UnityTTFBitmapTextField CreateTextField( string value, int toX, int toY )
		{
			TextFormat format	= null;
			format	= ReversidText.CreateFormat(
				ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_DARK, 40, TextFieldAlign.RIGHT, false, 1.2f );
			
			UnityTTFBitmapTextField txt = ReversidText.CreateField( format );
			txt.x = toX;
			txt.y = toY;
			txt.text = value;
			return txt;
		}
	}
}
