/*
 * Builds number displays from a single bitmap-font asset and fits them into layout rectangles. The
 * cup-title helpers pick a metal style per title and append "R", "P" or "W" to the text before
 * calling the basic Create. The rectangle variant adds the display to a container and then shrinks
 * and centres it through UpdateValue. AddShadow layers darkened copies behind an existing display.
 */
using System;
using UnityEngine;
using TMPro;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Utils {
	/// <summary>ビットマップフォントの生成ユーティリティクラス</summary>
	public static class BitmapFontDisplayFactory {

		/// <summary>汎用的なフォント作成</summary>
		public static BitmapFontDisplay Create(NumberStyle style, string value, float letterSpace = 1f){
			BitmapFontDisplay mc = BitmapFontDisplay.Create( LinkageSWF.MAIN_NUMBERS, style, Align.LEFT, letterSpace);
			mc.String = value;
			return mc;
		}
		/// <summary>汎用的なフォント作成</summary>
		public static BitmapFontDisplay Create(DisplayObjectContainer container_mc, NumberStyle style, string value, int maxSize, Rect rect){
			var mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, style, Align.LEFT, 1f );
			// The size is set before fitting, so UpdateValue starts from maxSize and can only
			// shrink it.
			mc.Size = maxSize;
			container_mc.addChild(mc);
			UpdateValue(mc, value, rect);
			return mc;
		}
		/// <summary>指定の矩形領域内に値を収める</summary>
		public static BitmapFontDisplay UpdateValue(BitmapFontDisplay mc, string value, Rect rect){
			mc.String = value;
			// Scaleの調節
			if (mc.width > rect.width) {
				mc.width = rect.width;
				mc.scaleY = mc.scaleX;
			}
			// 位置を調整
			mc.x = (rect.width - mc.width) * 0.5f + rect.x;
			mc.y = (rect.height - mc.height) * 0.5f + rect.y;
			return mc;
		}


		public static void AddShadow(BitmapFontDisplay target_mc, string val, float xShadowPercent, float yShadowPercent) {
			// Creates two copies, i = 1 and 2, each inserted at index 0 so they draw behind the
			// target's content. With Size 40 and xShadowPercent 5, the x offsets are 1 and 2.
			for(int i = 1; i < 3; ++i){
				BitmapFontDisplay item = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, target_mc.Style, target_mc.Align,1f);
				item.String = val;
				item.Size = target_mc.Size;
				// Black at 60% opacity.
				item.colorTransform = new Color(0f,0f,0f,0.6f);
				target_mc.addChildAt(item, 0);
				item.x = target_mc.Size * xShadowPercent * i / 200;
				item.y = target_mc.Size * yShadowPercent * i / 200;
			}
		}

		/// <summary>カップタイトルと順位から順位を表示するためのBitmapFontDisplay作成。大会MAKEマスタなどで使われる</summary>
		public static BitmapFontDisplay CreateRanking(CupTitleId titleId, string ranking) {
			var numberStyle = GetRankingStyle(titleId);
			var mc = Create(numberStyle, ranking + "R");
			return mc;
		}

		/// <summary>カップタイトルからポイントを表示するためのBitmapFontDisplay作成。大会MAKEマスタなどで使われる</summary>
		public static BitmapFontDisplay CreatePoint(CupTitleId titleId, string point) {
			var numberStyle = GetRankingStyle(titleId);
			var mc = Create(numberStyle, point + "P");
			return mc;
		}

		/// <summary>カップタイトルと勝利回数から勝利回数を表示するためのBitmapFontDisplay作成。大会MAKEマスタなどで使われる</summary>
		public static BitmapFontDisplay CreateWinCount(CupTitleId titleId, string winCount){
			// Win counts use the 100i styles, while rankings and points use the 164 styles from
			// GetRankingStyle.
			var numberStyle = NumberStyle.UNKNOWN;
			switch (titleId) {
				case CupTitleId.LEGEND: numberStyle = NumberStyle.GOLD100i; break;
				case CupTitleId.SUPERSTAR: numberStyle = NumberStyle.SILVER100i; break;
				case CupTitleId.CHARISMA: numberStyle = NumberStyle.SILVER100i; break;
				case CupTitleId.VETERAN: numberStyle = NumberStyle.BRONZE100i; break;
				case CupTitleId.ROOKIE: numberStyle = NumberStyle.BRONZE100i; break;
				case CupTitleId.AMATEUR: numberStyle = NumberStyle.CHROMIUM100i; break;
				// An unknown title falls back to the chromium style and logs a warning;
				// GetRankingStyle does the same.
				default: numberStyle = NumberStyle.CHROMIUM100i; Debug.LogWarning("Invalid cup title id:" + titleId); break;
			}
			var mc = Create(numberStyle, winCount + "W");

			return mc;
		}

		/// <summary>注目カードについて勝利回数を明示的にシルバーとして作成する</summary>
		public static BitmapFontDisplay CreateSilverWinCount(DisplayObjectContainer container_mc, int winCount, int maxSize, Rect rect){
			// Silver is used regardless of cup title.
			var mc = Create(container_mc, NumberStyle.SILVER164, winCount + "W", maxSize, rect);
			return mc;
		}

		/// <summary>カップタイトルから順位を表示するためのNumberStyleを取得</summary>
		public static NumberStyle GetRankingStyle(CupTitleId titleId){
			var numberStyle = NumberStyle.UNKNOWN;
			switch (titleId) {
				case CupTitleId.LEGEND: numberStyle = NumberStyle.GOLD164; break;
				case CupTitleId.SUPERSTAR: numberStyle = NumberStyle.SILVER164; break;
				case CupTitleId.CHARISMA: numberStyle = NumberStyle.SILVER164; break;
				case CupTitleId.VETERAN: numberStyle = NumberStyle.BRONZE164; break;
				case CupTitleId.ROOKIE: numberStyle = NumberStyle.BRONZE164; break;
				case CupTitleId.AMATEUR: numberStyle = NumberStyle.CHROMIUM164; break;
				default: numberStyle = NumberStyle.CHROMIUM164; Debug.LogWarning("Invalid cup title id:" + titleId); break;
			}
			return numberStyle;
		}
	}
}
