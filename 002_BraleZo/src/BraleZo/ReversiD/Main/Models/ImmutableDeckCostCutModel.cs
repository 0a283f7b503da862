/*
 * Reads one cost-cut entry from JSON: a numeric type, a rarity (Rarity.UNKNOWN when not parsed),
 * the cost reduction and a card id. The values are fixed once construction finishes, since every
 * setter is private.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutableDeckCostCutModel : AppModel
	{
		public ImmutableDeckCostCutModel(JSONNode node)
		{
			Parse(node);
		}

		public int			Type					{ get; private set; }
		public Rarity		Rarity					{ get; private set; }
		public int			CostCut					{ get; private set; }
		public string		CardId					{ get; private set; }

		private void Parse(JSONNode node)
		{
			Type		= ParseJSONValue<int>(node, "type");
			Rarity		= ParseEnum(node, "rarity", Rarity.UNKNOWN);
			CostCut		= ParseJSONValue<int>(node, "cost_cut");
			CardId		= ParseJSONValue<string>(node, "card_id");
		}
	}
}
