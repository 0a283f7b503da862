/*
 * Records a skill fired by the opponent's side. It stores the skill id and the card index that the
 * deck finds for the skill's unique id.
 */
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Models
{
	public class BattleOpponentsSkillRecord
	{
		[JsonProperty("ci")]
		public string Chara;
		
		[JsonProperty("s")]
		public string Skill;
		
		/// <summary>
		/// Any assignment, even 0, sets the flag, so the value is written. A value that is never
		/// set is left out of the JSON, and Value below works the same way.
		/// </summary>
		[JsonProperty("d")]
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
		
		[JsonProperty("v")]
		public float Value
		{
			get { return _value; }
			set
			{
				_value = value;
				hasValue = true;
			}
		}
		private bool hasValue = false;
		
		private int skillDamage = 0;
		private float _value = 0;

		public BattleOpponentsSkillRecord(ISkill skill, BattleDeckRecord deck)
		{
			Skill = skill.Id;
			Chara = deck.GetCardIndex(skill.UqId);
		}
		
		//
		// Json
		//
		public bool ShouldSerializeSkillDamage() { return hasSkillDamage; }
		public bool ShouldSerializeValue() { return hasValue; }
	}
}
