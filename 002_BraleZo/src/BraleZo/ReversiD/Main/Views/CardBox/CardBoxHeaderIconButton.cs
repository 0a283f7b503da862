/*
 * Header button that adds a text label to a SWF asset and forwards taps to the given callback,
 * passing itself. Labels are pooled in a static queue shared by every instance: construction takes
 * one from the queue or builds a new one, and Destroy puts it back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.text;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.UIControls;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
	public class CardBoxHeaderIconButton : AppDisplayObjectContainer
	{
		private static Queue<DropshadowTextView> mLabelCahcedQueue = new Queue<DropshadowTextView>();

		DropshadowTextView mLabel_mc;

		UIButton mButton;

		public CardBoxHeaderIconButton(MovieClip asset, Action<CardBoxHeaderIconButton> callback) : base(asset)
		{
			AddChildren();
			InitButton(callback);
		}

		private static DropshadowTextView GetLabel()
		{
			// A new label is enqueued and then dequeued at once, so an empty pool and a filled one
			// share the same return path.
			if (mLabelCahcedQueue.Count == 0)
			{
				TextFormat format = new TextFormat();
				format.size = 34;
				format.color = ReversidText.COLOR_GRAY_LIGHT;
				format.font = ReversidText.FONT_MINCYO;
				// The label height is three times the 34 font size, giving 102 units.
				DropshadowTextView label = new DropshadowTextView(format, 180f, format.size * 3, 0f, 4f);
				label.x = 55f;
				label.y = 4f;

				mLabelCahcedQueue.Enqueue(label);
			}

			return mLabelCahcedQueue.Dequeue();
		}

		public override void Destroy()
		{
			mButton.Destroy();

			// A reused label keeps its last text until Text is set again.
			mLabelCahcedQueue.Enqueue(mLabel_mc);

			base.Destroy();
		}

		public string Text
		{
			get { return mLabel_mc.Text; }
			set { mLabel_mc.Text = value; }
		}

		void AddChildren()
		{
			AddLabel();
		}

		void AddLabel()
		{
			mLabel_mc = GetLabel();
			mAsset_mc.addChild(mLabel_mc);
		}

		void InitButton(Action<CardBoxHeaderIconButton> callback)
		{
			mButton = new UIButton(this, (UIButton sender) =>
			{
				callback(this);
			});
		}
	}
}
