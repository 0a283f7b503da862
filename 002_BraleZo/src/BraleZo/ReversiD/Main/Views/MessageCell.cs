/*
 * Renders one received message as a table cell with a title, a received time, a body line and a
 * type icon, all laid out on the MENU clip named MessageCell. The constructor builds the children
 * once, and Update only rewrites the texts and the icon frame, so a cell can be reused for another
 * message. AddChildren and CreateAsset are virtual so a subclass can swap the artwork while
 * keeping this layout.
 */
using System;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Views
{
	public class MessageCell : AbstractCell 
	{
		public static readonly Rect  CELL_RECT;
		public static readonly Color TITLE_COLOR = ColorUtils.HexToColor(0xf7e9ba);
		public static readonly Color DATE_COLOR  = ColorUtils.HexToColor(0xcecabd);

		private UIButton      mButton;
		private DropshadowTextView     mTitle_mc;
		private DropshadowTextView      mDate_mc;
		private UnityTTFBitmapTextField mText_txt;
		private MovieClip             mType_mc;

		public ImmutableMessageModel      Message {get; private set;}

		/// <summary>
		/// Builds a throwaway cell with no callback just to measure it, so CELL_RECT holds the
		/// laid-out width and height before any real cell is shown; the probe is destroyed at once.
		/// </summary>
		static MessageCell()
		{
			MessageCell cell = new MessageCell(null);
			CELL_RECT = new Rect(0.0f, 0.0f, cell.width, cell.height);
			cell.Destroy();
		}

		public MessageCell(Action<ITableCell> selecteCallback) : base(selecteCallback)
		{
			AddChildren();
			Layout();
		}

		public override void Destroy()
		{
			Message = null;
			mButton.Destroy(); mButton = null;
			mTitle_mc.Destroy(); mTitle_mc = null;
            mDate_mc.Destroy();  mDate_mc = null;
            base.Destroy();
		}

		/// <summary>
		/// The message must not be null. ReceivedTime is a Unix time formatted by DateTimeUtils.
		/// The type clip shows frame 2 for INFO_INVITE and frame 1 for every other type.
		/// </summary>
		public virtual void Update(ImmutableMessageModel message)
		{
			Message = message;

			mTitle_mc.Text = Message.Title;

            mDate_mc.Text  = DateTimeUtils.Format24ShortFromUnixTime(Message.ReceivedTime, true);

			mText_txt.text = Message.Text;

			var isInvite = (message.MessageType == AppMessageType.INFO_INVITE);
			mType_mc.gotoAndStop(isInvite ? 2 : 1);
		}

		protected virtual MovieClip CreateAsset()
		{
			return LinkageSWF.CreateMovieClip(LinkageSWF.MENU, "MessageCell");
		}

		protected virtual void AddChildren ()
		{
			AddAsset(CreateAsset());
			AddTitle();
			AddDate();
			AddText();
			mType_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "type_mc");
			// The button covers the whole asset and reports this cell through SelectPositive.
			mButton = new UIButton(mAsset_mc, sender => SelectPositive());
		}

		private void AddTitle()
		{
			TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, TITLE_COLOR, 36, TextFieldAlign.LEFT, false, 1.2f);
			mTitle_mc = new DropshadowTextView(format, 400.0f, 50.0f, 0.0f, 2.0f);
			mAsset_mc.addChild(mTitle_mc);
			mTitle_mc.x = 175.0f;
			mTitle_mc.y = 28.0f;
		}

		private void AddDate()
		{
			TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_NUMBER, DATE_COLOR, 36, TextFieldAlign.RIGHT, false, 1.2f);
			mDate_mc = new DropshadowTextView(format, 350.0f, 50.0f, 0.0f, 3.0f);
			mAsset_mc.addChild(mDate_mc);
			mDate_mc.x = 580.0f;
			mDate_mc.y =  25.0f;
		}

		private void AddText()
		{
			var format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_LIGHT, 36, TextFieldAlign.LEFT, false, 1.2f);
			mText_txt = ReversidText.CreateField(format);
			mText_txt.width = 720.0f;
			mText_txt.height = 50.0f;
			mText_txt.x = 175.0f;
			mText_txt.y = 90.0f;
			mAsset_mc.addChild(mText_txt);
		}
	}
}
