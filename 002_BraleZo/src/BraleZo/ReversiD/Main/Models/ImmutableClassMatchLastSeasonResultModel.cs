/*
 * Reads the result of a previous class match season from JSON into read-only properties.
 * ParseJSONValue and ParseEnum apply a default for each key. The code also derives a display name
 * for the season.
 */
namespace BraleZo.ReversiD.Main.Models {

	using System;
	using SimpleJSON;
	using BraleZo.ReversiD.Common;
	using BraleZo.ReversiD.Models;
	using BraleZo.ReversiD.Utils;

	public class ImmutableClassMatchLastSeasonResultModel : AppModel {
		/// <summary>
		/// Parsing happens once here, and every setter is private, so the values stay as read.
		/// </summary>
		public ImmutableClassMatchLastSeasonResultModel(JSONNode jsonNode) {
			this.Parse(jsonNode);
		}

		public Boolean IsMigration {
			get;
			private set;
		}

		public String LastSeason {
			get;
			private set;
		}

		public String DisplayLastSeasonName {
			get;
			private set;
		}

		public ClassMatchId LastClassId {
			get;
			private set;
		}

		public String LastClassName {
			get;
			private set;
		}

		public Int32 LastClassPoint {
			get;
			private set;
		}

		public Int32 LastClassRank {
			get;
			private set;
		}

		public Int32 CurrStamina {
			get;
			private set;
		}

		public Int32 MaxStamina {
			get;
			private set;
		}

		public Int32 RecoverySpeed {
			get;
			private set;
		}

		public Double FirstRecoveryTime {
			get;
			private set;
		}

		public ClassMatchId LastHighestClassId {
			get;
			private set;
		}

		public String LastHighestClassName {
			get;
			private set;
		}

		private void Parse(JSONNode node) {
			// Missing keys fall back to defaults: false, empty strings, zeros and
			// ClassMatchId.UNKNOWN.
			this.IsMigration = ParseJSONValue<Boolean>(node, "is_migration", false);
			this.LastSeason = ParseJSONValue<String>(node, "last_season", String.Empty);
			// ParseEnum maps last_class_id to ClassMatchId, with UNKNOWN as the fallback, as it
			// also does for last_highest_class_id.
			this.LastClassId = ParseEnum<ClassMatchId>(node, "last_class_id", ClassMatchId.UNKNOWN);
			this.LastClassName = ParseJSONValue<String>(node, "last_class_name", String.Empty);
			this.LastClassPoint = ParseJSONValue<Int32>(node, "last_class_point", 0);
			this.LastClassRank = ParseJSONValue<Int32>(node, "last_class_rank", 0);
			this.CurrStamina = ParseJSONValue<Int32>(node, "curr_stamina", 0);
			this.MaxStamina = ParseJSONValue<Int32>(node, "max_stamina", 0);
			this.RecoverySpeed = ParseJSONValue<Int32>(node, "recovery_speed", 0);
			this.FirstRecoveryTime = ParseJSONValue<Double>(node, "first_recovery_time", 0d);
			this.LastHighestClassId = ParseEnum<ClassMatchId>(node, "last_highest_class_id", ClassMatchId.UNKNOWN);
			this.LastHighestClassName = ParseJSONValue<String>(node, "last_highest_class_name", String.Empty);

			// 表示用シーズン名を作成

			try {
				// Inserts a dot after the first four characters, and the rest follows whatever its
				// length. For example, 123456 becomes 1234.56.
				this.DisplayLastSeasonName = this.LastSeason.Substring(0, 4) + "." + this.LastSeason.Substring(4);
			}
			catch (Exception) {
				this.DisplayLastSeasonName = "?";
			}
		}
	}
}
