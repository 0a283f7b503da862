/*
 * Shows a remaining-time string beside a label clip taken from the given asset, using a bitmap
 * font. The view starts hidden and only appears once Update has supplied the first text.
 */
using System;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

using pumpkin.display;
using pumpkin.events;
using pumpkin.text;

namespace BraleZo.ReversiD.Main.Views
{
	/// <summary>
	/// 残りの時間表示ビュー
	/// </summary>
	public class RestTimeView : AppDisplayObjectContainer
	{
		private MovieClip mLabel_mc;
		private BitmapFontDisplay mText_mc;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name='asset'>アセット</param>
		public RestTimeView(MovieClip asset) : base(asset)
		{
			AddChildren();
			// Stays hidden until the first Update call gives it text.
			visible = false;
		}
		
		/// <summary>
		/// 破棄
		/// </summary>
		public override void Destroy ()
		{
			base.Destroy();
		}
		
		/// <summary>
		/// 値の更新
		/// </summary>
		/// <param name='restTime'>
		/// Rest time.
		/// </param>
		public void Update(string restTime)
		{
			mText_mc.String = restTime;
			visible = true;
			
		}
		
		protected override void Layout ()
		{
			base.Layout ();
		}
		
		private void AddChildren()
		{
			mLabel_mc = AsMovieClip(mAsset_mc, "label_mc");
			mText_mc = BitmapFontDisplay.Create(Assets.LinkageSWF.COMMON_SKILL_ICON,
				NumberStyle.WHITE84B, Align.LEFT, 1f);
			mAsset_mc.addChild(mText_mc);
			// The text starts 5 px to the right of the label's width, so a longer label pushes it
			// further right.
			mText_mc.x = mLabel_mc.width + 5f;
			mText_mc.y = -1f;

			// The scale is applied after positioning, so only the text's size changes, not its x
			// and y offsets.
			Scale(mText_mc, 0.4f);
		}
		
	}
}
