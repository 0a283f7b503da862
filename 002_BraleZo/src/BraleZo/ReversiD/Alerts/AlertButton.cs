/*
 * Button for alert footers. It builds a style-specific clip unless an asset is passed, draws the
 * label twice (a black shadow under lighter text) and wraps everything in a UIShiftDownButton that
 * reports the button's index to the callback. Enabled forwards to that inner button and reads
 * false once it is gone, and negative buttons get a different click sound.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Alerts
{

	/**
	 * アラートで使われるボタン
	 */
	public class AlertButton : AppDisplayObjectContainer
	{
		public static readonly Color LABEL_COLOR = new Color (197.0f / 255.0f, 181.0f / 255.0f, 147.0f / 255.0f, 1);

		private Action<AlertButton, int> mCallback;
		private AlertButtonStyle mStyle;
		private AlertButtonLabel mLabel_mc;
		private AlertButtonLabel mShadow_mc;

		/// <summary>
		/// Index is set first because the press handler built in AddChildren reads it; a passed
		/// asset must be added before AddChildren, which builds a clip only when none exists.
		/// </summary>
		public AlertButton(int index, string labelName, Action<AlertButton, int> callback, AlertButtonStyle style, MovieClip asset = null)
		{
			this.Index = index;
			if(asset != null)
				this.AddAsset(asset);
			this.LabelName = labelName;
			this.mCallback = callback;
			this.mStyle = style;
			this.AddChildren ();
			this.Layout ();
			if (Index == AbstractAlert.NEGATIVE_INDEX) {
				Button.SeClickEnabled = "sfx_sys004";
			}
		}

		public override void Destroy ()
		{
			this.mCallback = null;
			this.Button.Destroy ();
			this.Button = null;
			if (this.mLabel_mc != null) {
				this.mLabel_mc.Destroy ();
				this.mLabel_mc = null;
			}
			if (this.mShadow_mc != null) {
				this.mShadow_mc.Destroy ();
				this.mShadow_mc = null;
			}
			base.Destroy ();
		}

		/** インデックス */
		public int Index
		{
			get;
			private set;
		}
		/** ボタンクラス */
		public UIShiftDownButton Button
		{
			get;
			private set;
		}

		public string LabelName
		{
			get;
			private set;
		}
		/** ボタンの有効状態 */
		public bool Enabled
		{
			get
			{
				if (this.Button == null) {
					return false;
				}
				return this.Button.Enabled;
			}
			set
			{
				if (this.Button == null) {
					return;
				}
				this.Button.Enabled = value;
			}
		}

		protected override void Layout()
		{
			base.Layout ();
		}

		private void AddChildren()
		{
			AddBase ();
			AddLabel ();
			// mCallback is read at press time, so once Destroy clears it a press does nothing.
			this.Button = new UIShiftDownButton (this, (b) => {
				if( this.mCallback != null)
					this.mCallback(this, this.Index);
			} , null);
		}

		private void AddBase()
		{
			if (mAsset_mc == null) {
                // The clip name comes from the style's enum name, for example
                // AlertButton_LIGHT_BROWN_2; stop keeps the clip from playing.
                MovieClip mc = LinkageSWF.CreateMovieClip (LinkageSWF.EMBED_ALERT, "AlertButton_" + this.mStyle);
				mc.stop ();
				this.AddAsset (mc);
			}
		}

		/// <summary>
		/// Both labels span the asset width and are centred by their format. The style 1 buttons
		/// use larger text set lower, and labels of eight or more characters shrink from 56 to 50.
		/// The shadow is added first so it lies beneath, 5 lower than the label (8 for style 1).
		/// </summary>
		private void AddLabel()
		{
            float labelWidth = this.mAsset_mc.width;
			float labelY = 32;
			float shadowY = 37;
			int fontSize = 44;
			switch (this.mStyle) {
			case AlertButtonStyle.DARK_BROWN_1:
			case AlertButtonStyle.LIGHT_BROWN_1:
				fontSize = this.LabelName.Length >= 8 ? 50 : 56;
				labelY = 44;
				shadowY = 52;
				break;
            }

            mShadow_mc = new AlertButtonLabel(labelWidth, Color.black, fontSize);
			this.mAsset_mc.addChild (mShadow_mc);
			mShadow_mc.x = 0;
			mShadow_mc.y = shadowY;
			mShadow_mc.Text = this.LabelName;

			mLabel_mc = new AlertButtonLabel(labelWidth, ReversidText.COLOR_BROWN_ULTRA_LIGHT, fontSize);
			this.mAsset_mc.addChild (mLabel_mc);
			mLabel_mc.x = 0;
			mLabel_mc.y = labelY;
			mLabel_mc.Text = LabelName;
		}
	}
}
