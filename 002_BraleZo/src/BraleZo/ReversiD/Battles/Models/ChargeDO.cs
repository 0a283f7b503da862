/*
 * Stores the charge parameters of one skill and turns them into a multiplier that grows with
 * elapsed turns, up to a cap. ChargeDOFactory fills a ChargeDO from the skill definition's JSON.
 * ChargeDOCalclator then turns the recorded StartTurn and the current turn into a step count, and
 * clamps base plus delta times steps to the maximum. ChargeDO is a struct, so every pass or store
 * copies it.
 */
using UnityEngine;
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;


namespace BraleZo.ReversiD.Battles.Models {
	/// <summary>
	/// 紋様の段位情報のDataObject
	/// </summary>
	public struct ChargeDO {
		
		/// <summary>
		/// C'tor
		/// </summary>
		/// <param name="chargeDo"></param>
		public ChargeDO(ChargeDO chargeDo) : this() {
			// Copies every stored field, so a copy made here can be changed without touching the
			// source.
			SkillUqId = chargeDo.SkillUqId;
			
			Gain_base = chargeDo.Gain_base;
			Gain_delta = chargeDo.Gain_delta;
			Gain_max = chargeDo.Gain_max;
			
			StartTurn = chargeDo.StartTurn;
		}

		public string SkillUqId { get; set; }
		public float Gain_base { get; set; }
		public float Gain_delta { get; set; }
		public float Gain_max { get; set; }
		public int StartTurn { get; set; }
	}
	
	public static class ChargeDOFactory {
		
		/// <param name="skillDef"></param>
		/// <param name="startTurnCount"></param>
		/// <returns></returns>
		public static ChargeDO Create(ISkillDef skillDef, int startTurnCount) {
			var chargeDo = new ChargeDO();

			// The id and start turn are set before the try block, so they survive even when
			// parameter parsing fails.
			chargeDo.SkillUqId = skillDef.UqId;
			chargeDo.StartTurn = startTurnCount;
			
			try {
				JSONNode skillParam = skillDef.Param;
				var var = skillParam != null ? skillParam["var"] : null;
				var param = skillParam != null ? skillParam["param"] : null;

				// Each gain is looked up in "param" first, then in "var", and falls back to 1 when
				// neither has it; for example, param without gain_base and var with gain_base 0.5
				// gives 0.5.
				chargeDo.Gain_base = (param != null && param["gain_base"] != null) ? param["gain_base"].AsFloat : ((var != null && var["gain_base"] != null) ? var["gain_base"].AsFloat : 1);
				chargeDo.Gain_delta = (param != null && param["gain_delta"] != null) ? param["gain_delta"].AsFloat : ((var != null && var["gain_delta"] != null) ? var["gain_delta"].AsFloat : 1);
				chargeDo.Gain_max = (param != null && param["gain_max"] != null) ? param["gain_max"].AsFloat : ((var != null && var["gain_max"] != null) ? var["gain_max"].AsFloat : 1);
			} 
			catch (Exception e) {
				// Any exception while reading the JSON resets all three gains to 1, so the skill
				// charges to a flat 1.0.
				UnityEngine.Debug.LogError(string.Format("failed parsing parameter.\n{0}", e));
				
				chargeDo.Gain_base = 1.0F;
				chargeDo.Gain_delta = 1.0F;
				chargeDo.Gain_max = 1.0F;
			}
			
			return chargeDo;
		}
	}
	
	/// <summary>
	/// チャージ付与計算
	/// </summary>
	public static class ChargeDOCalclator {

		/// <summary>
		/// 獲得したチャージ取得
		/// </summary>
		/// <param name="chargeDo"></param>
		/// <param name="currentTurnCount"></param>
		/// <returns></returns>
		public static float GetChargedValue(ChargeDO chargeDo, int currentTurnCount) {
			var turnCount = currentTurnCount - chargeDo.StartTurn;
			
			// Only a non-negative, even distance from the start turn is accepted; any other
			// distance logs an error and yields the neutral 1.0.
			if ((turnCount < 0) || (turnCount % 2 == 1)) {
				UnityEngine.Debug.LogError(string.Format("invalid turn: start {0}, current {1}", chargeDo.StartTurn, currentTurnCount));
				return 1.0F;
			}
			
			// Each charge step spans two turns: StartTurn 3, current 7, base 1, delta 0.5, max 1.8
			// gives 2 steps and min(1.8, 2.0) = 1.8.
			turnCount = turnCount / 2;
			return Mathf.Min(chargeDo.Gain_max, chargeDo.Gain_base + chargeDo.Gain_delta * turnCount);
		}

		public static bool IsMax(ChargeDO chargeDo, float value) {
			// Tests a value the caller supplies against Gain_max; the value is true at or above
			// the cap, not only when exactly equal to it.
			return value >= chargeDo.Gain_max;
		}
	}
}
