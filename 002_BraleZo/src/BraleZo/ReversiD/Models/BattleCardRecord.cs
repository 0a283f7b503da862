/*
 * Flattens a card into its serialized stats, keeping UqId only for in-memory lookups.
 */
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Models
{
	public class BattleCardRecord
	{
		[JsonIgnore]
		public string UqId;
		[JsonProperty("id")]
		public string CharaId;
		[JsonProperty("l")]
		public int Level;
		[JsonProperty("atk")]
		public int ATK;
		[JsonProperty("sl")]
		public int SkillLevel;
		[JsonProperty("cl")]
		public int ComboLevel;

		public BattleCardRecord(ICard card)
		{
			this.UqId = card.UqId;
			this.CharaId = card.Id;
			this.Level = card.Level;
			this.ATK = card.ATK;
			// -1 marks a missing primary or secondary skill, and the ShouldSerialize methods below
			// then leave sl or cl out of the JSON.
			this.SkillLevel = card.Skill_Primary == null ? -1 : card.Skill_Primary.Level;
			this.ComboLevel = card.Skill_Secondary == null ? -1 : card.Skill_Secondary.Level;
		}

		public bool ShouldSerializeSkillLevel()
		{
			return SkillLevel >= 0;
		}

		public bool ShouldSerializeComboLevel()
		{
			return ComboLevel >= 0;
		}
	}
}
