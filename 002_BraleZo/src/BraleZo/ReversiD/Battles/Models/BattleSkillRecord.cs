/*
 * Holds the skill records nested in a placement record: a fired skill with optional effect values,
 * alternate effects, summons and cell changes, plus skills fired from the opponent's side. Each
 * numeric value sits behind a property whose setter raises a has-flag. The matching
 * ShouldSerialize method writes the value only once it was assigned, so an explicit zero is still
 * logged while an untouched value is left out. FindAndSetSummonedSkillRecord walks a skill's
 * summons and attaches a later skill record to the summon whose created primary skill has the same
 * unique id.
 */
using System.Linq;
using Newtonsoft.Json;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Battles.Models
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
			get
			{
				return this.buff;
			}
			set
			{
				this.buff = value;
				this.hasBuff = true;
			}
		}

		[JsonProperty("vd")]
		public int SkillDamage
		{
			get
			{
				return this.skillDamage;
			}
			set
			{
				this.skillDamage = value;
				this.hasSkillDamage = true;
			}
		}

		[JsonProperty("vh")]
		public int SkillHeal
		{
			get
			{
				return this.skillHeal;
			}
			set
			{
				this.skillHeal = value;
				this.hasSkillHeal = true;
			}
		}

		[JsonProperty("vp")]
		public int SkillPoison
		{
			get
			{
				return this.skillPoison;
			}
			set
			{
				this.skillPoison = value;
				this.hasSkillPoison = true;
			}
		}

		[JsonProperty("vpth")]
		public int SkillPoisonToHeal
		{
			get
			{
				return this.skillPoisonToHeal;
			}
			set
			{
				this.skillPoisonToHeal = value;
				this.hasSkillPoisonToHeal = true;
			}
		}

		[JsonProperty("vhtp")]
		public int SkillHealToPoison
		{
			get
			{
				return this.skillHealToPoison;
			}
			set
			{
				this.skillHealToPoison = value;
				this.hasSkillHealToPoison = true;
			}
		}

		[JsonProperty("alt")]
		public BattleAltEffectRecord AltEffect;

		[JsonProperty("ss")]
		public BattleSummonRecord[] SummonSet;

		[JsonProperty("cod")]
		public int CompensationDamage
		{
			get
			{
				return this.compensationDamage;
			}
			set
			{
				this.compensationDamage = value;
				this.hasCompensationDamage = true;
			}
		}

		/// <summary>
		/// Kept out of the JSON; IsSameSkill matches on it.
		/// </summary>
		[JsonIgnore]
		public string UqId;

		[JsonIgnore]
		public bool IsCombo;

		[JsonIgnore]
		public bool IsClockBomb;

		[JsonIgnore]
		public bool IsEffectEmpty;

		private bool hasBuff;

		private bool hasSkillDamage;

		private bool hasSkillHeal;

		private bool hasSkillPoison;

		private bool hasSkillPoisonToHeal;

		private bool hasSkillHealToPoison;

		private bool hasCompensationDamage;

		private float buff;

		private int skillDamage;

		private int skillHeal;

		private int skillPoison;

		private int skillPoisonToHeal;

		private int skillHealToPoison;

		private int compensationDamage;

		public BattleSkillRecord(ISkill skill, BattleDeckRecord deck)
		{
			this.Skill = skill.Id;
			// For unique ids containing "_comp", the skill's Name is logged instead of its Id.
			if (skill.UqId.Contains("_comp"))
			{
				this.Skill = skill.Name;
			}
			this.Chara = deck.GetCardIndex(skill.UqId);
			// Non-primary skills count as combos; BattleSetRecord.AddSkillRecord routes records by
			// this flag.
			this.IsCombo = !skill.IsPrimary;
			// True either for a ClockBombDef definition or for a unique id containing "_conv".
			this.IsClockBomb = (skill.SkillDef is ClockBombDef || skill.UqId.Contains("_conv"));
			this.UqId = skill.UqId;
		}

		public void ConvertDrainSkillByUndead()
		{
			// Applies only to records with both damage and heal set. The heal moves to
			// SkillHealToPoison and its flag and value are cleared, so "vh" is no longer written
			// and GetHealSum stops counting it. For example, damage 30 and heal 15 become damage
			// 30 and heal-to-poison 15.
			if (this.hasSkillDamage && this.hasSkillHeal)
			{
				this.SkillHealToPoison = this.skillHeal;
				this.hasSkillHeal = false;
				this.skillHeal = 0;
			}
		}

		public bool IsSameSkill(ISkill skill)
		{
			// The same skill counts as different when recorded once as primary and once as combo.
			return this.UqId == skill.UqId && this.IsCombo == !skill.IsPrimary;
		}

		public bool FindAndSetSummonedSkillRecord(string uqId, BattleSkillRecord skillRecord)
		{
			if (this.SummonSet != null)
			{
				BattleSummonRecord[] summonSet = this.SummonSet;
				// Stops at the first summon that accepts the record, so only one summon gets it.
				for (int i = 0; i < summonSet.Length; i++)
				{
					BattleSummonRecord summonRecord = summonSet[i];
					if (summonRecord.FindAndSetSummonedSkillRecord(uqId, skillRecord))
					{
						return true;
					}
				}
			}
			return false;
		}

		public bool ShouldSerializeBuff()
		{
			return this.hasBuff;
		}

		public bool ShouldSerializeSkillDamage()
		{
			return this.hasSkillDamage;
		}

		public bool ShouldSerializeSkillHeal()
		{
			return this.hasSkillHeal;
		}

		public bool ShouldSerializeSkillPoison()
		{
			return this.hasSkillPoison;
		}

		public bool ShouldSerializeSkillPoisonToHeal()
		{
			return this.hasSkillPoisonToHeal;
		}

		public bool ShouldSerializeSkillHealToPoison()
		{
			return this.hasSkillHealToPoison;
		}

		public bool ShouldSerializeAltEffect()
		{
			return this.AltEffect != null;
		}

		public bool ShouldSerializeSummonSet()
		{
			return this.SummonSet != null;
		}

		public bool ShouldSerializeCompensationDamage()
		{
			return this.hasCompensationDamage;
		}
	}

	public class BattleAltEffectRecord
	{
		[JsonProperty("effect")]
		public float Effect;

		[JsonProperty("avoid")]
		public string[] Avoid;

		[JsonProperty("cc")]
		public BattleCellChangeRecord[] CellChange;

		[JsonProperty("lock")]
		public string Lock;

		[JsonProperty("target")]
		public string Target;

		public BattleAltEffectRecord()
		{
		}

		public bool ShouldSerializeEffect()
		{
			// Unlike the flag-backed values, Effect is omitted whenever it equals exactly 0.
			return this.Effect != 0f;
		}

		public bool ShouldSerializeAvoid()
		{
			return this.Avoid != null;
		}

		public bool ShouldSerializeCellChange()
		{
			return this.CellChange != null;
		}

		public bool ShouldSerializeLock()
		{
			return this.Lock != null;
		}

		public bool ShouldSerializeTarget()
		{
			return this.Target != null;
		}
	}

	public class BattleSummonRecord
	{

		[JsonProperty("ci")]
		public string Chara;

		[JsonProperty("x")]
		public int X;

		[JsonProperty("y")]
		public int Y;

		[JsonProperty("s")]
		public BattleSkillRecord Skill;

		/// <summary>
		/// Stays null when the summon created no primary skill; such a summon never matches in
		/// FindAndSetSummonedSkillRecord.
		/// </summary>
		private string primarySkillUqId;

		public BattleSummonRecord(SummonInfo summonInfo, BattleDeckRecord deck)
		{
			this.Chara = deck.GetCardIndex(summonInfo.Summoned.UqId);
			this.X = summonInfo.TargetCell.Location.Col;
			this.Y = summonInfo.TargetCell.Location.Row;
			if (summonInfo.CreatedSkill_Primary != null)
			{
				this.primarySkillUqId = summonInfo.CreatedSkill_Primary.UqId;
			}
		}

		public bool FindAndSetSummonedSkillRecord(string uqId, BattleSkillRecord skillRecord)
		{
			if (this.primarySkillUqId != null && this.primarySkillUqId == uqId)
			{
				this.Skill = skillRecord;
				return true;
			}
			return false;
		}

		public bool ShouldSerializeSkill()
		{
			return this.Skill != null;
		}
	}

	public class BattleCellChangeRecord
	{

		[JsonProperty("x")]
		public int X;

		[JsonProperty("y")]
		public int Y;

		[JsonProperty("to")]
		public string To;

		public BattleCellChangeRecord(ModificationInfo info, Region skillRegion)
		{
			this.X = info.cell.Col;
			this.Y = info.cell.Row;
			// A change to empty wins over tribe and special type and gets no side suffix.
			if (info.toEmpty)
			{
				this.To = "empty";
			}
			else
			{
				// A tribe change is checked before the special type, so a known tribe decides the
				// tag even when a special type is also set.
				if (info.tribe != Tribe.UNKNOWN)
				{
					if (info.tribe == Tribe.GOD)
					{
						this.To = "god";
					}
					else
					{
						if (info.tribe == Tribe.DEMON)
						{
							this.To = "demon";
						}
						else
						{
							if (info.tribe == Tribe.DRAGON)
							{
								this.To = "dragon";
							}
							else
							{
								if (info.tribe == Tribe.ALL)
								{
									this.To = "charabuff";
								}
								else
								{
									this.To = string.Empty;
								}
							}
						}
					}
				}
				else
				{
					if (info.special != SpecialCellType.UNKNOWN)
					{
						switch (info.special)
						{
						case SpecialCellType.HEAL:
							this.To = "heal"; break;
						case SpecialCellType.DMG_A:
							this.To = "dmgA"; break;
						case SpecialCellType.DMG_B:
							this.To = "dmgB"; break;
						case SpecialCellType.SAVOID:
							this.To = "savoid"; break;
						case SpecialCellType.QUESTION:
							this.To = "question"; break;
						default:
							this.To = string.Empty; break;
						}
					}
				}
				// Any owner other than BOTH adds a suffix relative to the skill's region. For
				// example, a heal cell owned by that region gives "heal_self".
				if (info.owner != Region.BOTH)
				{
					if (skillRegion == info.owner)
					{
						this.To += "_self";
					}
					else
					{
						this.To += "_enemy";
					}
				}
			}
		}
	}

	public class BattleOpponentsSkillRecord
	{

		[JsonProperty("ci")]
		public string Chara;

		[JsonProperty("s")]
		public string Skill;

		[JsonProperty("d")]
		public int SkillDamage
		{
			get
			{
				return this.skillDamage;
			}
			set
			{
				this.skillDamage = value;
				this.hasSkillDamage = true;
			}
		}

		[JsonProperty("v")]
		public float Value
		{
			get
			{
				return this._value;
			}
			set
			{
				this._value = value;
				this.hasValue = true;
			}
		}

		private bool hasSkillDamage;

		private bool hasValue;

		private float _value;

		private int skillDamage;

		/// <summary>
		/// Damage and value start unset and are omitted until their setters are called.
		/// </summary>
		public BattleOpponentsSkillRecord(ISkill skill, BattleDeckRecord deck)
		{
			this.Skill = skill.Id;
			this.Chara = deck.GetCardIndex(skill.UqId);
		}

		public bool ShouldSerializeSkillDamage()
		{
			return this.hasSkillDamage;
		}

		public bool ShouldSerializeValue()
		{
			return this.hasValue;
		}
	}
}
