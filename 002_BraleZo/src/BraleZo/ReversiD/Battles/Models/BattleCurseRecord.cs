/*
 * Records a curse on a character together with the character that caused it and which side ("h"
 * for host, "g" otherwise) owned that source.
 */
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Battles.Models
{
	public class BattleCurseRecord
	{

		[JsonProperty("ci")]
		public string Chara;

		[JsonProperty("sow")]
		public string SourceOwner;

		[JsonProperty("sch")]
		public string SourceChara;

		public BattleCurseRecord(string chara, string ownerChara, bool isOwnerHost)
		{
			this.Chara = chara;
			this.SourceOwner = ((!isOwnerHost) ? "g" : "h");
			this.SourceChara = ownerChara;
		}
	}
}
