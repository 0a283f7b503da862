/*
 * Reads a player's class match status from JSON and derives display state from it: the match mode,
 * progress toward the next class, emblem completion, diamond promotion chances and the class
 * category. Parse fills every raw field first and sets the category last, from ClassId. The other
 * derived values are properties computed on each read from the parsed fields.
 */
namespace BraleZo.ReversiD.Main.Models {
	using System;
	using SimpleJSON;
	using BraleZo.ReversiD.Common;
	using BraleZo.ReversiD.Models;

	public class ImmutableClassMatchStatusModel : AppModel {
		public ImmutableClassMatchStatusModel(JSONNode jsonNode) {
			this.Parse(jsonNode);
		}

		public ClassMatchId ClassId {
			get;
			private set;
		}

		public ClassMatchId CurrentHighestClassId {
			get;
			private set;
		}

		public ClassMatchId LastHighestClassId {
			get;
			private set;
		}

		public String ClassName {
			get;
			private set;
		}

		public String CurrentHighestClassName {
			get;
			private set;
		}

		public String LastHighestClassName {
			get;
			private set;
		}

		public Int32 ClassPoint {
			get;
			private set;
		}

		public Int32 ClassFromPoint {
			get;
			private set;
		}

		public Int32 NextClassFromPoint {
			get;
			private set;
		}

		public Int32 ClassRank {
			get;
			private set;
		}

		public string ClassRankId {
			get;
			private set;
		}

		public ImmutablePromotionBattleModel PromotionBattle {
			get;
			private set;
		}

		public ImmutableSeasonReportModel SeasonReport {
			get;
			private set;
		}

		public Int32 ContinuousWinCount {
			get;
			private set;
		}

		public Int32 BeatDown {
			get;
			private set;
		}

		public Int32 MaxBeatDown {
			get;
			private set;
		}

		public Int32 Combo {
			get;
			private set;
		}

		public Int32 MaxCombo {
			get;
			private set;
		}

		public Int32 Control {
			get;
			private set;
		}

		public Int32 MaxControl {
			get;
			private set;
		}

		public Int32 Variety {
			get;
			private set;
		}

		public Int32 MaxVariety {
			get;
			private set;
		}

		public String LastClassRankId {
			get;
			private set;
		}

		public ClassCategory CurrentClassCategory {
			get;
			private set;
		}

		public Boolean ExistsPromotionBattle {
			get;
			private set;
		}

		public ClassMatchMode CurrentClassMatchMode {
			get {
				// The checks run in order. Class DI_0 gives RANKING, then a promotion battle with
				// a progress list gives PROMOTION, and anything else gives NORMAL. Progress is
				// non-null only when the response had a progress array, so a promotion_battle
				// without one still gives NORMAL.
				ClassMatchMode ret = ClassMatchMode.NORMAL;
				if (this.ClassId == ClassMatchId.DI_0) {
					ret = ClassMatchMode.RANKING;
				}
				else if (this.PromotionBattle != null && this.PromotionBattle.Progress != null) {
					ret = ClassMatchMode.PROMOTION;
				}
				return ret;
			}
		}

		/// <summary>
		/// Gives the share of the way from the current class's start point to the next class's
		/// start point. Example: ClassPoint 150, ClassFromPoint 100 and NextClassFromPoint 300 give
		/// 50 / 200 = 0.25. Points below the start clamp the numerator to 0, and nothing clamps the
		/// result above 1.
		/// </summary>
		public float NeedNextRankRatio {
			get {
				float classPointTemp = this.ClassPoint;
				float classFromPointTemp = this.ClassFromPoint;
				float nextFromPointTemp = this.NextClassFromPoint;

				float need = classPointTemp - classFromPointTemp;
				if (need < 0f) {
					need = 0f;
				}
				float demand = nextFromPointTemp - classFromPointTemp;
				float ratio = need / demand;
				return ratio;
			}
		}

		/// <summary>
		/// True only when all four emblem counts reach their maximums. A missing max defaults to 0,
		/// and that check then passes for any non-negative count.
		/// </summary>
		public bool HasAllEmblem {
			get {
				return this.BeatDown >= this.MaxBeatDown
					&& this.Combo >= this.MaxCombo
					&& this.Control >= this.MaxControl
					&& this.Variety >= this.MaxVariety;
			}
		}

		/// <summary>
		/// Only PL_0 can move straight to diamond: there, all emblems give POSSIBLE and anything
		/// less gives SHORT_EMBLEM. Any other class gives OUT_OF_CLASS with all emblems and
		/// IMPOSSIBLE without them.
		/// </summary>
		public CanPromotedToDiamondState PromotedToDiamondState {
			get {
				if (this.ClassId == ClassMatchId.PL_0) {
					if (this.HasAllEmblem) {
						// 白金で4冠達成: 勝てばダイヤ
						return CanPromotedToDiamondState.POSSIBLE;
					}
					else {
						return CanPromotedToDiamondState.SHORT_EMBLEM;
					}
				}
				// それ以下
				else {
					if (this.HasAllEmblem) {
						// ランキング可能で4冠達成: ダイヤではないのでランキングへ
						return CanPromotedToDiamondState.OUT_OF_CLASS;
					}
					else {
						return CanPromotedToDiamondState.IMPOSSIBLE;
					}
				}
			}
		}

		/// <summary>
		/// UNKNOWN is the parse default, so this is false when curr_highest_class_id is missing.
		/// </summary>
		public bool IsNeedDisplayCurrentHighestClass {
			get {
				return this.CurrentHighestClassId != ClassMatchId.UNKNOWN;
			}
		}

		/// <summary>
		/// DIAMOND_INIT shows an empty name, and every other id, UNKNOWN included, shows
		/// CurrentHighestClassName.
		/// </summary>
		public string DisplayCurrentHighestClassName {
			get {
				if (this.CurrentHighestClassId != ClassMatchId.DIAMOND_INIT) {
					return this.CurrentHighestClassName;
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// Each deck type returns its win count capped at its maximum. For example, Combo 5 with
		/// MaxCombo 3 gives 3. A type outside these four gives 0.
		/// </summary>
		public Int32 GetWinCountByDeckType(DeckMaster type) {
			switch (type) {
			case DeckMaster.COMBINATION:
				return (this.Combo > this.MaxCombo) ? this.MaxCombo : this.Combo;
			case DeckMaster.CONTROL:
				return (this.Control > this.MaxControl) ? this.MaxControl : this.Control;
			case DeckMaster.BEATDOWN:
				return (this.BeatDown > this.MaxBeatDown) ? this.MaxBeatDown : this.BeatDown;
			case DeckMaster.DECK:
				return (this.Variety > this.MaxVariety) ? this.MaxVariety : this.Variety;
			}

			return 0;
		}

		private void Parse(JSONNode node) {
			// The season report reads from the same node as the status itself, not from a child
			// key.
			this.SeasonReport = new ImmutableSeasonReportModel(node);
			this.ClassId = ParseEnum<ClassMatchId>(node, "class_id", ClassMatchId.UNKNOWN);
			this.ClassName = ParseJSONValue<String>(node, "class_name", String.Empty);
			this.ClassPoint = ParseJSONValue<Int32>(node, "class_point", 0);
			this.ClassFromPoint = ParseJSONValue<Int32>(node, "class_from_point", 0);
			this.NextClassFromPoint = ParseJSONValue<Int32>(node, "next_class_from_point", 0);
			this.ClassRank = ParseJSONValue<Int32>(node, "class_rank", 0);
			this.ClassRankId = ParseJSONValue<string>(node, "class_rank_id", string.Empty);
			// PromotionBattle stays null when promotion_battle is absent.
			if (ValidateJSONValue(node, "promotion_battle")) {
				this.PromotionBattle = new ImmutablePromotionBattleModel(node["promotion_battle"]);
			}
			this.ContinuousWinCount = ParseJSONValue<Int32>(node, "continuous_win_cnt", 0);
			this.BeatDown = ParseJSONValue<Int32>(node, "beat_down", 0);
			this.MaxBeatDown = ParseJSONValue<Int32>(node, "max_beat_down", 0);
			this.Combo = ParseJSONValue<Int32>(node, "combo", 0);
			this.MaxCombo = ParseJSONValue<Int32>(node, "max_combo", 0);
			this.Control = ParseJSONValue<Int32>(node, "control", 0);
			this.MaxControl = ParseJSONValue<Int32>(node, "max_control", 0);
			this.Variety = ParseJSONValue<Int32>(node, "variety", 0);
			this.MaxVariety = ParseJSONValue<Int32>(node, "max_variety", 0);
			this.LastClassRankId = ParseJSONValue<string>(node, "last_class_rank_id", null);
			this.ExistsPromotionBattle = ParseJSONValue<Boolean>(node, "exists_promotion_battle", false);
			this.CurrentHighestClassId = ParseEnum<ClassMatchId>(node, "curr_highest_class_id", ClassMatchId.UNKNOWN);
			this.CurrentHighestClassName = ParseJSONValue<String>(node, "curr_highest_class_name", String.Empty);
			this.LastHighestClassId = ParseEnum<ClassMatchId>(node, "last_highest_class_id", ClassMatchId.UNKNOWN);
			this.LastHighestClassName = ParseJSONValue<String>(node, "last_highest_class_name", String.Empty);

			// This must run after class_id is parsed, because the category is derived from
			// ClassId.
			this.SetClassCategory();
		}

		private void SetClassCategory() {
			// Takes the first two letters of the lower-cased enum name. For example, PL_0 gives pl
			// and PLATINUM, DI_0 and DIAMOND_INIT give di and DIAMOND, and UNKNOWN gives un and
			// falls to the default.
			String key = this.ClassId.ToString().ToLower().Substring(0, 2);

			switch (key) {
			case "br":
				this.CurrentClassCategory = ClassCategory.BRONZE;
				break;
			case "si":
				this.CurrentClassCategory = ClassCategory.SILVER;
				break;
			case "go":
				this.CurrentClassCategory = ClassCategory.GOLD;
				break;
			case "pl":
				this.CurrentClassCategory = ClassCategory.PLATINUM;
				break;
			case "di":
				this.CurrentClassCategory = ClassCategory.DIAMOND;
				break;
			default:
				this.CurrentClassCategory = ClassCategory.UNKNOWN;
				break;
			}
		}
	}
}
