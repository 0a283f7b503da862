/*
 * Shows the totalization-term panel as a movie clip from the cup SWF, centred horizontally by
 * Layout, with a detail button. The button is wired in the constructor but does nothing until
 * SetDetailCallback supplies an action; the callback field is read at click time, so it can be set
 * or replaced at any point.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views.Battle
{
	/// <summary>
	/// 集計期間
	/// </summary>
	public class BWMatchTotalizationTermView : AppDisplayObjectContainer
	{
		/// <summary>
		/// 詳細コールバック
		/// </summary>
		Action mDetailtCallback;

		/// <summary>
		/// 詳細ボタン
		/// </summary>
		private UIShiftDownButton mDetailButton;

		/// <summary>
		/// 集計期間
		/// </summary>
		private MovieClip mTotalization_mc;

		/// <summary>
		/// コンストラクター
		/// </summary>
		public BWMatchTotalizationTermView()
		{
			// InitButtons runs after AddChildren because it looks up "detail_btn" inside the asset
			// that AddChildren attaches.
			AddChildren();
			InitButtons();
		}

		public void SetDetailCallback(Action callback)
		{
			// A null callback is allowed; the button's handler then does nothing when clicked.
			mDetailtCallback = callback;
		}

		/// <summary>
		/// ビューの破棄
		/// </summary>
		public override void Destroy()
		{
			if (mDetailButton != null)
			{
				mDetailButton.Destroy();
			}

			base.Destroy();
		}

		/// <summary>
		/// レイアウト
		/// </summary>
		protected override void Layout()
		{
			base.Layout();
			// Moves the clip left by half its width, so the x set by the base layout becomes its
			// horizontal centre; for example, a width of 400 pulls x back by 200.
			mTotalization_mc.x -= mTotalization_mc.width * 0.5f;
		}

		/// <summary>
		/// 子要素の追加
		/// </summary>
		protected void AddChildren()
		{
			mTotalization_mc = LinkageSWF.CreateMovieClip(LinkageSWF.CUP, "CupTotalizationTermView");
			AddAsset(mTotalization_mc);

            Layout();
		}

		/// <summary>
		/// 各ボタン初期化
		/// </summary>
		private void InitButtons()
		{
			MovieClip detailButton_mc = AsMovieClip(mAsset_mc, "detail_btn");
			mDetailButton = new UIShiftDownButton(detailButton_mc, delegate (UIButton sender)
			{
				// The field is checked on every click, so a click made before SetDetailCallback is
				// silently ignored.
				if (mDetailtCallback != null)
				{
					mDetailtCallback();
				}
			});
		}
	}
}
