/*
 * Holds the column and row of a board cell where a back-stage card's skill became enabled.
 */
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Models
{
	public class BattleBackStageCardSkillEnableRecord
	{
		[JsonProperty("x")]
		public int X;
		[JsonProperty("y")]
		public int Y;

		public BattleBackStageCardSkillEnableRecord(ILocation location)
		{
			this.X = location.Col;
			this.Y = location.Row;
		}
	}
}
