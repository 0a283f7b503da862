/*
 * Accumulates one entry's damage, split into base, primary-skill and combo parts and keyed by
 * UniqueId and Index.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using Newtonsoft.Json;
using System;

namespace BraleZo.ReversiD.Models
{
	public class DamageDataObject
	{
		public DamageDataObject()
		{
		}

		/// <summary>
		/// The damage totals start at 0, and only AddDamage changes them afterwards.
		/// </summary>
		public DamageDataObject(string uniqueId, int index)
		{
			this.Index = index;
			this.UniqueId = uniqueId;
		}

		/// <summary>
		/// Newtonsoft.Json uses this constructor when deserializing, matching its parameters to the
		/// JSON property names.
		/// </summary>
		[JsonConstructor]
		public DamageDataObject(string uniqueId, int index, float baseDamage, float skillDamage, float comboDamage)
		{
			this.Index = index;
			this.UniqueId = uniqueId;
			this.BaseDamage = baseDamage;
			this.SkillDamage = skillDamage;
			this.ComboDamage = comboDamage;
		}

		public int Index { get; private set; }

		public string UniqueId { get; private set; }

		public float BaseDamage { get; private set; }

		public float SkillDamage { get; private set; }

		public float ComboDamage { get; private set; }

		public void AddDamage(float damage)
		{
			this.BaseDamage += damage;
		}

		public void AddDamage(ISkill iSkill, float damage)
		{
			// Primary skills add to SkillDamage and any other skill adds to ComboDamage; for
			// example, 20 from a non-primary skill raises ComboDamage by 20.
			if (iSkill.IsPrimary)
			{
				this.SkillDamage += damage;
			}
			else
			{
				this.ComboDamage += damage;
			}
		}

		public override string ToString()
		{
			return string.Format("[DamageDataModel: UniqueId={0}, BaseDamage={1}, SkillDamage={2}, ComboDamage={3}]", new object[]
			{
				this.UniqueId,
				this.BaseDamage,
				this.SkillDamage,
				this.ComboDamage
			});
		}


	}
}
