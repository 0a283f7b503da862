/*
 * Builds NumberDisplay objects for numbers shown beside a cup title, picking a metal number style
 * from the title and, when asked, placing a label clip after the digits. Ranking and point
 * displays share one style table, while win counts use their own table and wider letter spacing.
 * Unrecognised titles fall back to chromium and log a warning.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Utils
{
	public static class NumberDisplayFactory
	{
		public static NumberDisplay Create(NumberStyle style, string value, NumberDisplayLabel label = NumberDisplayLabel.UNKNOWN, float letterSpace = 1, float margin = 0)
		{
			var numberDisplay = NumberDisplay.Create(LinkageSWF.MAIN_NUMBERS, style, Common.Align.LEFT, letterSpace);
			numberDisplay.String = value;

			// UNKNOWN is the default and means the display has digits only, with no label clip.
			if (label != NumberDisplayLabel.UNKNOWN)
			{
				// The clip and its frame come from lowercased enum names, e.g. GOLD164 with
				// RANKING opens clip "gold164" at frame "ranking".
				var labelMc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_NUMBERS, style.ToString().ToLower());
				labelMc.gotoAndStop(label.ToString().ToLower());
				numberDisplay.AddLabel(labelMc);

				// The label starts right after the digits' width, plus the caller's margin.
				numberDisplay.Label.x = numberDisplay.NumWidth + margin;
				// Assigns Align to itself so its setter runs again now that the label exists.
				numberDisplay.Align = numberDisplay.Align;
			}

			return numberDisplay;
		}

		public static NumberDisplay CreateRanking(CupTitleId titleId, string ranking)
		{
			var style = GetRankingStyle(titleId);
			var numberDisplay = Create(style, ranking, NumberDisplayLabel.RANKING);

			return numberDisplay;
		}

		public static NumberDisplay CreatePoint(CupTitleId titleId, string point)
		{
			var style = GetRankingStyle(titleId);
			var numberDisplay = Create(style, point, NumberDisplayLabel.PT);

			return numberDisplay;
		}

		public static NumberDisplay CreateWinCount(CupTitleId titleId, string winCount)
		{
			var style = NumberStyle.UNKNOWN;

			switch (titleId)
			{
				case CupTitleId.LEGEND:        style = NumberStyle.GOLD100i;     break;
				case CupTitleId.SUPERSTAR:     style = NumberStyle.SILVER100i;   break;
				case CupTitleId.CHARISMA:      style = NumberStyle.SILVER100i;   break;
				case CupTitleId.VETERAN:       style = NumberStyle.BRONZE100i;   break;
				case CupTitleId.ROOKIE:        style = NumberStyle.BRONZE100i;   break;
				case CupTitleId.AMATEUR:       style = NumberStyle.CHROMIUM100i; break;
				default:
					style = NumberStyle.CHROMIUM100i;
					Debug.LogWarning("Invalid cup title id:" + titleId);
					break;
			}

			// Win counts use 1.3 letter spacing instead of the default 1.
			var numberDisplay = Create(style, winCount, NumberDisplayLabel.WIN, 1.3f);

			return numberDisplay;
		}

		public static NumberStyle GetRankingStyle(CupTitleId titleId)
		{
			var style = NumberStyle.UNKNOWN;

			switch (titleId)
			{
				case CupTitleId.LEGEND:        style = NumberStyle.GOLD164;     break;
				case CupTitleId.SUPERSTAR:     style = NumberStyle.SILVER164;   break;
				case CupTitleId.CHARISMA:      style = NumberStyle.SILVER164;   break;
				case CupTitleId.VETERAN:       style = NumberStyle.BRONZE164;   break;
				case CupTitleId.ROOKIE:        style = NumberStyle.BRONZE164;   break;
				case CupTitleId.AMATEUR:       style = NumberStyle.CHROMIUM164; break;
				// Unrecognised titles still get a usable style, so callers never receive UNKNOWN.
				default:
					style = NumberStyle.CHROMIUM164;
					Debug.LogWarning("Invalid cup title id:" + titleId);
					break;
			}

			return style;
		}
	}
}
