/*
 * Holds an alternative skill effect for the battle record, serialized with Newtonsoft.Json. Each
 * ShouldSerialize method leaves its field out of the output while it is unset.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Models
{
	public class BattleAltEffectRecord
	{
		/// <summary>
		/// Zero counts as unset, so an effect of exactly 0 is never written.
		/// </summary>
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
		
		//
		// Json
		//
		public bool ShouldSerializeEffect() { return Effect != 0; }
		public bool ShouldSerializeAvoid() { return Avoid != null; }
		public bool ShouldSerializeCellChange() { return CellChange != null; }
		public bool ShouldSerializeLock() { return Lock != null; }
		public bool ShouldSerializeTarget() { return Target != null; }
	}
}
