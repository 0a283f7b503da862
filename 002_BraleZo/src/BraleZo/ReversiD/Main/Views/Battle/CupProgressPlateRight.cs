/*
 * Builds the right plate of the cup progress area as six threshold bars, one per cup rank. Each
 * bar is bound to a named bar clip in the asset and fed the matching threshold's range. A bar is
 * active when the player has a cup and the bar's index is at least the cup's numeric value;
 * otherwise it is drawn grey. Destroy destroys every bar and drops the list.
 */
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Utils;

namespace BraleZo.ReversiD.Main.Views.Battle {
	/**
	 * カップ進捗プレート_右
	 * カップ進捗エリアの右側にあるプレート。
	 */
	public class CupProgressPlateRight : AppDisplayObjectContainer {

		/**
		 * カップタイトルID。
		 */
		private CupTitleId mCupTitleId;

		/**
		 * 最大２００位までのしきい値情報。
		 */
		private List<ImmutableRankingThresholdModel> mThresholds;

		// 内部

		/**
		 * バーリスト。
		 */
		private List<CupProgressPlateRightBar> mBars;

		/**
		 * ベース。
		 */
		private MovieClip mBase_mc;

		/**
		 * コンストラクタ。
		 * @param asset 素材
		 * @param titleId カップタイトルID
		 * @param thresholds 最大２００位までのしきい値情報
		 */
		public CupProgressPlateRight(MovieClip asset, CupTitleId titleId, List<ImmutableRankingThresholdModel> thresholds)
			: base(asset)
		{
			mCupTitleId = titleId;
			mThresholds = thresholds;
			AddChildren();
			Layout();
		}

		/**
		 * 削除処理。
		 */
		override public void Destroy()
		{
			if (mBars != null) {
				mBars.ForEach((bar) => {
					bar.Destroy();
				});
				// Nulling the list makes a second Destroy skip the loop.
				mBars = null;
			}

			base.Destroy();
		}

		/**
		 * レイアウト。
		 */
		protected override void Layout()
		{
			base.Layout();
		}


		private void AddChildren()
		{
			mBars = new List<CupProgressPlateRightBar>();

			// The cup ID's enum value is compared directly with the bar indices 1 to 6.
			int myRank = (int)mCupTitleId;
			bool existCupTitleId = mCupTitleId != CupTitleId.UNKNOWN;

			for (int i = 1; i <= 6; i++) {
				// The thresholds list needs at least six entries; entry i−1 feeds bar_i_mc.
				ImmutableRankingThresholdModel model = mThresholds[i-1];
				MovieClip barAsset = AsMovieClip(mAsset_mc, "bar_" + i + "_mc");

				// 持っていないカップはグレー表示
				bool active = existCupTitleId && myRank <= i;
				CupProgressPlateRightBar bar = new CupProgressPlateRightBar(barAsset, existCupTitleId, active, model.From, model.To, model.IsLast);
				mAsset_mc.addChild(bar);
				mBars.Add(bar);
			}
		}
	}
}
