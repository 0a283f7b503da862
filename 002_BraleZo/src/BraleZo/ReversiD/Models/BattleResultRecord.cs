/*
 * Sums up one placement's damage and healing outcome. It is filled once at construction, from the
 * visitor's computed values and from totals worked out by the set and turn records.
 */
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Models
{
	public class BattleResultRecord
	{
		[JsonProperty("d")]
		public int Damage;
		
		[JsonProperty("sd")]
		public int SkillDamage;
		
		[JsonProperty("pd")]
		public int PoisonDamage;
		
		[JsonProperty("h")]
		public int Heal;
		
		[JsonProperty("ch")]
		public int ContinuousHeal;
		
		[JsonProperty("td")]
		public int TrapDamage;
		
		[JsonProperty("cd")]
		public int CounterDamage;
		
		[JsonProperty("pdth")]
		public int PosonDamageToHeal;
		
		[JsonProperty("htpd")]
		public int HealToPoisonDamage;
		
		[JsonProperty("cod")]
		public int CompensationDamage;

		public BattleResultRecord(GameMaster gameMaster, ModelVisitor modelVisitor, BattleSetRecord setRecord, BattleTurnRecord turnRecord)
		{
			this.Damage = modelVisitor.ATK_WithProtection;
			this.PoisonDamage = modelVisitor.PoisonDMG_ToOpponent;
			// The drain value counts as skill damage and is added to the protected skill damage.
			this.SkillDamage = modelVisitor.SkillDMG_WithProtection + modelVisitor.DrainValue;
			this.Heal = setRecord.GetHealSum();
			this.ContinuousHeal = turnRecord.GetContinuousHealSum();
			// Trap and counter totals come from the opponent-skill lists on the set record. They
			// are 0 when those lists are empty.
			this.TrapDamage = setRecord.GetOpponentTrapDamageSum();
			this.CounterDamage = setRecord.GetOpponentCounterDamageSum();
			this.PosonDamageToHeal = modelVisitor.PoisonToHeal_ToOpponent;
			// Heal converted to poison from both the normal source and the drain source is added
			// into one field.
			this.HealToPoisonDamage = modelVisitor.HealToPoison_ToSelf + modelVisitor.DrainHealToPoison_ToSelf;
			this.CompensationDamage = modelVisitor.Sacrifice;
		}
	}
}
