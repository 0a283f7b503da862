/*
 * Keeps one ChargeDO per skill unique id, created when a charge-type skill is registered together
 * with its start turn. Later lookups return the current charged value or test a value against that
 * skill's cap, both through ChargeDOCalclator. A lookup by an unregistered id logs an error and
 * returns a neutral result instead of throwing. The dictionary round-trips through Json.NET via
 * the JsonProperty field and the JsonConstructor, and Clone builds an independent copy.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using SimpleJSON;
using BraleZo.ReversiD.Models;


namespace BraleZo.ReversiD.Battles.Models {
	/// <summary>
	/// スキル上昇値の保存場所
	/// </summary>
	public class ChargedValueRegistry {

		/// <summary>
		/// Keyed by the skill's UqId, and holds at most one entry per skill.
		/// </summary>
		[JsonProperty]
		private readonly Dictionary<string, ChargeDO> _chargedValues = new Dictionary<string, ChargeDO>();

		/// <summary>
		/// C'tor
		/// </summary>
		public ChargedValueRegistry() { }

		/// <summary>
		/// C'tor
		/// </summary>
		/// <param name="chargedValues"></param>
		[JsonConstructor]
		public ChargedValueRegistry(Dictionary<string, ChargeDO> chargedValues) {
			// Stores the given dictionary itself rather than a copy, so later changes made by
			// either holder are seen by both.
			_chargedValues = chargedValues;
		}

		/// <summary>
		/// 新しいスキルを登録する（主にクライアント用）
		/// </summary>
		/// <param name="skillDef"></param>
		public void AddChargeSkill(ISkillDef skillDef, int startTurnCount) {
			// Skills that are not charge type are logged and ignored, so the registry holds only
			// charge skills.
			if (!SkillUtils.IsChargeType(skillDef)) {
				UnityEngine.Debug.LogError(string.Format("{0} is not charge type.", skillDef.Id));
				return;
			}
			
			var uqid = skillDef.UqId;
			// A second registration of the same id is rejected, so the first start turn is kept
			// and never reset.
			if (_chargedValues.ContainsKey(uqid)) {
				UnityEngine.Debug.LogError(string.Format("{0} is already registered.", uqid));
				return;
			}
			
			_chargedValues.Add(uqid, ChargeDOFactory.Create(skillDef, startTurnCount));
		}

		/// <summary>
		/// post用に使用する
		/// </summary>
		/// <param name="skillUqId"></param>
		/// <returns></returns>
		public bool HasChargedValue(string skillUqId) {
			return _chargedValues.ContainsKey(skillUqId);
		}
		
		/// <summary>
		/// 現在の上昇値を取得する
		/// </summary>
		/// <param name="skillUqId"></param>
		/// <returns></returns>
		public float GetChargedValue(string skillUqId, int currentTurnCount) {
			// An unknown id yields 1.0, the same value the calculator returns for an invalid turn,
			// so callers cannot tell the two cases apart.
			if (!_chargedValues.ContainsKey(skillUqId)) {
				UnityEngine.Debug.LogError(string.Format("{0} is not registered.", skillUqId));
				return 1.0F;
			}
			
			var chargeDo = _chargedValues[skillUqId];
			return ChargeDOCalclator.GetChargedValue(chargeDo, currentTurnCount);
		}

		/// <summary>
		/// 升段の上限に達したか判定
		/// </summary>
		/// <param name="skillUqId"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public bool IsMax(string skillUqId, float value) {
			// An unknown id counts as not at the maximum.
			if (!_chargedValues.ContainsKey(skillUqId)) {
				UnityEngine.Debug.LogError(string.Format("{0} is not registered.", skillUqId));
				return false;
			}

			var chargeDo = _chargedValues[skillUqId];
			return ChargeDOCalclator.IsMax(chargeDo, value);
		}
		
		/// <summary>
		/// 管理から削除する
		/// </summary>
		/// <param name="skillUqId"></param>
		public bool RemoveChargeSkill(string skillUqId) {
			// Returns false with a log for an unknown id, otherwise the result of
			// Dictionary.Remove.
			if (!_chargedValues.ContainsKey(skillUqId)) {
				UnityEngine.Debug.LogError(string.Format("{0} is not registered.", skillUqId));
				return false;
			}
			
			return _chargedValues.Remove(skillUqId);
		}

		/// <summary>
		/// clone
		/// </summary>
		/// <returns></returns>
		public ChargedValueRegistry Clone() {
			var clone = new ChargedValueRegistry();
			
			// Takes a snapshot of the keys and copies each ChargeDO through its copy constructor,
			// so the clone has its own dictionary and its own entries.
			_chargedValues.Keys.ToList().ForEach( uqid => {
				clone._chargedValues.Add(uqid, new ChargeDO(_chargedValues[uqid]));
			});
			
			return clone;
		}
	}
}
