/*
 * Carries a player's experience, rank and rank-dependent limits from before and after a change,
 * and derives flags and gained experience from those pairs. An instance is built by the Newtonsoft
 * constructor, by Create, or from a SimpleJSON node by CreateFromJSON. ExpTable wraps one
 * RankUpInfo: it copies the threshold list to an array and treats Rank_Before as the rank that
 * lines up with the start of the table, so its lookups convert between ranks and experience
 * relative to that rank.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SimpleJSON;

namespace BraleZo.ReversiD.Meta {
	public class RankUpInfo {

		/// <summary>
		/// ExpTable starts as an empty list, and every other value stays 0 until Create or
		/// CreateFromJSON fills it through the private setters.
		/// </summary>
		public RankUpInfo () {
			ExpTable = new List<int> ();
		}

		/// <summary>
		/// Newtonsoft.Json matches JSON keys to these parameter names; expTable is stored as given,
		/// not copied.
		/// </summary>
		[JsonConstructor]
		public RankUpInfo (int exp_before, int exp_after, int rank_before, int rank_after, int stamina_before, int stamina_after, int deckCost_before, int deckCost_after, int friends_before, int friends_after, int boxSlot_before, int boxSlot_after, int maxRank, List<int> expTable) {
			this.EXP_Before = exp_before;
			this.EXP_After = exp_after;
			this.Rank_Before = rank_before;
			this.Rank_After = rank_after;
			this.Stamina_Before = stamina_before;
			this.Stamina_After = stamina_after;
			this.DeckCost_Before = deckCost_before;
			this.DeckCost_After = deckCost_after;
			this.Friends_Before = friends_before;
			this.Friends_After = friends_after;
			this.BoxSlot_Before = boxSlot_before;
			this.BoxSlot_After = boxSlot_after;
			this.MaxRank = maxRank;
			this.ExpTable = expTable;
		}

		public int EXP_Before { get; private set; }

		public int EXP_After { get; private set; }

		public int Rank_Before { get; private set; }

		public int Rank_After { get; private set; }

		public int Stamina_Before { get; private set; }

		public int Stamina_After { get; private set; }

		public int DeckCost_Before { get; private set; }

		public int DeckCost_After { get; private set; }

		public int Friends_Before { get; private set; }

		public int Friends_After { get; private set; }

		public int BoxSlot_Before { get; private set; }

		public int BoxSlot_After { get; private set; }

		public List<int> ExpTable { get; private set; }

		public int MaxRank { get; private set; }

		public static RankUpInfo Create (int exp_before, int exp_after, int rank_before, int rank_after, int stamina_before, int stamina_after, int deckCost_before, int deckCost_after, int friends_before, int friends_after, int boxSlot_before, int boxSlot_after, int maxRank, List<int> expTable) {
			var ret = new RankUpInfo ();
			ret.EXP_Before = exp_before;
			ret.EXP_After = exp_after;
			ret.Rank_Before = rank_before;
			ret.Rank_After = rank_after;
			ret.ExpTable = expTable;
			ret.Stamina_Before = stamina_before;
			ret.Stamina_After = stamina_after;
			ret.DeckCost_Before = deckCost_before;
			ret.DeckCost_After = deckCost_after;
			ret.Friends_Before = friends_before;
			ret.Friends_After = friends_after;
			ret.BoxSlot_Before = boxSlot_before;
			ret.BoxSlot_After = boxSlot_after;
			ret.MaxRank = maxRank;
			return ret;
		}

		/// <summary>
		/// The copy gets the same ExpTable list instance, so a change to that list through either
		/// object shows in both.
		/// </summary>
		public RankUpInfo Clone () {
			return new RankUpInfo (
				EXP_Before,
				EXP_After,
				Rank_Before,
				Rank_After,
				Stamina_Before,
				Stamina_After,
				DeckCost_Before,
				DeckCost_After,
				Friends_Before,
				Friends_After,
				BoxSlot_Before,
				BoxSlot_After,
				MaxRank,
				ExpTable
			);
		}

		public static RankUpInfo CreateFromJSON (JSONNode json) {
			var ret = new RankUpInfo ();
			ret.EXP_Before = json ["exp_before"].AsInt;
			ret.EXP_After = json ["exp_after"].AsInt;
			ret.Rank_Before = json ["rank_before"].AsInt;
			ret.Rank_After = json ["rank_after"].AsInt;
			// Each array child is cast to string and parsed, so an element that is not an integer
			// string throws a FormatException.
			ret.ExpTable = json ["exp_table"].AsArray.Childs.Select (s => int.Parse ((string)s)).ToList ();
			// The limit keys carry a max_ prefix and differ from the property names; for example,
			// max_cost_before fills DeckCost_Before.
			ret.Stamina_Before = json ["max_stamina_before"].AsInt;
			ret.Stamina_After = json ["max_stamina_after"].AsInt;
			ret.DeckCost_Before = json ["max_cost_before"].AsInt;
			ret.DeckCost_After = json ["max_cost_after"].AsInt;
			ret.Friends_Before = json ["max_friend_before"].AsInt;
			ret.Friends_After = json ["max_friend_after"].AsInt;
			ret.BoxSlot_Before = json ["max_box_slot_before"].AsInt;
			ret.BoxSlot_After = json ["max_box_slot_after"].AsInt;
			ret.MaxRank = json ["max_rank"].AsInt;
			return ret;
		}

		public bool DidRankUp {
			get {
				return Rank_Before < Rank_After;
			}
		}

		/// <summary>
		/// This is negative when EXP_After is below EXP_Before.
		/// </summary>
		public int AquiredEXP {
			get {
				return EXP_After - EXP_Before;
			}
		}

		/// <summary>
		/// This compares the rank before the change, so it stays false when only Rank_After has
		/// reached MaxRank.
		/// </summary>
		public bool IsMaxRank {
			get {
				return Rank_Before >= MaxRank;
			}
		}

		public override string ToString () {
			return string.Format ("RankUpInfo [exp:{0}->{1} rank:{2}->{3}]", EXP_Before, EXP_After, Rank_Before, Rank_After);
		}
	}

	public class ExpTable
	{
		private readonly int[] expTable;
		private readonly RankUpInfo RankupInfo;

		/// <summary>
		/// The thresholds are copied once here, so later edits to rankupInfo.ExpTable are not seen.
		/// Rank_Before, however, is read from the shared object on every call.
		/// </summary>
		public ExpTable(RankUpInfo rankupInfo)
		{
			expTable = rankupInfo.ExpTable.ToArray();
			RankupInfo = rankupInfo;
		}

		public int RankToNextExp(int rank)
		{
			if(rank < 0) { throw new System.Exception("invalid rank"); }

			// Index 0 lines up with rank Rank_Before - 1. With Rank_Before 5 and four entries,
			// rank 5 reads index 1 and rank 7 reads index 3. Rank 8 gives index 4, which equals
			// Length, so the last entry is returned.
			var index = rank - RankupInfo.Rank_Before + 1;
			if(index < 0) { throw new System.Exception("set invalid rank_before maybe:" + RankupInfo.Rank_Before); }

			return (index == expTable.Length)
				? expTable[expTable.Length - 1]
				: expTable[index];
		}

		public int ExpToRank(int exp)
		{
			// With an empty table, the threshold check below throws IndexOutOfRangeException.
			if(exp < 0) { throw new System.Exception("invalid value"); }

			// At or above the last threshold, this returns the rank that the last threshold leads
			// to, offset by Rank_Before like the loop result is; RankToNextExp takes that rank.
			if(exp >= expTable[expTable.Length - 1]) { return RankupInfo.Rank_Before + expTable.Length - 1; }

			// The loop starts at index 1 and stops at the first threshold not below exp. It cannot
			// run past the end, because exp is known to be below the last entry. With thresholds
			// 0,100,250,500 and Rank_Before 5, exp 120 stops at index 2 and gives rank 6; exp 100
			// stops at index 1 and gives rank 5.
			var count = 0;
			while(exp > expTable[++count]) { }
			return RankupInfo.Rank_Before + count - 1;
		}
	}
}
