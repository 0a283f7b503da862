/*
 * Shows a title and a word-wrapped message as two horizontally centered text fields stacked inside
 * the view's asset clip. The constructor stores the width and both strings, and then builds the
 * children before calling Layout.
 */
using pumpkin.display;
using pumpkin.events;

using UnityEngine;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Gacha
{
	public class GachaMaintenanceView : AppDisplayObjectContainer
	{

		private float	mMaxWidth;
		private string	mTitle;
		private string	mMessage;

		public GachaMaintenanceView( float maxWidth, string title, string message  )
		{

			mMaxWidth	= maxWidth;
			mTitle		= title;
			mMessage	= message;

			this.AddChildren();
			this.Layout();

		}

		public override void Destroy()
		{
			base.Destroy();
		}

		protected override void Layout()
		{
			base.Layout();
		}

		private void AddChildren()
		{

			// The asset goes in first because AddTitle and AddMessage both add their fields to
			// mAsset_mc.
			AddAsset();
			AddTitle();
			AddMessage();

		}//AddChildren

		private void AddTitle()
		{
			var format = ReversidText.CreateFormat( ReversidText.FONT_MINCYO,
														ColorUtils.HexToColor(0xF7E9BA),
														36,
														pumpkin.text.TextFieldAlign.CENTER,
														false,
														1.2f) ;
			var text = ReversidText.CreateField(format);
			text.width	= mMaxWidth;
			// Moving the field left by half its width centers it on the asset's origin. For
			// example, a width of 600 gives x = -300.
			text.x 		= -mMaxWidth * 0.5f;
			text.y		= 0;
			mAsset_mc.addChild(text);

			text.text	= mTitle;


		}//AddTitle

		private void AddMessage()
		{

			var format = ReversidText.CreateFormat( ReversidText.FONT_MINCYO,
														ColorUtils.HexToColor(0xF7E9BA),
														32,
														pumpkin.text.TextFieldAlign.CENTER,
														true,
														1.8f) ;
			var text = ReversidText.CreateField(format);
			text.width	= mMaxWidth;
			// The height is set to the full stage height so that long wrapped messages have room
			// below the title.
			text.height	= LayoutUtils.STAGE_H;
			text.x 		= -mMaxWidth * 0.5f;
			text.y		= 75;

			mAsset_mc.addChild(text);

			text.text	= mMessage;
		}//AddMessage







	}//GachaMaintenanceView
}//namespace
