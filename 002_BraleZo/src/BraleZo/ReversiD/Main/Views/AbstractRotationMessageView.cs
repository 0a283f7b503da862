/*
 * Shows a single text line inside a banner asset that can cycle through several messages.
 * Subclasses decide what the current message is and whether more than one exists; this class
 * handles the text field, its colour and the slide-and-fade swap between messages. Call
 * AddChildren to create the text field before Update, SetMessagePosition or the rotation methods,
 * since those need it to exist. Auto rotation repeats the animated swap through a TimmingSync task
 * until Destroy stops it and returns the text field to TTFCache.
 */
using UnityEngine;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Views
{
	public abstract class AbstractRotationMessageView : AppDisplayObjectContainer
	{
		public const float MAX_MESSAGE_WIDTH = 966;
		protected Color mMessageDefaultColor = ColorUtils.HexToColor(0xFFFFDC);
		protected float mMessageX = 30;
		protected Color mCurrentMessageColor;
		protected float mMaxMessageWidth;
		protected float mMessageY;
		protected UnityTTFBitmapTextField mMessage_txt;
		
		/// <summary>
		/// Reset to 0 by Update and StartAutoRotation; this class never advances it.
		/// </summary>
		protected int mCurrentMessageIndex;
		private TimmingSync mAutoRotationMessageTask;

	    public AbstractRotationMessageView(MovieClip asset = null, float maxMessageWidth = MAX_MESSAGE_WIDTH) : base(asset)
	    {
	        mMaxMessageWidth = maxMessageWidth;
	    }
	
		public bool UseHtmlText
		{
	        get; set;
	    }
	    
		public override void Destroy()
		{
			StopRotationMessage();
			RemoveMessage();
			base.Destroy();
		}

		public void SetMessagePosition(float x, float y)
		{
			mMessageX = x;
			mMessageY = y;
			mMessage_txt.x = x;
			mMessage_txt.y = y;
		}
		
		public void StartAutoRotation()
		{
			if (ExistMultiMessages())
			{
				// Shows the first message without animation, then lets the timed task animate the
				// later swaps.
				mCurrentMessageIndex = 0;
				RotateMessage (false);
				StartTimmingSync();
			}
		}
		
		public void AnimateNextMessage()
		{
			if (ExistMultiMessages())
			{
				RotateMessage(true);
			}
		}
		
		protected abstract string GetCurrentMessage();
		
		protected abstract bool ExistMultiMessages();

        protected virtual void AddChildren()
        {
			AddMessage();
		}
			
		protected void Update()
		{
			mCurrentMessageIndex = 0;
			// Restores the default colour each time, so any colour change stays in effect only
			// until the next Update.
			mCurrentMessageColor = mMessageDefaultColor;
			SetMessage(GetCurrentMessage(), false);
		}
		
		private void SetMessageColor()
		{
			if (mMessage_txt == null) { return; }
			// The format is read, changed and assigned back so the text field picks up the new
			// colour.
			TextFormat tf = mMessage_txt.textFormat;
			tf.color = mCurrentMessageColor;
			mMessage_txt.textFormat = tf;
		}

		private void AddMessage()
		{
			// The guard keeps a repeated AddChildren from creating a second text field.
			if (mMessage_txt != null) { return; }
			TextFormat messageFormat = ReversidText.CreateFormat(
				ReversidText.FONT_GOTHIC, mMessageDefaultColor, 30, TextFieldAlign.LEFT, false);
			// The field is taken from TTFCache, and RemoveMessage hands it back there, so this
			// view does not keep it after Destroy.
			mMessage_txt = TTFCache.Get(TTFCacheKey.BASIC_BANNER_CELL_MESSAGE, messageFormat);
			mMessage_txt.width = mMaxMessageWidth;
			mMessage_txt.x = mMessageX;
			mMessage_txt.y = mMessageY;
			mAsset_mc.addChild(mMessage_txt);
		}

		private void RemoveMessage()
		{
			if (mMessage_txt != null)
			{
				TTFCache.Cache(mMessage_txt);
				mMessage_txt = null;
			}
		}

		private void SetMessage(string newMessage, bool animating = false)
		{
			if (mMessage_txt == null) { return; }
			// Cancelling running tweens first keeps an earlier swap from moving or fading the
			// field after the new text is set.
			RemoveTweens(mMessage_txt);

			// Animates only when the text actually changes; otherwise it snaps alpha and x back to
			// their resting values.
			if (animating && newMessage != mMessage_txt.text)
			{
				AnimateMessage(newMessage);
			}
			else
			{
				mMessage_txt.alpha = 1;
				mMessage_txt.x = mMessageX;
				SetMessageText(newMessage);
			}
		}
		
		private void AnimateMessage(string newMessage)
		{
			FadeOut(mMessage_txt, 0.1f, 0, false, "linear");
			// Slides 60 to the right while fading out, then jumps to x = -5 and slides back to
			// mMessageX while fading in with the new text; with mMessageX 30 the field goes 30,
			// 90, -5, 30.
			MoveTo(mMessage_txt, mMessageX + 60, mMessage_txt.y, .3f, 0, false,
				"easeOutExpo").OnComplete(() =>
			{ 
				mMessage_txt.x = -5;
				SetMessageText(newMessage);
				FadeIn(mMessage_txt, 0.1f, 0, false, "linear");
				MoveTo(mMessage_txt, mMessageX, mMessage_txt.y, 0.3f, 0, false, "easeOutExpo");
			});
		}
		
		private void SetMessageText(string text)
		{
			  SetMessageColor();

			if(UseHtmlText)
			{
				HtmlUtils.SetHtmlText(mMessage_txt, text);
			}
			else
			{
				mMessage_txt.text = text;
			}
		}
		
		private void RotateMessage(bool animating)
		{
			SetMessage(GetCurrentMessage(), animating);
		}
		
		private void StartTimmingSync()
		{
			// The task object is reused on later calls; each tick swaps to the current message
			// with animation.
			if (mAutoRotationMessageTask == null) { mAutoRotationMessageTask = new TimmingSync(); }
			mAutoRotationMessageTask.Start(3, () => { RotateMessage(true); });
		}
		
		private void StopRotationMessage()
		{
			if (mAutoRotationMessageTask != null) { mAutoRotationMessageTask.Stop(); }
		}
	}
}
