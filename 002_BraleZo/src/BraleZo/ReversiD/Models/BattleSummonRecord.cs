/*
 * Records a summoned card's chara index and target cell. It also remembers the unique id of the
 * summon's primary skill, so a later skill record can be attached to it.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Models
{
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

		private string primarySkillUqId = null;

		public BattleSummonRecord(SummonInfo summonInfo, BattleDeckRecord deck)
		{
			Chara = deck.GetCardIndex(summonInfo.Summoned.UqId);
			X = summonInfo.TargetCell.Location.Col;
			Y = summonInfo.TargetCell.Location.Row;
			
			if (summonInfo.CreatedSkill_Primary != null)
			{
				primarySkillUqId = summonInfo.CreatedSkill_Primary.UqId;
			}
		}
		
		public bool FindAndSetSummonedSkillRecord(string uqId, BattleSkillRecord skillRecord)
		{
			// With no created primary skill, no record ever matches. A match sets Skill, replacing
			// any earlier one.
			if (primarySkillUqId != null && primarySkillUqId == uqId)
			{
				Skill = skillRecord;
				return true;
			}
			
			return false;
		}
		
		//
		// Json
		//
		public bool ShouldSerializeSkill() { return Skill != null; }
	}
}
