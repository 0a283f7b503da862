/*
 * Records one skill activation and the values it produced. Each numeric value is a property whose
 * setter also raises a has-flag, and the matching ShouldSerialize method writes the value only
 * when that flag is set. This means an explicit 0 is written but a value never set is not. IsCombo
 * and UqId stay out of JSON and let callers match a record back to a skill. A record can carry
 * summon records, which in turn receive the summoned cards' skill records.
 */
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Models
{
	public class BattleSkillRecord
	{
		[JsonProperty("ci")]
		public string Chara;
		
		[JsonProperty("s")]
		public string Skill;

		[JsonProperty("vb")]
		public float Buff
		{
			get { return buff; }
			set
			{
				buff = value;
				hasBuff = true;
			}
		}
		private bool hasBuff = false;

		[JsonProperty("vd")]
		public int SkillDamage
		{
			get { return skillDamage; }
			set
			{
				skillDamage = value;
				hasSkillDamage = true;
			}
		}
		private bool hasSkillDamage = false;
		
		[JsonProperty("vh")]
		public int SkillHeal
		{
			get { return skillHeal; }
			set
			{
				skillHeal = value;
				hasSkillHeal = true;
			}
		}
		private bool hasSkillHeal = false;
		
		[JsonProperty("vp")]
		public int SkillPoison
		{
			get { return skillPoison; }
			set
			{
				skillPoison = value;
				hasSkillPoison = true;
			}
		}
		private bool hasSkillPoison = false;
		
		[JsonProperty("vpth")]
		public int SkillPoisonToHeal
		{
			get { return skillPoisonToHeal; }
			set
			{
				skillPoisonToHeal = value;
				hasSkillPoisonToHeal = true;
			}
		}
		private bool hasSkillPoisonToHeal = false;
		
		[JsonProperty("vhtp")]
		public int SkillHealToPoison
		{
			get { return skillHealToPoison; }
			set
			{
				skillHealToPoison = value;
				hasSkillHealToPoison = true;
			}
		}
		private bool hasSkillHealToPoison = false;
		
		[JsonProperty("alt")]
		public BattleAltEffectRecord AltEffect;
		
		[JsonProperty("ss")]
		public BattleSummonRecord[] SummonSet;
		
		[JsonProperty("cod")]
		public int CompensationDamage
		{
			get { return compensationDamage; }
			set
			{
				compensationDamage = value;
				hasCompensationDamage = true;
			}
		}
		private bool hasCompensationDamage = false;
		
		[JsonIgnore]
		public bool IsCombo = false;
		
		private float buff = 0;
		private int skillDamage = 0;
		private int skillHeal = 0;
		private int skillPoison = 0;
		private int skillPoisonToHeal = 0;
		private int skillHealToPoison = 0;
		private int compensationDamage = 0;
		
		[JsonIgnore]
		public string UqId;

		/// <summary>
		/// IsCombo is the inverse of the skill's primary flag. The chara index is looked up by the
		/// skill's unique id.
		/// </summary>
		public BattleSkillRecord(ISkill skill, BattleDeckRecord deck)
		{
			Skill = skill.Id;
			Chara = deck.GetCardIndex(skill.UqId);
			IsCombo = !skill.IsPrimary;
			
			UqId = skill.UqId;
		}
		
		// アンデッドが置いた時にドレインスキルをヒールから毒に変換
		public void ConvertDrainSkillByUndead()
		{
			// A drain is recognised by both damage and heal having been set. The heal moves to
			// SkillHealToPoison and its flag is cleared so vh is no longer written; for example,
			// vd 30 and vh 30 become vd 30 and vhtp 30.
			if (hasSkillDamage && hasSkillHeal)
			{
				SkillHealToPoison = skillHeal;
				
				hasSkillHeal = false;
				skillHeal = 0;
			}
		}
		
		public bool IsSameSkill(ISkill skill)
		{
			// Matches on both unique id and primary/combo role, so a primary record and a combo
			// record of the same skill are told apart.
			return UqId == skill.UqId && IsCombo == !skill.IsPrimary;
		}
		
		public bool FindAndSetSummonedSkillRecord(string uqId, BattleSkillRecord skillRecord)
		{
			// Returns true at the first summon record that accepts the skill record. It returns
			// false when SummonSet is null or nothing matches.
			if (SummonSet != null)
			{
				foreach (var summonRecord in SummonSet)
				{
					if (summonRecord.FindAndSetSummonedSkillRecord(uqId, skillRecord))
					{
						return true;
					}
				}	
			}
			
			return false;
		}

		//
		// Json
		//
		public bool ShouldSerializeBuff() { return hasBuff; }
		public bool ShouldSerializeSkillDamage() { return hasSkillDamage; }
		public bool ShouldSerializeSkillHeal() { return hasSkillHeal; }
		public bool ShouldSerializeSkillPoison() { return hasSkillPoison; }
		public bool ShouldSerializeSkillPoisonToHeal() { return hasSkillPoisonToHeal; }
		public bool ShouldSerializeSkillHealToPoison() { return hasSkillHealToPoison; }
		public bool ShouldSerializeAltEffect() { return AltEffect != null; }
		public bool ShouldSerializeSummonSet() { return SummonSet != null; }
		public bool ShouldSerializeCompensationDamage() { return hasCompensationDamage; }
	}
}
