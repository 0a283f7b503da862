/*
 * Builds the friend battle top screen from a single asset clip. The clip holds a plate with three
 * entry buttons, each passing its own PvPReadyType to the selection callback, and a banner button
 * that calls the banner callback. The asset is scaled by the content width over 1024, centred, and
 * wrapped in a scroll view whose content height is the scaled asset height. When incentives are
 * unavailable, the banner is hidden and the plate moves up into its place.
 */
using System;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Battle
{
	/// <summary>
	/// フレンド対戦のメインビューです。
	/// </summary>
	public class FriendBattleTopView : AppDisplayObjectContainer
	{
		/// <summary> プレート選択時のcallback </summary>
		private Action<PvPReadyType> mSelectedCallback;
		/// <summary>
		/// トップのバナー押下時のハンドラです。
		/// </summary>
		private Action mBannerCallback;

		private bool mEnabledIncentive;

		private Rect mContentRect;

		private float mScale;
		private ScrollView mScrollView_mc;

		private MovieClip mBanner_mc;
		private MovieClip mPlate_mc;

	
		/// <summary>
		/// context:
		/// 		enabledIncentive: 報酬受け取りが可能か
		/// 		contentRect: 矩形情報
		/// 		selectedCallback: プレイヤ登録ボタンの選択時に呼ばれるコールバック
		/// 		bannerCallback: トップのバナー画像押下時に呼ばれるコールバック
		/// </summary>
		public FriendBattleTopView(bool enabledIncentive, Rect contentRect, Action<PvPReadyType> selectedCallback, Action bannerCallback)
		{
			mEnabledIncentive = enabledIncentive;
			mSelectedCallback = selectedCallback;
			mBannerCallback   = bannerCallback;

			mContentRect = contentRect;
			// A content rect 768 wide gives a scale of 0.75.
			mScale = mContentRect.width / 1024f;

			this.AddChildren();
			this.Layout();
		}

		/// <summary>
		/// インスタンスを破棄します。
		/// </summary>
		public override void Destroy()
		{
			// The scroll view is destroyed before the base teardown runs.
			mScrollView_mc.Destroy();

			base.Destroy();
		}


		#region Layout

		/// <summary> mc のリサイズとレイアウトを実行します。 </summary>
		protected override void Layout()
		{
			base.Layout();
		}
		#endregion

		#region Children
		/// <summary>
		/// 子ディスプレイオブジェクトを追加します。
		/// </summary>
		private void AddChildren()
		{
			// フレンド対戦トップ
			// フレンド対戦を遊ぶための入り口。
			// ロード中は、プレイヤ登録の各ボタンは非活性状態。
			this.AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.PVP_BATTLE, "FriendBattleTopView"));

			// The plate and banner are looked up before the incentive check, which reads both of
			// them.
			this.InitPlate();
			this.InitBanner();

			if(!mEnabledIncentive)
			{
				mBanner_mc.visible = false;
				
				// The plate takes the hidden banner's y minus 50 × scale, which is 37.5 at scale
				// 0.75.
				mPlate_mc.y = mBanner_mc.y - 50f * mScale;
			}

			// The scroll view is built last, so it measures the asset after the plate has moved.
			AddScrollView();
		}

		/// <summary>
		/// スクロールビューを追加後、基礎背景のスケールに横幅を合わせて等倍。ビューをセンタリングして配置します。
		/// </summary>
		private void AddScrollView()
		{
			//拡大
			Scale(mAsset_mc, mScale);

			//センタリング
			mAsset_mc.x = (mContentRect.width - mAsset_mc.width) * 0.5f;

			// The scroll view spans the content rect and holds the scaled asset as its only item.
			mScrollView_mc = new ScrollView(mContentRect.width, mContentRect.height, 40f * mScale, 0f, 0f);
			mScrollView_mc.AddItem(mAsset_mc);
			// Content height equals the scaled asset height, so scrolling stops at the asset's
			// bottom edge.
			mScrollView_mc.ContentSize = new UnityEngine.Vector2(mContentRect.width, mAsset_mc.height);
			mScrollView_mc.ScrollBarHidden = true;
			addChild(mScrollView_mc);

			// The scroll view is centred horizontally on the stage and placed at the content
			// rect's top.
			mScrollView_mc.x = (LayoutUtils.STAGE_W - mContentRect.width) * 0.5f;
			mScrollView_mc.y = mContentRect.y;
		}

		/// <summary>
		/// プレートを初期化します。
		/// </summary>
		private void InitPlate()
		{
			// プレート部分
			mPlate_mc = AsMovieClip(mAsset_mc, "plate_mc");

			// ボタン群
			UIButton uiButton = new UIShiftDownButton(
				AsMovieClip(mPlate_mc, "friendNear_btn"),
				sender => mSelectedCallback(PvPReadyType.FN)
			);
			// The variable is reused, so only the last button, the list button, gets DisabledColor
			// below.
			uiButton = new UIShiftDownButton(
				AsMovieClip(mPlate_mc, "friendDirect_btn"),
				sender => mSelectedCallback(PvPReadyType.FD)
			);
			uiButton = new UIShiftDownButton(
				AsMovieClip(mPlate_mc, "friendList_btn"),
				sender => mSelectedCallback(PvPReadyType.FL)
			);
			uiButton.DisabledColor = Color.white;
		}
		/// <summary>
		/// バナーを初期化します。
		/// </summary>
		private void InitBanner()
		{
			// バナー
			mBanner_mc = AsMovieClip(mAsset_mc, "banner_btn");
			// ボタン群
			UIButton uiButton = new UIShiftDownButton(
				mBanner_mc,
				sender => mBannerCallback()
			);
			uiButton.PressedColor = new UnityEngine.Color(255f, 255f, 50f, 1f);
		}
		#endregion
	}
}
