/*
 * Fills a supplied class-match record asset with right-aligned numbers for six record types:
 * battles, wins and win rate per row. Every number display is created through Create, which adds
 * it to the asset and records it in mList. Destroy walks mList to destroy each display before the
 * base teardown. The numbers are set once in the constructor and never refreshed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.text;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
	/// <summary>
	/// クラスマッチ勝率 View
	/// </summary>
	public class ClassMatchBattleRecordView : AppDisplayObjectContainer
	{
		private ImmutableBattleRecordModel mBattleRecord;

		/// <summary>
		/// Every display made by Create, kept so Destroy can release them.
		/// </summary>
		private List<BitmapFontDisplay> mList = new List<BitmapFontDisplay>();

		/// <summary>
		/// 新しく ClassMatchBattleRecordView のインスタンスを作成、初期化します。
		/// </summary>
		/// <param name="asset">参照アセット</param>
		public ClassMatchBattleRecordView(MovieClip asset, ImmutableBattleRecordModel battleRecord)
			: base(asset)
		{
			this.mBattleRecord = battleRecord;
			AddChildren();
			Layout();
		}

		/// <summary>
		/// ほかからの参照をすべて解除します。
		/// </summary>
		public override void Destroy()
		{
			mList.ForEach((mc)=>{ mc.Destroy(); });

			base.Destroy();
		}

		/// <summary>
		/// このオブジェクトを指定した位置に配置します。
		/// </summary>
		protected override void Layout()
		{
			base.Layout();
		}

		private void AddChildren()
		{
			// Row order is fixed: total first, then VARIETY, COMBO, CONTROL, BEAT_DOWN and NORMAL
			// in rows 1 to 5.
			AddLine(0, mBattleRecord.GetBattleCount(RecordType.TOTAL));
			AddLine(1, mBattleRecord.GetBattleCount(RecordType.VARIETY));
			AddLine(2, mBattleRecord.GetBattleCount(RecordType.COMBO));
			AddLine(3, mBattleRecord.GetBattleCount(RecordType.CONTROL));
			AddLine(4, mBattleRecord.GetBattleCount(RecordType.BEAT_DOWN));
			AddLine(5, mBattleRecord.GetBattleCount(RecordType.NORMAL));
		}

		private void AddLine(int row, RecordCount record)
		{
			int count = record.BattleCount;
			BitmapFontDisplay battleCountText = Create(count.ToString());
			int win = record.BattleWonCount;
			BitmapFontDisplay battleWonCountText = Create(win.ToString());
			// WonRate is scaled to a percentage with one decimal. For example, 0.625 becomes
			// "62.5".
			BitmapFontDisplay rateText = Create(string.Format( "{0:f1}", record.WonRate * 100f));

			// Columns are fixed x positions, and the right alignment makes each column's digits
			// end at that x.
			battleCountText.x = 530;
			battleWonCountText.x = 743;
			rateText.x = 957;

			int defaultPosY;
			// The total row sits apart at y 160. The other rows start at 228 and step 53 each, so
			// row 3 is at 228 + 2 × 53 = 334.
			if (row == 0)
			{
				defaultPosY = 160;
			}
			else
			{
				defaultPosY = 228 + (row - 1) * 53;
			}

			float y = (float)defaultPosY;
			rateText.y = y;
			battleWonCountText.y = y;
			battleCountText.y = y;
		}

		private BitmapFontDisplay Create(string value)
		{
			BitmapFontDisplay bitmapFontDisplay = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CLASS_BATTLE_RECORD100i, Align.RIGHT);
			mList.Add(bitmapFontDisplay);
			bitmapFontDisplay.String = value;
			// All record numbers share size 44 and one style.
			bitmapFontDisplay.Size = 44;
			mAsset_mc.addChild(bitmapFontDisplay);

			return bitmapFontDisplay;
		}
	}
}
