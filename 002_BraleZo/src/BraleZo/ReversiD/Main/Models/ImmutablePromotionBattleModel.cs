/*
 * Reads a promotion battle from JSON: the battle count, the wins needed, and a progress list for
 * each match whose strings are turned into ProgressType values.
 */
namespace BraleZo.ReversiD.Main.Models {

	using System;
	using System.Collections.Generic;
	using SimpleJSON;
	using BraleZo.ReversiD.Models;

	public class ImmutablePromotionBattleModel : AppModel {
		public ImmutablePromotionBattleModel(JSONNode node) {
			this.Parse(node);
		}

		public Int32 BattleCount {
			get;
			private set;
		}

		public Int32 NeedWinCount {
			get;
			private set;
		}

		public List<ProgressType> Progress {
			get;
			private set;
		}

		private void Parse(JSONNode node) {
			this.BattleCount = ParseJSONValue<Int32>(node, "battle_cnt", 0);
			this.NeedWinCount = ParseJSONValue<Int32>(node, "need_win_cnt", 0);

			this.SetProgress(node);
		}

		private void SetProgress(JSONNode node) {
			// Without a progress value, Progress stays null rather than empty, and
			// CurrentClassMatchMode treats that as no promotion.
			if (!ValidateJSONValue(node, "progress")) {
				return;
			}

			this.Progress = new List<ProgressType>();
			JSONArray progressNode = node["progress"].AsArray;
			for (Int32 i = 0; i < progressNode.Count; ++i) {
				String progresStr = progressNode[i].Value;

				// Only win and lose are recognised, and any other string adds NONE. The list
				// therefore has one entry per array element; for example, win, lose and another
				// string give WIN, LOSE, NONE.
				switch (progresStr) {
				case "win":
					this.Progress.Add(ProgressType.WIN);
					break;
				case "lose":
					this.Progress.Add(ProgressType.LOSE);
					break;
				default:
					this.Progress.Add(ProgressType.NONE);
					break;
				}
			}
		}

		public enum ProgressType {
			WIN,
			LOSE,
			NONE,
		}
	}
}
