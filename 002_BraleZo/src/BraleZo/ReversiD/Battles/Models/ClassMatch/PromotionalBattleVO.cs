/*
 * Tracks a promotional battle series: how many battles it has, how many wins it needs, and one
 * slot per battle holding WIN, LOSE or NONE. The JSON constructor counts wins and losses from the
 * progress slots, and UpdateProgress records one more outcome and adjusts the counts. The derived
 * properties work out remaining battles, clear state and end state from those counts. Clone lets a
 * caller update a copy without touching this instance's slot list.
 */
using System.Collections.Generic;
using System.Linq;

namespace BraleZo.ReversiD.Battles.Models.ClassMatch
{
	public class PromotionalBattleVO
	{
		[global::Newtonsoft.Json.JsonConstructor]
		public PromotionalBattleVO (int? battleTotalCount, int? needWinCount, List<PromotionalBattleResult> progress, int winCount, int loseCount)
		{
			this.BattleTotalCount = battleTotalCount;
			this.NeedWinCount = needWinCount;
			this.Progress = progress;
			this.WinCount = winCount;
			this.LoseCount = loseCount;
		}
		/// <summary>
		/// BattleTotalCount and NeedWinCount stay null and both counts stay 0.
		/// </summary>
		public PromotionalBattleVO ()
		{
			this.Progress = new List<PromotionalBattleResult> ();
		}
		public PromotionalBattleVO (global::SimpleJSON.JSONNode node)
		{
			// A missing "battle_cnt" or "need_win_cnt" leaves that count null. A null total makes
			// RemainBattleCount null, and a null need makes IsPromotionalMatchClear false.
			if (global::BraleZo.ReversiD.Models.AppModel.ValidateJSONValue (node, "battle_cnt")) {
				this.BattleTotalCount = new int?(global::BraleZo.ReversiD.Models.AppModel.ParseJSONValue<int> (node, "battle_cnt", 0));
			}
			if (global::BraleZo.ReversiD.Models.AppModel.ValidateJSONValue (node, "need_win_cnt")) {
				this.NeedWinCount = new int?(global::BraleZo.ReversiD.Models.AppModel.ParseJSONValue<int> (node, "need_win_cnt", 0));
			}
			if (global::BraleZo.ReversiD.Models.AppModel.ValidateJSONValue (node, "progress")) {
				// Each slot is upper-cased and mapped to its PromotionalBattleResult name. An
				// empty or unknown string becomes NONE, so the list always has one entry per array
				// element. Wins and losses are then counted from the list.
				this.Progress = (from x in node ["progress"].AsArray.Childs
				select string.IsNullOrEmpty (x) || !global::System.Enum.IsDefined (typeof(PromotionalBattleResult), x.Value.ToUpper ()) ? PromotionalBattleResult.NONE : ((PromotionalBattleResult)((int)global::System.Enum.Parse (typeof(PromotionalBattleResult), x.Value.ToUpper ())))).ToList<PromotionalBattleResult> ();
				this.WinCount = this.Progress.Where ((PromotionalBattleResult x) => x == PromotionalBattleResult.WIN).Count<PromotionalBattleResult> ();
				this.LoseCount = this.Progress.Where ((PromotionalBattleResult x) => x == PromotionalBattleResult.LOSE).Count<PromotionalBattleResult> ();
			} else {
				this.Progress = new List<PromotionalBattleResult> ();
			}
		}
		public int? BattleTotalCount {
			get;
			private set;
		}
		public int? NeedWinCount {
			get;
			private set;
		}
		public List<PromotionalBattleResult> Progress {
			get;
			private set;
		}
		public int WinCount {
			get;
			private set;
		}
		public int LoseCount {
			get;
			private set;
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public int BattleCount {
			get {
				return this.WinCount + this.LoseCount;
			}
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public int? RemainBattleCount {
			get {
				int? battleTotalCount = this.BattleTotalCount;
				int? result;
				if (battleTotalCount.HasValue) {
					int? battleTotalCount2 = this.BattleTotalCount;
					if (battleTotalCount2.HasValue) {
						result = new int?(battleTotalCount2.GetValueOrDefault () - this.BattleCount);
					} else {
						result = null;
					}
				} else {
					result = null;
				}
				return result;
			}
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public bool IsPromotionalMatchClear {
			get {
				int? needWinCount = this.NeedWinCount;
				return needWinCount.HasValue && needWinCount.Value <= this.WinCount;
			}
		}
		[global::Newtonsoft.Json.JsonIgnore]
		public bool IsPromotionBattleEnd {
			get {
				return this.IsPromotionalMatchClear || this.RemainBattleCount == 0 || this.RemainBattleCount + this.WinCount < this.NeedWinCount;
			}
		}
		public global::BraleZo.ReversiD.Battles.Models.ClassMatch.PromotionalBattleVO Clone ()
		{
			global::BraleZo.ReversiD.Battles.Models.ClassMatch.PromotionalBattleVO vo = (global::BraleZo.ReversiD.Battles.Models.ClassMatch.PromotionalBattleVO)base.MemberwiseClone ();
			vo.Progress = new List<PromotionalBattleResult> (this.Progress);
			return vo;
		}
		public void UpdateProgress (PromotionalBattleResult result, int index)
		{
			this.Progress [index] = result;
			if (result == PromotionalBattleResult.WIN) {
				this.WinCount++;
			}
			if (result == PromotionalBattleResult.LOSE) {
				this.LoseCount++;
			}
		}
		public override string ToString ()
		{
			return string.Format ("[PromotionalBattleVO: BattleTotalCount={0}, NeedWinCount={1}, Progress={2}, WinCount={3}, LoseCount={4}, BattleCount={5}, RemainBattleCount={6}, IsPromotionalMatchClear={7}, IsPromotionBattleEnd={8}]", new object[] {
				this.BattleTotalCount,
				this.NeedWinCount,
				(this.Progress == null) ? string.Empty : this.Progress.Aggregate (string.Empty, (string a, PromotionalBattleResult b) => a + ", " + b),
				this.WinCount,
				this.LoseCount,
				this.BattleCount,
				this.RemainBattleCount,
				this.IsPromotionalMatchClear,
				this.IsPromotionBattleEnd
			});
		}
	}
}
