/*
 * Works out how much a skill costs in sacrifice from its JSON parameters. An absolute amount is
 * used first. Otherwise a percentage of the deck's total HP is used.
 */
using UnityEngine;
using SimpleJSON;

namespace BraleZo.ReversiD.Models
{
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// 犠牲計算
	/// </summary>
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	public static class Sacrifice
	{
		private static readonly string PARAM_ABSL     = "sacrifice_absl";
		private static readonly string PARAM_RELATIVE = "sacrifice_per";

		/// <summary>
		/// True when any of the four lookups finds a value. A null node counts as no sacrifice.
		/// </summary>
		public static bool HasSacrifice(SimpleJSON.JSONNode json) {
			if (json == null) {
				return false;
			}
			return json["var"][PARAM_ABSL] != null || json["var"][PARAM_RELATIVE] != null ||
					json["param"][PARAM_ABSL] != null || json["param"][PARAM_RELATIVE] != null;
		}

		public static int Calc(ISkillDef def,IDeck deck)
		{
			var param = def.Param;
			var varNode = param["var"];
			var defNode = param["param"];
			// An instance value beats the definition default, and fractions are truncated.
			if (varNode != null && varNode[PARAM_ABSL] != null) {
				return (int)varNode[PARAM_ABSL].AsFloat;
			}
			if (defNode != null && defNode[PARAM_ABSL] != null) {
				return (int)defNode[PARAM_ABSL].AsFloat;
			}
			// The percentage applies only when a deck is supplied. For example, sacrifice_per 10
			// with TotalHP 350 gives 35.
			if (deck != null) {
				if (varNode != null && varNode[PARAM_RELATIVE] != null) {
					return Mathf.RoundToInt(varNode[PARAM_RELATIVE].AsFloat * deck.TotalHP * 0.01f);
				}
				if (defNode != null && defNode[PARAM_RELATIVE] != null) {
					return Mathf.RoundToInt(defNode[PARAM_RELATIVE].AsFloat * deck.TotalHP * 0.01f);
				}
			}
			// This point is reached when no usable value is found, and the cost falls back to 0.
			Debug.LogError(string.Format("can't find sacrifice param: {0}", param));
			return 0;
		}



	} // class : Sacrifice

	
}
