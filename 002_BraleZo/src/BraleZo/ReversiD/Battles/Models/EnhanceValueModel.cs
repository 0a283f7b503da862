/*
 * Stores multipliers per skill type, each tagged with the adding skill's unique id and primary
 * flag, and combines the ones that match a given skill. Add appends entries without deduplication.
 * GetEnhanceTotal returns the product of the matching values, and Calc hands separate products of
 * the raising and lowering values to a callback. Both give 1 when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using BraleZo.ReversiD.Common;
using UniLinq;

namespace BraleZo.ReversiD.Battles.Models
{
	public class EnhanceValueModel
	{
		readonly Dictionary<SkillType, List<EnhanceValue>> _enhancedValues = new Dictionary<SkillType, List<EnhanceValue>>();

		[StructLayout(LayoutKind.Sequential)]
		struct EnhanceValue  
		{
			public string UqId{ get; set; }
			public float Value{ get; set; }
			public bool IsPrimarySkill{ get; set; }
		}

		public void Add(Skills.ISkill skill, float value)
		{
			var skillType = skill.Type;
			if (!_enhancedValues.ContainsKey(skillType)) 
			{
				_enhancedValues[skillType] = new List<EnhanceValue> ();
			}

			_enhancedValues [skillType].Add (new EnhanceValue 
			                                 {
				UqId = skill.UqId,
				IsPrimarySkill = skill.IsPrimary,
				Value = value
			});
		}

		public float GetEnhanceTotal(Skills.ISkill skill)
		{
			var res = 1.0f;
			if (!_enhancedValues.ContainsKey (skill.Type)) {
				return res;
			}

			// Only entries with the same unique id and primary flag count; for example, values 1.5
			// and 0.8 give 1.2.
			var values =
				_enhancedValues [skill.Type].Where (
					ev => ev.UqId == skill.UqId && ev.IsPrimarySkill == skill.IsPrimary).Select(ev => ev.Value).ToList();

			if (values.Count == 0)
				return res;

			if (values.Count == 1)
				return values[0];

			res = values.Aggregate((a, b) => a * b);

			return res;
		}

		public void Calc(Skills.ISkill skill, Action<float, float> callback)
		{
			var bonus = 1.0f;
			var penalty = 1.0f;
			if (!_enhancedValues.ContainsKey (skill.Type))
			{
				callback(1,1);
				return;
			}

			_enhancedValues [skill.Type].Where (
				ev => ev.UqId == skill.UqId && ev.IsPrimarySkill == skill.IsPrimary)
				.Select (ev => ev.Value).ToList ().ForEach ( v => {
					// A value of exactly 1 goes to the bonus side; with 1.5 and 0.8 the callback
					// receives bonus 1.5 and penalty 0.8.
					if (v >= 1) {
						bonus *= v;
					} else {
						penalty *= v;
					}
				});

			callback(bonus, penalty);
		}
	}
}
