/*
 * Reads stamina values from a JSON node once, in the constructor: current and maximum stamina,
 * recovery speed and first recovery time, each defaulting to zero when its key is missing.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutablePvPBattleReadyAcceptModel : AppModel
	{
		public ImmutablePvPBattleReadyAcceptModel(JSONNode node)
		{
			Parse(node);
		}

		public int CurrentStamina { get; private set; }
		public int MaxStamina { get; private set; }
		public int RecoverySpeed { get; private set; }
		/// <summary>
		/// Parsed as double, unlike the other three values, so a fractional time is kept.
		/// </summary>
		public double FirstRecoveryTime { get; private set; }

		private void Parse(JSONNode node)
		{
			CurrentStamina = ParseJSONValue<int>(node, "curr_stamina", 0);
			MaxStamina = ParseJSONValue<int>(node, "max_stamina", 0);
			RecoverySpeed = ParseJSONValue<int>(node, "recovery_speed", 0);
			FirstRecoveryTime = ParseJSONValue<double>(node, "first_recovery_time", 0);
		}
	}
}
