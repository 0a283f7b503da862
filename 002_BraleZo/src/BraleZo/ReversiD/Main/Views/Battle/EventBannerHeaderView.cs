/*
 * Builds the event banner header by placing a frame clip and a banner event cell inside the view's
 * asset clip, then scaling the whole asset to the content width and centring it. The constructor
 * adds children before calling Layout, because Layout positions the cell and scales the asset that
 * AddChildren creates. The cell is owned by this view, refreshed from the area model when created,
 * and released through RemoveCell on destroy.
 */
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using pumpkin.utils;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Battle
{
	/// <summary>
	/// イベントバトルバナーヘッダービューです。
	/// </summary>
	public class EventBannerHeaderView : AppDisplayObjectContainer
	{
		/// <summary>
		/// エリアモデル
		/// </summary>
		private ImmutableBattleAreaModel mArea;

		/// <summary>
		/// イベントセル
		/// </summary>
		private BannerEventCell mEventCell_mc;

		/// <summary>
		/// フレーム
		/// </summary>
		private MovieClip mFrame_mc;

		/// <summary>
		/// constructor
		/// </summary>
		public EventBannerHeaderView(ImmutableBattleAreaModel area)
		{
			mArea = area;
			AddChildren();
			Layout();
		}

		/// <summary>
		/// インスタンスを破棄します。
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
			this.RemoveCell();
		}
		
		/// <summary>
		/// シャドウ表示のオフセット値を返します。
		/// </summary>
		public float ShadowOffset
		{
			// The offset follows the asset's horizontal scale, e.g. scaleX 0.75 gives 28 × 0.75 =
			// 21.
			get { return 28f * mAsset_mc.scaleX; }
		}

		/// <summary> mc のリサイズとレイアウトを実行します。 </summary>
		protected override void Layout()
		{
			base.Layout();

			mEventCell_mc.x       = 198;
			// The clip rect limits the cell to a 957 × 285 area in its own coordinates.
			mEventCell_mc.clipRect = new UnityEngine.Rect(0, 0, 957, 285);

			Rect rect = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;
			// The asset is laid out for a 1024-wide design, so a 768-wide rect gives a scale of
			// 0.75.
			float scale = rect.width / 1024f;
			Scale(mAsset_mc, scale);
			// Half the free stage width goes on each side, which centres the scaled asset
			// horizontally.
			mAsset_mc.x = (LayoutUtils.STAGE_W - mAsset_mc.width) * 0.5f;
			mAsset_mc.y = 102f * LayoutUtils.SCALE_X;
		}

		/// <summary>
		/// 子ディスプレイオブジェクトを追加します。
		/// </summary>
		private void AddChildren()
		{
			this.AddAsset();
			this.AddFrame();
			this.AddCell();
		}

		/// <summary>
		/// フレームを追加します。
		/// </summary>
		private void AddFrame()
		{
			mFrame_mc = LinkageSWF.CreateMovieClip(
				LinkageSWF.BATTLE_COMMON, "BannerFrame");
			// Inserting at index 0 keeps the frame beneath every other child of the asset,
			// including the cell added after it.
			mAsset_mc.addChildAt(mFrame_mc, 0);
		}

		/// <summary>
		/// セルを追加します。
		/// </summary>
		private void AddCell()
		{
			// Clearing first means a repeated call replaces the cell instead of stacking a second
			// one.
			RemoveCell();

			mEventCell_mc = new BannerEventCell();
			mEventCell_mc.Update(mArea);
			// Rotation starts only after Update has given the cell the area data.
			mEventCell_mc.StartRotateMessageIfExists();
			mAsset_mc.addChild(mEventCell_mc);
		}
		
		/// <summary>
		/// セルを削除します。
		/// </summary>
		private void RemoveCell()
		{
			if (mEventCell_mc != null)
			{
				// The cell is destroyed, detached and the field nulled, so a second RemoveCell
				// call does nothing.
				mEventCell_mc.Destroy();
				mAsset_mc.removeChild(mEventCell_mc);
				mEventCell_mc = null;
			}
		}
	}
}
