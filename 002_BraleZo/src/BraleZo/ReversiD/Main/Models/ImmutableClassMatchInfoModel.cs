/*
 * Reads a class match info response into read-only properties in one pass from the constructor.
 * The class match status and the result message list are built from the same top-level node. The
 * element correction and the bonus list come from child nodes.
 */
namespace BraleZo.ReversiD.Main.Models {
	using System;
	using SimpleJSON;
	using BraleZo.ReversiD.Models;
	using BraleZo.ReversiD.Utils;

	public class ImmutableClassMatchInfoModel : AppModel {
		public ImmutableClassMatchInfoModel(Double now, JSONNode jsonNode) {
			this.Parse(now, jsonNode);
		}

		public ImmutableClassMatchStatusModel Status {
			get;
			private set;
		}

		public Int32 DeckCost {
			get;
			private set;
		}

		public String Date {
			get;
			private set;
		}

		public Int32 BoardId {
			get;
			private set;
		}

		public IElementCorrection ElementCorrection {
			get;
			private set;
		}

		public Int32 StockReward {
			get;
			private set;
		}

		public Int32 ClassMatchStamina {
			get;
			private set;
		}

		public ImmutableBonusListModel ClassMatchBonus {
			get;
			private set;
		}

		public ResultMessageListModel ResultMessageList {
			get;
			private set;
		}

		/// <summary>
		/// Converts now with DateTimeUtils.ToJapaneaseDateTime, formats it as yyyyMMdd and compares
		/// the text with Date, so Date must be in that eight-digit form to match.
		/// </summary>
		public Boolean IsSameDate(Double now) {
			String today = DateTimeUtils.ToJapaneaseDateTime(now).ToString("yyyyMMdd");
			return today == this.Date;
		}

		private void Parse(Double now, JSONNode node) {
			this.Status = new ImmutableClassMatchStatusModel(node);
			this.DeckCost = ParseJSONValue<Int32>(node, "deck_cost", 0);
			this.Date = ParseJSONValue<String>(node, "date", String.Empty);
			this.BoardId = ParseJSONValue<Int32>(node, "board_id", 0);
			// Without a valid element_correction value, ElementCorrection stays null.
			if (ValidateJSONValue(node, "element_correction")) {
				this.ElementCorrection = new ImmutableElementCorrectionModel(node["element_correction"]);
			}
			this.StockReward = ParseJSONValue<Int32>(node, "stock_reward", 0);
			this.ClassMatchStamina = ParseJSONValue<Int32>(node, "class_match_stamina", 0);
			// class_match_bonus is passed on together with now, without a presence check.
			this.ClassMatchBonus = new ImmutableBonusListModel(now, node["class_match_bonus"]);
			this.ResultMessageList = new ResultMessageListModel(node);
		}
	}
}
