/*
 * Converts board regions, tribes and special cells to and from short text symbols, and resolves
 * skill parameters read from JSON into numbers. Each parameter object is checked for one key at a
 * time in a fixed order. The value under the first key found is used as a multiplier, a percentage
 * or a rounded absolute count.
 */
using System;
using System.Collections.Generic;

using SimpleJSON;

using BraleZo.ReversiD.Common;

using UnityEngine;

namespace BraleZo.ReversiD.Utils
{

	public static class BattleUtils
	{
		
		const string BLACK = "B";
		const string WHITE = "W";

		/// <summary>
		/// Swaps BLACK and WHITE and keeps BOTH; any other value, such as UNKNOWN, becomes BLACK.
		/// </summary>
		public static Region InvertRegion(this Region region)
		{
			switch (region)
			{
			case Region.BLACK:
				return Region.WHITE;
			case Region.WHITE:
				return Region.BLACK;
			case Region.BOTH:
				return Region.BOTH;
			default:
				return Region.BLACK;
			}
		}

		/// <summary>
		/// SELF keeps the skill's region, ENEMY inverts it and BOTH gives BOTH; any other target
		/// returns the enum's zero value.
		/// </summary>
		public static Region GetUndeadRegion(this Region skillRegion, SkillTarget skillTarget)
		{
			switch (skillTarget)
			{

				case SkillTarget.BOTH:
					return Region.BOTH;

				case SkillTarget.ENEMY:
					return InvertRegion(skillRegion);

				case SkillTarget.SELF:
					return skillRegion;

				default:
					return 0;

			}
		}

		/// <summary>
		/// Anything but BLACK, BOTH included, is written as the white symbol.
		/// </summary>
		public static string RegionToSymbol(Region region)
		{
			switch (region)
			{
			case Region.BLACK:
				return BLACK;
			case Region.WHITE:
				return WHITE;
			default:
				return WHITE;
			}
		}

		public static string TribeToSymbol(Tribe tribe)
		{
			switch (tribe)
			{
			case Tribe.GOD: return "g";
			case Tribe.DEMON: return "e";
			case Tribe.DRAGON: return "d";
			case Tribe.ALL: return "a";
				default: return "unknown symbol";
			}
		}

		public static string SpecialToSymbol(SpecialCellType special)
		{
			switch (special)
			{
			case SpecialCellType.HEAL: return "♡";
			case SpecialCellType.DMG_A: return "!";
			case SpecialCellType.DMG_B: return "!!";
			case SpecialCellType.SAVOID: return "X";
			case SpecialCellType.QUESTION: return "?";
				default: return string.Empty;
			}
		}

		/// <summary>
		/// Matching is case-sensitive; anything but the two constants gives UNKNOWN.
		/// </summary>
		public static Region SymbolToRegion(string symbol)
		{
            switch (symbol)
			{
				case BLACK: return Region.BLACK;
				case WHITE: return Region.WHITE;
			}
            return Region.UNKNOWN;
		}

		public static Tribe SymbolToTribe(string symbol)
		{
			// The symbol's list index is cast straight to Tribe, so the list order must match the
			// enum's numeric values. An empty string gives 0, "g" gives 1, "d" gives 3 and "a"
			// gives 5; an unlisted symbol throws.
			var tribeNames = new List<string> {string.Empty, "g", "e", "d", "n", "a"};

			int tribeIndex = tribeNames.IndexOf(symbol);

			if (tribeIndex < 0) throw new Exception("unknown symbol");

			return (Tribe)tribeIndex;
		}

		/// <summary>
		/// Keys are tried in the order mlt, prct, per, absl, flip, piece, and only the first one
		/// present is used. {"prct":25} gives 0.25 and {"absl":2.6} gives 3; a null node, or an
		/// object with none of these keys, throws.
		/// </summary>
		public static float ResolveParam_ForCondition(JSONNode param)
		{
			if (param == null)
			{
				throw new Exception("can't resolve param since param is null.");
			}
			else if (param["mlt"] != null)
			{
				return ResolveParamMultiple(param["mlt"].AsFloat);
			}
			else if (param["prct"] != null)
			{
				return ResolveParamPercent(param["prct"].AsFloat);
			}
			else if (param["per"] != null)
			{
				return ResolveParamPercent(param["per"].AsFloat);
			}
			else if (param["absl"] != null)
			{
				return ResolveParamAbsolute(param["absl"].AsFloat);
			}
			else if (param["flip"] != null)
			{
				return ResolveParamAbsolute(param["flip"].AsFloat);
			}
            else if (param["piece"] != null)
            {
                return ResolveParamAbsolute(param["piece"].AsFloat);
            }
			else
			{
				throw new Exception(string.Format("invalid skill parameter : {0}", param));
			}
		}

		/// <summary>
		/// Checks the same keys in the same order as ResolveParam_ForCondition, so both return
		/// equal values for any input.
		/// </summary>
		public static float ResolveParam_ForCalcMethod(JSONNode param)
		{
			if (param == null)
			{
				throw new Exception("can't resolve param since param is null.");
			}
			else if (param["mlt"] != null)
			{
				return ResolveParamMultiple(param["mlt"].AsFloat);
			}
			else if (param["prct"] != null)
			{
				return ResolveParamPercent(param["prct"].AsFloat);
			}
			else if (param["per"] != null)
			{
				return ResolveParamPercent(param["per"].AsFloat);
			}
			else if (param["absl"] != null)
			{
				return ResolveParamAbsolute(param["absl"].AsFloat);
			}
			else if (param["flip"] != null)
			{
				return ResolveParamAbsolute(param["flip"].AsFloat);
			}
            else if (param["piece"] != null)
            {
                return ResolveParamAbsolute(param["piece"].AsFloat);
            }

			throw new Exception(string.Format("invalid skill parameter : {0}", param));
		}

		/// <summary>
		/// Turns a percent into a fraction: 25 becomes 0.25.
		/// </summary>
		public static float ResolveParamPercent(float v)
		{
			return v * 0.01f;
		}

		public static float ResolveParamMultiple(float v)
		{
			return v;
		}

		/// <summary>
		/// Rounds to the nearest integer but returns it as a float, so 2.6 gives 3.0.
		/// </summary>
		public static float ResolveParamAbsolute(float v)
		{
			return Mathf.RoundToInt(v);
		}

		/// <summary>
		/// The token "deck_capacity" gives 17 when isPvE_playersRegion is true and 16 otherwise.
		/// Any other string is parsed as a float and rounded, and an unparseable or null string is
		/// logged and yields 0.
		/// </summary>
		public static int ResolveParamToInt(string floatStr, bool isPvE_playersRegion)
		{
			if (floatStr == "deck_capacity")
			{
				return (isPvE_playersRegion) ? 17 : 16;
			}

			int value;

			try
			{
				value = Mathf.RoundToInt(float.Parse(floatStr));
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				value = 0;
			}

			return value;
		}

	}

}
