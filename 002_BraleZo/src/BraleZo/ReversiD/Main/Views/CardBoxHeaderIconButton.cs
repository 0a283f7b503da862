/*
 * Makes a clickable header button from a clip that has an optional icon and a drop-shadowed text
 * label. Labels come from a static queue that every instance shares: one is taken or created when
 * the button is built and put back in Destroy. Highlight switches the icon frame and the label
 * color, and ButtonWidth estimates width from the text so the header can line buttons up.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.text;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{	
	public class CardBoxHeaderIconButton : AppDisplayObjectContainer
	{
		private static Queue<DropshadowTextView> mLabelCahcedQueue = new Queue<DropshadowTextView>();
		private UIButton mButton;
		private DropshadowTextView mLabel_mc;
		private MovieClip mIcon_mc;

		// Constructor

		public CardBoxHeaderIconButton(MovieClip asset, Action<CardBoxHeaderIconButton> callback) : base(asset)
		{
			AddChildren();
			InitButton(callback);
		}


		// Configuration

		private static DropshadowTextView GetLabel()
		{
			// Creates a new label only when no label is waiting in the queue; otherwise it reuses
			// one that an earlier instance returned.
			if(mLabelCahcedQueue.Count == 0)
			{
				var format = new TextFormat();
				format.size = 34;
				format.color = ReversidText.COLOR_GRAY_LIGHT;
				format.font = ReversidText.FONT_MINCYO;
				var view = new DropshadowTextView(format, 500, format.size * 3, 0, 4);
				view.x = 55;
				view.y = 4; 
                mLabelCahcedQueue.Enqueue(view);
			}

            var obj = mLabelCahcedQueue.Dequeue();
            // Resets the color because a reused label may still be yellow from Highlight.
            obj.Label.textFormat.color = ReversidText.COLOR_GRAY_LIGHT;
            return obj;
        }

		// Templates

		public string Text
		{
			set { mLabel_mc.Text = value; }
			get { return mLabel_mc.Text; }
		}

		// Computed Properties

		public float ButtonWidth
		{
			get 
			{
				// Estimates width by treating every character as format.size wide, adding a gap of
				// at least 1.2 between characters and the label's x offset; with size 34 and 3
				// characters this gives 55 + 102 + 2.4 = 159.4. Empty text gives 55 - 1.2 = 53.8.
				TextFormat format = mLabel_mc.Label.textFormat;
				int wordCount = Text.Length;
				float textWidth = format.size * wordCount;
				float spacing = Mathf.Max(format.letterSpacing, 1.2f);
				float result = mLabel_mc.x + textWidth + (spacing * (wordCount - 1));
				return result;
			}
		}

		// inherits  

		public override void Destroy()
		{
			mButton.Destroy();
			mLabelCahcedQueue.Enqueue(mLabel_mc);
			
			base.Destroy();
		}

		// public
		
		public void Highlight(bool isHighlight)
		{
			// Frame 2 of the icon shows the highlighted state and frame 1 the normal one; buttons
			// without an icon only change the label color.
			if(mIcon_mc != null) mIcon_mc.gotoAndStop(!isHighlight ? 1 : 2);
			var format = mLabel_mc.Label.textFormat;
			format.color = !isHighlight ? ReversidText.COLOR_GRAY_LIGHT : ReversidText.COLOR_YELLOW_BASIC;
			mLabel_mc.Label.textFormat = format;
		}
		

		// private
		
		private void AddChildren()
		{
			mIcon_mc = AsMovieClip(mAsset_mc, "icon_mc");
			if(mIcon_mc != null) mIcon_mc.stop();
			AddLabel();
		}

		private void AddLabel()
		{
			mLabel_mc = GetLabel();
			mAsset_mc.addChild(mLabel_mc);
		}

		private void InitButton(Action<CardBoxHeaderIconButton> callback)
		{
			// The whole container is the hit target, and the callback receives this button rather
			// than the inner UIButton.
			mButton = new UIButton(this, delegate(UIButton sender) {
				callback(this);
			});
		}
	}
}
