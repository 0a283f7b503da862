/*
 * Holds the outcome of a class match as read from a server response: the class registration before
 * and after the battle, the rewards granted, and a breakdown of points by kind. The JSON
 * constructor reads "before", "after" and "reward", then Parse fills PointDetail from
 * "point_detail"; the Newtonsoft constructor restores a saved instance as given. SetResult merges
 * the before and after registrations into ClassMatchRegistResult and records the outcome in the
 * promotional series. The Is*Master and IsIncreased* properties read that result, so they only
 * reflect the battle once SetResult has run.
 */
namespace BraleZo.ReversiD.Battles.Models.ClassMatch
{
	public class ClassMatchVO
	{
		/// <summary>
		/// Every argument is stored as given. A pointDetail missing any of the four PointDetailEnum
		/// keys makes the matching bonus getter throw KeyNotFoundException, and null lists or
		/// registrations stay null.
		/// </summary>
		[global::Newtonsoft.Json.JsonConstructor]
		public ClassMatchVO (global::BraleZo.ReversiD.Battles.Models.ClassMatch.ClassMatchRegistVO classMatchRegistBefore, global::BraleZo.ReversiD.Battles.Models.ClassMatch.ClassMatchRegistVO classMatchRegistAfter, global::BraleZo.ReversiD.Battles.Models.ClassMatch.ClassMatchRegistVO classMatchRegistResult, System.Collections.Generic.List<global::BraleZo.ReversiD.Models.ImmutableRewardModel> classMatchRewards, string classMatch_Before, string classMatch_After, bool isPromotionalMatchClear, bool isPromotionalMatchEnd, System.Collections.Generic.Dictionary<global::BraleZo.ReversiD.Main.Models.PointDetailEnum, int> pointDetail)
		{
			this.ClassMatchRegistBefore = classMatchRegistBefore;
			this.ClassMatchRegistAfter = classMatchRegistAfter;
			this.ClassMatchRegistResult = classMatchRegistResult;
			this.ClassMatchRewards = classMatchRewards;
			this.ClassMatch_Before = classMatch_Before;
			this.ClassMatch_After = classMatch_After;
			this.IsPromotionalMatchClear = isPromotionalMatchClear;
			this.IsPromotionalMatchEnd = isPromotionalMatchEnd;
			this.PointDetail = pointDetail;
		}
		/// <summary>
		/// Gives an empty instance: three default registrations, no rewards, and PointDetail seeded
		/// with WIN, LOSE, CONTINUOUS_WIN_CNT and FIRST_LOSE_OFFSET at 0 so the bonus getters never
		/// hit a missing key. ClassMatch_Before and ClassMatch_After stay null.
		/// </summary>
		public ClassMatchVO ()
		{
			this.ClassMatchRegistBefore = new global::BraleZo.ReversiD.Battles.Models.ClassMatch.ClassMatchRegistVO ();
			this.ClassMatchRegistAfter = new global::BraleZo.ReversiD.Battles.Models.ClassMatch.ClassMatchRegistVO ();
			this.ClassMatchRegistResult = new global::BraleZo.ReversiD.Battles.Models.ClassMatch.ClassMatchRegistVO ();
			this.ClassMatchRewards = new System.Collections.Generic.List<global::BraleZo.ReversiD.Models.ImmutableRewardModel> ();
			System.Collections.Generic.Dictionary<global::BraleZo.ReversiD.Main.Models.PointDetailEnum, int> pointDetail = new System.Collections.Generic.Dictionary<global::BraleZo.ReversiD.Main.Models.PointDetailEnum, int> ();
			pointDetail.Add (global::BraleZo.ReversiD.Main.Models.PointDetailEnum.WIN, 0);
			pointDetail.Add (global::BraleZo.ReversiD.Main.Models.PointDetailEnum.LOSE, 0);
			pointDetail.Add (global::BraleZo.ReversiD.Main.Models.PointDetailEnum.CONTINUOUS_WIN_CNT, 0);
			pointDetail.Add (global::BraleZo.ReversiD.Main.Models.PointDetailEnum.FIRST_LOSE_OFFSET, 0);
			this.PointDetail = pointDetail;
		}
		public ClassMatchVO (global::SimpleJSON.JSONNode node)
		{
			// When "before" is present, its raw JSON text is kept in ClassMatch_Before next to the
			// parsed registration. When it is absent, the string stays null and a default
			// registration is used.
			if (global::BraleZo.ReversiD.Models.AppModel.ValidateJSONValue (node, "before")) {
				global::SimpleJSON.JSONNode beforeNode = node ["before"];
				this.ClassMatch_Before = beforeNode.ToString ();
				this.ClassMatchRegistBefore = new global::BraleZo.ReversiD.Battles.Models.ClassMatch.ClassMatchRegistVO (beforeNode);
			} else {
				this.ClassMatchRegistBefore = new global::BraleZo.ReversiD.Battles.Models.ClassMatch.ClassMatchRegistVO ();
			}
			// Same handling as "before": the raw text goes to ClassMatch_After, or a default
			// registration is used and the string stays null.
			if (global::BraleZo.ReversiD.Models.AppModel.ValidateJSONValue (node, "after")) {
				global::SimpleJSON.JSONNode afterNode = node ["after"];
				this.ClassMatch_After = afterNode.ToString ();
				this.ClassMatchRegistAfter = new global::BraleZo.ReversiD.Battles.Models.ClassMatch.ClassMatchRegistVO (afterNode);
			} else {
				this.ClassMatchRegistAfter = new global::BraleZo.ReversiD.Battles.Models.ClassMatch.ClassMatchRegistVO ();
			}
			// The response carries no result registration; it stays a default instance until
			// SetResult builds it.
			this.ClassMatchRegistResult = new global::BraleZo.ReversiD.Battles.Models.ClassMatch.ClassMatchRegistVO ();
			this.ClassMatchRewards = new System.Collections.Generic.List<global::BraleZo.ReversiD.Models.ImmutableRewardModel> ();
			// Each element of the "reward" array becomes one ImmutableRewardModel, in array order.
			// A missing key leaves the list empty rather than null.
			if (global::BraleZo.ReversiD.Models.AppModel.ValidateJSONValue (node, "reward")) {
				foreach (global::SimpleJSON.JSONNode rewardNode in node ["reward"].AsArray) {
					this.ClassMatchRewards.Add (new global::BraleZo.ReversiD.Models.ImmutableRewardModel (rewardNode as global::SimpleJSON.JSONNode));
				}
			}
			// The four keys are seeded with 0, so any kind the response omits still reads as 0 and
			// Parse only has to overwrite entries.
			System.Collections.Generic.Dictionary<global::BraleZo.ReversiD.Main.Models.PointDetailEnum, int> pointDetail = new System.Collections.Generic.Dictionary<global::BraleZo.ReversiD.Main.Models.PointDetailEnum, int> ();
			pointDetail.Add (global::BraleZo.ReversiD.Main.Models.PointDetailEnum.WIN, 0);
			pointDetail.Add (global::BraleZo.ReversiD.Main.Models.PointDetailEnum.LOSE, 0);
			pointDetail.Add (global::BraleZo.ReversiD.Main.Models.PointDetailEnum.CONTINUOUS_WIN_CNT, 0);
			pointDetail.Add (global::BraleZo.ReversiD.Main.Models.PointDetailEnum.FIRST_LOSE_OFFSET, 0);
			this.PointDetail = pointDetail;
			// This call must follow the seeding above, because Parse writes into the existing
			// PointDetail dictionary.
			this.Parse (node);
		}
		public global::BraleZo.ReversiD.Battles.Models.ClassMatch.ClassMatchRegistVO ClassMatchRegistBefore {
			get;
			private set;
		}
		public global::BraleZo.ReversiD.Battles.Models.ClassMatch.ClassMatchRegistVO ClassMatchRegistAfter {
			get;
			private set;
		}
		public global::BraleZo.ReversiD.Battles.Models.ClassMatch.ClassMatchRegistVO ClassMatchRegistResult {
			get;
			private set;
		}
		public System.Collections.Generic.List<global::BraleZo.ReversiD.Models.ImmutableRewardModel> ClassMatchRewards {
			get;
			private set;
		}
		public string ClassMatch_Before {
			get;
			private set;
		}
		public string ClassMatch_After {
			get;
			private set;
		}
		public bool IsPromotionalMatchClear {
			get;
			private set;
		}
		public bool IsPromotionalMatchEnd {
			get;
			private set;
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public bool IsIncreasedAchivement {
			get {
				return this.IsIncreasedGod || this.IsIncreasedDragon || this.IsIncreasedDemon || this.IsIncreasedVariety;
			}
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public bool IsIncreasedGod {
			get {
				return this.ClassMatchRegistResult.Combo > this.ClassMatchRegistBefore.Combo;
			}
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public bool IsIncreasedDragon {
			get {
				return this.ClassMatchRegistResult.BeatDown > this.ClassMatchRegistBefore.BeatDown;
			}
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public bool IsIncreasedDemon {
			get {
				return this.ClassMatchRegistResult.Control > this.ClassMatchRegistBefore.Control;
			}
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public bool IsIncreasedVariety {
			get {
				return this.ClassMatchRegistResult.Variety > this.ClassMatchRegistBefore.Variety;
			}
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public bool IsGodMaster {
			get {
				return this.ClassMatchRegistResult.Combo == this.ClassMatchRegistResult.MaxCombo;
			}
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public bool IsDragonMaster {
			get {
				return this.ClassMatchRegistResult.BeatDown == this.ClassMatchRegistResult.MaxBeatDown;
			}
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public bool IsDemonMaster {
			get {
				return this.ClassMatchRegistResult.Control == this.ClassMatchRegistResult.MaxControl;
			}
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public bool IsVarietyMaster {
			get {
				return this.ClassMatchRegistResult.Variety == this.ClassMatchRegistResult.MaxVariety;
			}
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public bool IsAchivedGodMaster {
			get {
				return this.IsIncreasedGod && this.IsGodMaster;
			}
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public bool IsAchivedDragonMaster {
			get {
				return this.IsIncreasedDragon && this.IsDragonMaster;
			}
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public bool IsAchivedDemonMaster {
			get {
				return this.IsIncreasedDemon && this.IsDemonMaster;
			}
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public bool IsAchivedVarietyMaster {
			get {
				return this.IsIncreasedVariety && this.IsVarietyMaster;
			}
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public bool IsAchivedMaster {
			get {
				return this.IsAchivedGodMaster || this.IsAchivedDragonMaster || this.IsAchivedDemonMaster;
			}
		}
		/// <summary>
		/// Maps each point kind to its amount. The four bonus getters below index it directly, so
		/// it must hold all four keys.
		/// </summary>
		public System.Collections.Generic.Dictionary<global::BraleZo.ReversiD.Main.Models.PointDetailEnum, int> PointDetail {
			get;
			private set;
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public int BattleWinBonus {
			get {
				return this.PointDetail [global::BraleZo.ReversiD.Main.Models.PointDetailEnum.WIN];
			}
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public int BattleLoseBonus {
			get {
				return this.PointDetail [global::BraleZo.ReversiD.Main.Models.PointDetailEnum.LOSE];
			}
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public int ContinuousWinCountBonus {
			get {
				return this.PointDetail [global::BraleZo.ReversiD.Main.Models.PointDetailEnum.CONTINUOUS_WIN_CNT];
			}
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public int FirstLoseOffset {
			get {
				return this.PointDetail [global::BraleZo.ReversiD.Main.Models.PointDetailEnum.FIRST_LOSE_OFFSET];
			}
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public int TotalBonus {
			get {
				return this.BattleWinBonus + this.BattleLoseBonus + this.ContinuousWinCountBonus + this.FirstLoseOffset;
			}
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public bool HasClassUpReward {
			get {
				return this.ClassMatchRewards.Exists ((global::BraleZo.ReversiD.Models.ImmutableRewardModel x) => x.ClassMatchRewardType == global::BraleZo.ReversiD.Models.ClassMatchRewardType.CLASSUP);
			}
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public bool HasMasterReward {
			get {
				return this.ClassMatchRewards.Exists ((global::BraleZo.ReversiD.Models.ImmutableRewardModel x) => x.ClassMatchRewardType == global::BraleZo.ReversiD.Models.ClassMatchRewardType.MASTER);
			}
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public bool HasStockReward {
			get {
				return this.ClassMatchRewards.Exists ((global::BraleZo.ReversiD.Models.ImmutableRewardModel x) => x.ClassMatchRewardType == global::BraleZo.ReversiD.Models.ClassMatchRewardType.STOCK);
			}
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public System.Collections.Generic.List<global::BraleZo.ReversiD.Models.ImmutableRewardModel> ClassUpRewards {
			get {
				return this.ClassMatchRewards.FindAll ((global::BraleZo.ReversiD.Models.ImmutableRewardModel x) => x.ClassMatchRewardType == global::BraleZo.ReversiD.Models.ClassMatchRewardType.CLASSUP);
			}
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public System.Collections.Generic.List<global::BraleZo.ReversiD.Models.ImmutableRewardModel> MasterRewards {
			get {
				return this.ClassMatchRewards.FindAll ((global::BraleZo.ReversiD.Models.ImmutableRewardModel x) => x.ClassMatchRewardType == global::BraleZo.ReversiD.Models.ClassMatchRewardType.MASTER);
			}
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public System.Collections.Generic.List<global::BraleZo.ReversiD.Models.ImmutableRewardModel> StockRewards {
			get {
				return this.ClassMatchRewards.FindAll ((global::BraleZo.ReversiD.Models.ImmutableRewardModel x) => x.ClassMatchRewardType == global::BraleZo.ReversiD.Models.ClassMatchRewardType.STOCK);
			}
		}
		/// <summary>
		/// Picks a single bonus by outcome: WIN returns the WIN entry, and every other BattleResult
		/// returns the LOSE entry.
		/// </summary>
		public int ClassMatchBattleBonus (global::BraleZo.ReversiD.Common.BattleResult result)
		{
			if (result != global::BraleZo.ReversiD.Common.BattleResult.WIN) {
				return this.BattleLoseBonus;
			}
			return this.BattleWinBonus;
		}
		/// <summary>
		/// Builds ClassMatchRegistResult from clones of the before and after registrations. Class
		/// id, name, point range and the promotional series come from before. Class points, win
		/// streak, the four stat counters with their maxima, and the rank come from after.
		/// </summary>
		public void SetResult (global::BraleZo.ReversiD.Common.BattleResult result)
		{
			global::BraleZo.ReversiD.Battles.Models.ClassMatch.ClassMatchRegistVO before = this.ClassMatchRegistBefore.Clone ();
			if (before.PromotionalBattle != null) {
				// The free slot is looked up in a copy of the slots, while the write below goes to
				// before.PromotionalBattle itself.
				System.Collections.Generic.List<PromotionalBattleResult> progress = new System.Collections.Generic.List<PromotionalBattleResult> (before.PromotionalBattle.Clone ().Progress);
				// The first NONE slot is the next unplayed battle. With progress WIN, NONE, NONE
				// and a LOSE result, slot 1 becomes LOSE and LoseCount grows by one. When no slot
				// is NONE, the series is left as it was.
				int slotIndex = progress.FindIndex ((PromotionalBattleResult x) => x == PromotionalBattleResult.NONE);
				if (slotIndex != -1) {
					// Any outcome other than WIN is recorded as LOSE.
					PromotionalBattleResult progressResult = (result != global::BraleZo.ReversiD.Common.BattleResult.WIN) ? PromotionalBattleResult.LOSE : PromotionalBattleResult.WIN;
					before.PromotionalBattle.UpdateProgress (progressResult, slotIndex);
				}
			}
			global::BraleZo.ReversiD.Battles.Models.ClassMatch.ClassMatchRegistVO after = this.ClassMatchRegistAfter.Clone ();
			// The updated before.PromotionalBattle is passed in, so the promotional flags read
			// below include this battle.
			this.ClassMatchRegistResult = new global::BraleZo.ReversiD.Battles.Models.ClassMatch.ClassMatchRegistVO (before.ClassID, before.ClassName, after.ClassPoint, before.ClassFromPoint, before.NextClassFromPoint, before.PromotionalBattle, after.ContinuousWinCount, after.BeatDown, after.MaxBeatDown, after.Combo, after.MaxCombo, after.Control, after.MaxControl, after.Variety, after.MaxVariety, after.ClassRank, after.ClassRankID);
			// Both flags are written only when the result is a promotional battle. Otherwise they
			// keep their earlier values, which are false on an instance built from JSON or the
			// parameterless constructor.
			if (this.ClassMatchRegistResult.IsPromotionalBattle) {
				this.IsPromotionalMatchClear = this.ClassMatchRegistResult.PromotionalBattle.IsPromotionalMatchClear;
			}
			if (this.ClassMatchRegistResult.IsPromotionalBattle) {
				this.IsPromotionalMatchEnd = this.ClassMatchRegistResult.PromotionalBattle.IsPromotionBattleEnd;
			}
		}
		/// <summary>
		/// Reads every stored and derived property. It therefore throws in the same cases as the
		/// bonus getters when PointDetail lacks a key.
		/// </summary>
		public override string ToString ()
		{
			return string.Format ("[ClassMatchVO: ClassMatchRegistBefore={0}, ClassMatchRegistAfter={1}, ClassMatchRegistResult={2}, ClassMatchRewards={3}, ClassMatch_Before={4}, ClassMatch_After={5}, IsPromotionalMatchClear={6}, IsPromotionalMatchEnd={7}, IsIncreasedAchivement={8}, IsIncreasedGod={9}, IsIncreasedDragon={10}, IsIncreasedDemon={11}, IsIncreasedVariety={12}, IsGodMaster={13}, IsDragonMaster={14}, IsDemonMaster={15}, IsVarietyMaster={16}, IsAchivedGodMaster={17}, IsAchivedDragonMaster={18}, IsAchivedDemonMaster={19}, IsAchivedVarietyMaster={20}, IsAchivedMaster={21}, PointDetail={22}, BattleWinBonus={23}, BattleLoseBonus={24}, ContinuousWinCountBonus={25}, FirstLoseOffset={26}, TotalBonus={27}, HasClassUpReward={28}, HasMasterReward={29}, HasStockReward={30}, ClassUpRewards={31}, MasterRewards={32}, StockRewards={33}]", new object[] {
				this.ClassMatchRegistBefore,
				this.ClassMatchRegistAfter,
				this.ClassMatchRegistResult,
				this.ClassMatchRewards,
				this.ClassMatch_Before,
				this.ClassMatch_After,
				this.IsPromotionalMatchClear,
				this.IsPromotionalMatchEnd,
				this.IsIncreasedAchivement,
				this.IsIncreasedGod,
				this.IsIncreasedDragon,
				this.IsIncreasedDemon,
				this.IsIncreasedVariety,
				this.IsGodMaster,
				this.IsDragonMaster,
				this.IsDemonMaster,
				this.IsVarietyMaster,
				this.IsAchivedGodMaster,
				this.IsAchivedDragonMaster,
				this.IsAchivedDemonMaster,
				this.IsAchivedVarietyMaster,
				this.IsAchivedMaster,
				this.PointDetail,
				this.BattleWinBonus,
				this.BattleLoseBonus,
				this.ContinuousWinCountBonus,
				this.FirstLoseOffset,
				this.TotalBonus,
				this.HasClassUpReward,
				this.HasMasterReward,
				this.HasStockReward,
				this.ClassUpRewards,
				this.MasterRewards,
				this.StockRewards
			});
		}
		/// <summary>
		/// Reads the "point_detail" array, whose entries carry "type" and "point". The type is
		/// upper-cased and must be a defined PointDetailEnum name, so {"type":"win","point":30}
		/// sets WIN to 30. An unknown type, or an entry missing either key, is skipped, and a
		/// repeated type overwrites the earlier value.
		/// </summary>
		private void Parse (global::SimpleJSON.JSONNode node)
		{
			if (global::BraleZo.ReversiD.Models.AppModel.ValidateJSONValue (node, "point_detail")) {
				foreach (global::SimpleJSON.JSONNode detailNode in node ["point_detail"].Childs) {
					if (global::BraleZo.ReversiD.Models.AppModel.ValidateJSONValue (detailNode, "type")) {
						string typeName = detailNode ["type"].Value.ToUpper ();
						if (global::BraleZo.ReversiD.Models.AppModel.ValidateJSONValue (detailNode, "point")) {
							if (global::System.Enum.IsDefined (typeof(global::BraleZo.ReversiD.Main.Models.PointDetailEnum), typeName)) {
								this.PointDetail [(global::BraleZo.ReversiD.Main.Models.PointDetailEnum)((int)global::System.Enum.Parse (typeof(global::BraleZo.ReversiD.Main.Models.PointDetailEnum), typeName))] = detailNode ["point"].AsInt;
							}
						}
					}
				}
			}
		}
	}
}
