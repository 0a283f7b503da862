/*
 * Works out how much a skill costs as a sacrifice, from keys in the skill definition's JSON.
 * Absolute keys are checked before relative ones, and the "var" section is checked before "param".
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;
using UnityEngine;


namespace BraleZo.ReversiD.Battles.Models
{
	public static class Sacrifice
	{
		private static readonly string PARAM_ABSL = "sacrifice_absl";
		private static readonly string PARAM_RELATIVE = "sacrifice_per";
        /// <summary>
        /// 犠牲表記持ちかどうか調べてくれるやつ
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        static public bool HasSacrifice(JSONNode json)
		{
			if(json == null)
				return false;

			// True if either sacrifice key is present in either section. This matches the keys
			// that Calc looks for.
			return json["var"][PARAM_ABSL]!=null ||
				json["var"][PARAM_RELATIVE]!=null||
				json["param"][PARAM_ABSL]!=null||
				json["param"][PARAM_RELATIVE]!=null;
		}

		/// <summary>
		/// 犠牲値を計算する
		/// </summary>
		/// <param name="def"></param>
		/// <param name="deck"></param>
		/// <returns></returns>
		static public int Calc(ISkillDef def, IDeck deck)
		{
			// Order of precedence: var absolute, param absolute, var relative, param relative.
			// Absolute values are truncated by the int cast, so 12.7 becomes 12. A relative value
			// is a percentage of the deck's total HP, so 10 with TotalHP 1500 gives
			// RoundToInt(150) = 150.
			JSONNode json = def.Param;
			JSONNode jsonVar = json["var"];
			JSONNode jsonParam = json["param"];

			// absolute
			if (jsonVar != null && jsonVar[PARAM_ABSL] != null)
				return (int)jsonVar[PARAM_ABSL].AsFloat;
			if (jsonParam != null && jsonParam[PARAM_ABSL] != null)
				return (int)jsonParam[PARAM_ABSL].AsFloat;

			// relative.
			if (deck != null)
			{
				// Relative keys are only read when a deck is given. With a null deck, only an
				// absolute key gives a nonzero result.
				if (jsonVar != null && jsonVar[PARAM_RELATIVE] != null)
					return Mathf.RoundToInt(jsonVar[PARAM_RELATIVE].AsFloat * deck.TotalHP * 0.01f);

				if (jsonParam != null && jsonParam[PARAM_RELATIVE] != null)
					return Mathf.RoundToInt(jsonParam[PARAM_RELATIVE].AsFloat * deck.TotalHP * 0.01f);
			}

            // If no key matches, the error is logged and the cost falls back to 0.
            UnityEngine.Debug.LogError(string.Format("can't find sacrifice param: {0}", json));
			return 0;
		}
	}
}
