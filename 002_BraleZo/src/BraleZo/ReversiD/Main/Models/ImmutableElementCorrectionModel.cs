/*
 * Reads the HP and attack coefficients for god, evil and dragon from JSON into a read-only
 * IElementCorrection.
 */
namespace BraleZo.ReversiD.Main.Models {
	using System;
	using SimpleJSON;
	using BraleZo.ReversiD.Models;

	public class ImmutableElementCorrectionModel : AppModel, IElementCorrection {
		/// <summary>
		/// Parsing runs once from the constructor, and the setters are private, so the values never
		/// change afterwards.
		/// </summary>
		public ImmutableElementCorrectionModel(JSONNode jsonNode) {
			this.Parse(jsonNode);
		}

		public String ElementCorrectionID {
			get;
			private set;
		}

		public Single GodHPCoefficient {
			get;
			private set;
		}

		public Single GodAttackCoefficient {
			get;
			private set;
		}

		public Single EvilHPCoefficient {
			get;
			private set;
		}

		public Single EvilAttackCoefficient {
			get;
			private set;
		}

		public Single DragonHPCoefficient {
			get;
			private set;
		}

		public Single DragonAttackCoefficient {
			get;
			private set;
		}

		private void Parse(JSONNode node) {
			// A null node leaves every property at its type default: the id null and each
			// coefficient 0, not 1.
			if (node == null) {
				return;
			}

			this.ElementCorrectionID = ParseJSONValue<String>(node, "element_correction_id", String.Empty);
			// Within a non-null node, a missing coefficient defaults to 1.0.
			this.GodHPCoefficient = ParseJSONValue<Single>(node, "god_hp_coefficient", 1.0f);
			this.GodAttackCoefficient = ParseJSONValue<Single>(node, "god_attack_coefficient", 1.0f);
			this.EvilHPCoefficient = ParseJSONValue<Single>(node, "evil_hp_coefficient", 1.0f);
			this.EvilAttackCoefficient = ParseJSONValue<Single>(node, "evil_attack_coefficient", 1.0f);
			this.DragonHPCoefficient = ParseJSONValue<Single>(node, "dragon_hp_coefficient", 1.0f);
			this.DragonAttackCoefficient = ParseJSONValue<Single>(node, "dragon_attack_coefficient", 1.0f);
		}
	}
}
