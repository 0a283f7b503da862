/*
 * Builds the left plate of the cup progress area from values fixed at construction. It picks the
 * base frame for the cup, then adds four bitmap-font numbers for ranking, point, win count and
 * consecutive wins. Each number is sized, width-capped and right-aligned in its own vertical band.
 * When the cup title ID is UNKNOWN, every number shows a hyphen and the base falls back to the
 * AMATEUR frame. During the BATTLE term a "provisional" label is attached to the ranking, and
 * Destroy tears down the four numbers before the base container.
 */
using UnityEngine;
using pumpkin.events;
using pumpkin.display;
using pumpkin.text;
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
	 * カップ進捗プレート_左
	 * カップ進捗エリアの左側にあるプレート。
	 */
	public class CupProgressPlateLeft : AppDisplayObjectContainer {

		/**
		 * 未参加のときの戦歴の文字列。
		 */
		private const string NOT_FOUND_RECORD_VALUE = "-";

		// 参照

		/**
		 * タームタイプ。
		 */
		private BattleScheduleTerm mTerm;

		/**
		 * カップタイトルID。
		 */
		private CupTitleId mCupTitleId;

		/**
		 * 順位。
		 */
		private long mRanking;

		/**
		 * ポイント。
		 */
		private long mPoint;
		/**
		 * 勝利数。
		 */
		private long mWinCount;

		/**
		 * 連勝数。
		 */
		private long mContinuosWinCount;

		// 内部

		/**
		 * ベース。
		 */
		private MovieClip mBase_mc;

		/**
		 * 順位。
		 */
		private BitmapFontDisplay mRanking_mc;

		/**
		 * ポイント。
		 */
		private BitmapFontDisplay mPoint_mc;

		/**
		 * 勝利数。
		 */
		private BitmapFontDisplay mWinCount_mc;

		/**
		 * 連勝数。
		 */
		private BitmapFontDisplay mContinuosWinCount_mc;

		/**
		 * コンストラクタ。
		 * @param asset 素材
		 * @param term ターム
		 * @param titleId カップタイトルID
		 * @param ranking 順位
		 * @param point ポイント
		 */
		public CupProgressPlateLeft(MovieClip asset, BattleScheduleTerm term, CupTitleId titleId, long ranking, long point, long winCount, long continuosWinConut)
			: base(asset)
		{
			mTerm = term;
			mCupTitleId = titleId;
			mRanking = ranking;
			mPoint = point;
			mWinCount = winCount;
			mContinuosWinCount = continuosWinConut;
			// AddChildren reads every field above, so they must all be assigned before it runs.
			AddChildren();
			Layout();
		}

		/**
		 * 削除処理。
		 */
		override public void Destroy()
		{
			// Each call skips a null display, so Destroy still works if a number was never
			// created.
			RemoveBitmapFontDisplay(mRanking_mc);
			RemoveBitmapFontDisplay(mPoint_mc);
			RemoveBitmapFontDisplay(mWinCount_mc);
			RemoveBitmapFontDisplay(mContinuosWinCount_mc);
			base.Destroy();
		}

		/**
		 * ランキング遷移ボタン。
		 */
		public MovieClip Top100Button {
			get {
				// The button is looked up in the asset on each access rather than being cached in
				// a field.
				return AsMovieClip(mAsset_mc, "top100_btn");
			}
		}

		/*
		 * 利用可能なカップを持っているかを取得します。
		 */
		bool ExistCupTitleId()
		{
			return mCupTitleId != CupTitleId.UNKNOWN;
		}

		/**
		 * レイアウト。
		 */
		protected override void Layout()
		{
			base.Layout();
		}

		/**
		 * 子の追加。
		 */
		private void AddChildren()
		{
			mBase_mc = AsMovieClip(mAsset_mc, "base_mc");
			mBase_mc.stop();
			// For UNKNOWN the AMATEUR frame is shown; otherwise the enum value itself is used as
			// the frame number.
			int cupTitleId = (int) (ExistCupTitleId() ? mCupTitleId : CupTitleId.AMATEUR);
			mBase_mc.gotoAndStop(cupTitleId);

			AddRanking();
			AddPoint();
			AddWinCount();
			AddContinuosWinCount();
		}

		/**
		 * 順位の追加。
		 */
		private void AddRanking()
		{
			bool exist = ExistCupTitleId();
			// With no cup, the hyphen replaces the ranking. The same choice is made for the point
			// and both win counts.
			string valueString = exist ? mRanking.ToString() : NOT_FOUND_RECORD_VALUE;
			mRanking_mc = BitmapFontDisplayFactory.CreateRanking(mCupTitleId, valueString);
			mAsset_mc.addChild(mRanking_mc);
			// Size is set before the width check so the cap applies to the final text size.
			// Capping the width at 550 and copying scaleX into scaleY shrinks the number without
			// distorting it.
			mRanking_mc.Size = 105f;
			if (mRanking_mc.width > 550f) {
				mRanking_mc.width = 550f;
				mRanking_mc.scaleY = mRanking_mc.scaleX;
			}
			// Right-aligns the number 130 units in from the asset's right edge.
			mRanking_mc.x = mAsset_mc.width - mRanking_mc.width - 130f;
			// Centres the number vertically in a band 120 high starting at y 80. A number 100 high
			// lands at 80 + (120 − 100) × 0.5 = 90.
			mRanking_mc.y = 80f + (120f - mRanking_mc.height) * 0.5f;

			// The provisional label is a child of the ranking display, so it moves with it. It is
			// placed relative to the ranking: right-aligned to the ranking's width plus 8 and
			// lifted 45 above it.
			if (mTerm == BattleScheduleTerm.BATTLE) {
				NumberStyle cupTitleNumberStyle = BitmapFontDisplayFactory.GetRankingStyle(mCupTitleId);
				BitmapFontDisplay bitmapFontDisplay = BitmapFontDisplay.Create(
					LinkageSWF.MAIN_NUMBERS, cupTitleNumberStyle, Align.LEFT, 1f);
				bitmapFontDisplay.Size = 105f;
				bitmapFontDisplay.String = "provisional";
				mRanking_mc.addChild(bitmapFontDisplay);
				bitmapFontDisplay.x = mRanking_mc.width - bitmapFontDisplay.width + 8;
				bitmapFontDisplay.y = -45;
			}
		}

		/**
		 * ポイントの追加。
		 */
		private void AddPoint()
		{
			bool exist = ExistCupTitleId();
			string valueString = exist ? mPoint.ToString() : NOT_FOUND_RECORD_VALUE;

			mPoint_mc = BitmapFontDisplayFactory.CreatePoint(mCupTitleId, valueString);
			mAsset_mc.addChild(mPoint_mc);
			mPoint_mc.Size = 75f;
			// Uses the same sizing rule as the ranking: size 75, width capped at 500 with uniform
			// scale, right margin 218, centred in the 95-high band from y 280.
			if (mPoint_mc.width > 500f) {
				mPoint_mc.width = 500f;
				mPoint_mc.scaleY = mPoint_mc.scaleX;
			}
			mPoint_mc.x = mAsset_mc.width - mPoint_mc.width - 218f;
			mPoint_mc.y = 280f + (95f - mPoint_mc.height) * 0.5f;
		}

		/**
		 * 勝利数の追加。
		 */
		private void AddWinCount()
		{
			string valueString = ExistCupTitleId() ? mWinCount.ToString() : NOT_FOUND_RECORD_VALUE;

			mWinCount_mc = BitmapFontDisplayFactory.CreateWinCount(mCupTitleId, valueString);
			mAsset_mc.addChild(mWinCount_mc);
			// Size 48 and width cap 200, right margin 260, centred in the 60-high band from y 385.
			mWinCount_mc.Size = 48f;
			if (mWinCount_mc.width > 200f) {
				mWinCount_mc.width = 200f;
				mWinCount_mc.scaleY = mWinCount_mc.scaleX;
			}
			mWinCount_mc.x = mAsset_mc.width - mWinCount_mc.width - 260f;
			mWinCount_mc.y = 385f + (60f - mWinCount_mc.height) * 0.5f;
		}

		/**
		 * 連勝数の追加。
		 */
		private void AddContinuosWinCount()
		{
			string valueString = ExistCupTitleId() ? mContinuosWinCount.ToString() : NOT_FOUND_RECORD_VALUE;

			// Uses the win-count style from the factory. It differs from the win count only by its
			// 296 right margin and its band starting at y 455.
			mContinuosWinCount_mc = BitmapFontDisplayFactory.CreateWinCount(mCupTitleId, valueString);
			mAsset_mc.addChild(mContinuosWinCount_mc);
			mContinuosWinCount_mc.Size = 48f;
			if (mContinuosWinCount_mc.width > 200f) {
				mContinuosWinCount_mc.width = 200f;
				mContinuosWinCount_mc.scaleY = mContinuosWinCount_mc.scaleX;
			}
			mContinuosWinCount_mc.x = mAsset_mc.width - mContinuosWinCount_mc.width - 296f;
			mContinuosWinCount_mc.y = 455f + (60f - mContinuosWinCount_mc.height) * 0.5f;
		}

		/**
		 * BitmapFontDisplayを削除します.
		 */
		void RemoveBitmapFontDisplay(BitmapFontDisplay target_mc)
		{
			// A null check lets Destroy cope with numbers that were never added.
			if(target_mc != null) {
				target_mc.Destroy();
			}
		}
	}
}
