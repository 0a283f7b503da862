/*
 * Stores a combo-enabled board cell as column and row, plus the deck index strings of the cards
 * that form the combo.
 */
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Models
{
	public class BattleBackStageCardComboEnableRecord
	{
		[JsonProperty("x")]
		public int X;
		[JsonProperty("y")]
		public int Y;
		[JsonProperty("ci")]
		public string[] Chara;

		public BattleBackStageCardComboEnableRecord(ILocation location, string[] charaIndices)
		{
			this.X = location.Col;
			this.Y = location.Row;
			this.Chara = charaIndices;
		}
	}
}
