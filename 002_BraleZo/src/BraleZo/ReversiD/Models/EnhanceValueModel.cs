/*
 * Collects enhancement multipliers per skill type and combines them for one skill. Add stores the
 * skill's UqId, IsPrimary flag and value under its type, and entries are never removed. Both
 * readers keep only entries whose UqId and IsPrimary match the queried skill. GetEnhanceTotal
 * multiplies all matches into one factor. Calc splits the matches into a bonus product of values
 * of 1 or more and a penalty product of values below 1.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills.Effects;

namespace BraleZo.ReversiD.Models
{
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// EnhanceValueクラス
	/// </summary>
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	public class EnhanceValueModel
	{

		/////////////////////////////////////////////////////////////////////////////////////////////////////
		// メンバ
		// ======================================================================
		/// <summary>
		/// エンハンス済みの値
		/// </summary>
		private readonly Dictionary<SkillType, List<EnhanceValue>> _enhancedValues
			= new Dictionary<SkillType, List<EnhanceValue>>();


		/////////////////////////////////////////////////////////////////////////////////////////////////////
		// コンストラクタ
		// ======================================================================
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/////////////////////////////////////////////////////////////////////////////////////////////////////
		public EnhanceValueModel() {
		}


		/////////////////////////////////////////////////////////////////////////////////////////////////////
		// メソッド
		// ======================================================================
		/// <summary>
		/// スキルを追加
		/// </summary>
		/////////////////////////////////////////////////////////////////////////////////////////////////////
		public void Add(ISkill skill, float value) {
			// Entries are grouped by skill type first. A matching UqId under a different type is
			// never found by the readers.
			var type = skill.Type;
			if (!_enhancedValues.ContainsKey(type)) {
				_enhancedValues[type] = new List<EnhanceValue>();
			}
			// Duplicates are kept, so adding the same skill twice makes its value count twice in
			// every product.
			_enhancedValues[type].Add(new EnhanceValue { UqId = skill.UqId, IsPrimarySkill = skill.IsPrimary, Value=value }) ;
		}


		/////////////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// 補正値の合計値を取得する
		/// </summary>
		/////////////////////////////////////////////////////////////////////////////////////////////////////
		public float GetEnhanceTotal(ISkill skill) {
			// 1 is the neutral factor returned when nothing matches.
			float bonus = 1f;
			if (!_enhancedValues.ContainsKey(skill.Type)) {
				return bonus;
			}
			var values = _enhancedValues[skill.Type]
						.Where(ev => ev.UqId == skill.UqId && ev.IsPrimarySkill == skill.IsPrimary)
						.Select(ev => ev.Value).ToList();
			if (values.Count == 0) {
				return bonus;
			}
			if (values.Count == 1) {
				return values[0];
			}
			// The product covers every matching entry. For example, 1.2 and 0.5 give 0.6.
			bonus = values.Aggregate((float a, float b) => { return a * b; });
			return bonus;
		}

		/////////////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// 補正値を計算する
		/// </summary>
		/////////////////////////////////////////////////////////////////////////////////////////////////////
		public void Calc(ISkill skill, Action<float, float> callback) {

			// Each product starts at 1, so a side with no entries reports 1.
			float bonus = 1f, penalty = 1f;
			if (!_enhancedValues.ContainsKey(skill.Type)) {
				callback(1f, 1f);
				return;
			}

			var values = _enhancedValues[skill.Type]
						.Where(ev => ev.UqId == skill.UqId && ev.IsPrimarySkill == skill.IsPrimary)
						.Select(ev => ev.Value).ToList();
			// A value of exactly 1 goes to the bonus side. For example, 1.2, 0.5 and 1.5 give
			// bonus 1.8 and penalty 0.5.
			values.ForEach((float v) => { if (v >= 1) { bonus *= v; } else { penalty *= v; } });
			callback(bonus, penalty);
		}



		/// <summary>
		/// A struct holding one recorded value. The LINQ filters compare its UqId and
		/// IsPrimarySkill against the queried skill.
		/// </summary>
		private struct EnhanceValue {
			public string UqId { get; set; }
			public float Value { get; set; }
			public bool IsPrimarySkill { get; set; }
		}


	} // class : EnhanceValueModel


}
