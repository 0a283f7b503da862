/*
 * Parses a before/after stamina pair and a battle number, which defaults to null, from a JSON
 * node.
 */
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutablePvPBattleReadyModel : AppModel 
	{
		public ImmutablePvPBattleReadyModel(JSONNode node)
		{
			Parse(node);
		}

		public ImmutableBeforeAfterModel<int> Stamina { get; private set; }
		public string PvPBattleNo { get; private set; }

		private void Parse(JSONNode node)
		{
			// Stamina stays null unless ValidateJSONValue accepts stamina_before, so callers must
			// null-check it.
			if (ValidateJSONValue(node, "stamina_before"))
			{
				Stamina = new ImmutableBeforeAfterModel<int>(node, "stamina", 0);
			}

			PvPBattleNo= ParseJSONValue<string>(node, "pvp_battle_no", null);
		}
	}
}
