/*
 * Groups a list of rewards, a list of reward cards and a list of first-time rewards with a
 * RankUpInfo. The SetRewards overloads and Create replace all four references at once. Clone
 * builds new lists holding the same elements and clones the RankUpInfo.
 */
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Meta;
using Newtonsoft.Json;
using SimpleJSON;
using UnityEngine;

namespace BraleZo.ReversiD.Models
{
	public class RewardRegistry
	{
		/// <summary>
		/// These defaults are non-null, but the parameterized constructor and SetRewards do not
		/// keep them, so those paths can leave any member null.
		/// </summary>
		public RewardRegistry(){
			Rewards = new List<Reward>();
			RewardCards = new List<MutableCardModel> ();
			FstTmRewards = new List<Reward> ();
			RankUpInfo = new RankUpInfo ();
		}

		[JsonConstructor]
		public RewardRegistry (List<Reward> rewards, List<MutableCardModel> rewardCards, List<Reward> fstTmRewards, RankUpInfo rankUpInfo){
			// Arguments are stored directly, so a null argument leaves that property null rather
			// than empty.
			this.SetRewards (rewards, rewardCards, fstTmRewards, rankUpInfo);
		}

		public List<Reward> Rewards { get; private set; }
		public List<MutableCardModel> RewardCards { get; private set; }
		public List<Reward> FstTmRewards { get; private set; }
		public RankUpInfo RankUpInfo {
			get;
			set;
		}

		public void SetRewards (RewardRegistry rewardRegistry = null)
		{
			// A null source leaves the current values untouched. The four-argument overload
			// behaves differently: any argument it omits clears that member to null.
			if (rewardRegistry == null)
				return;
			
			SetRewards (rewardRegistry.Rewards, rewardRegistry.RewardCards, rewardRegistry.FstTmRewards, rewardRegistry.RankUpInfo);
		}

		public void SetRewards (List<Reward> rewards = null, List<MutableCardModel> cardRewards = null, List<Reward> fstTmRewards = null, RankUpInfo rankUpInfo = null) {
			// The caller's lists are stored by reference, so later changes on either side are
			// shared.
			this.Rewards = rewards;
			this.RewardCards = cardRewards;
			this.FstTmRewards = fstTmRewards;
			this.RankUpInfo = rankUpInfo;
		}

		public void DumpRewardCards()
		{
			if (this.RewardCards == null) {
				Debug.LogError ("RewardCards is null");
				return;
			}
			
			// Every card is logged at error level, one entry per card.
			this.RewardCards.ForEach (card => Debug.LogError (card));
		}

		public static RewardRegistry Create (List<Reward> rewards = null, List<MutableCardModel> cardRewards = null, List<Reward> fstTmRewards = null, RankUpInfo rankUpInfo = null)
		{
			var rewardRegistry = new RewardRegistry ();
			rewardRegistry.SetRewards (rewards, cardRewards, fstTmRewards, rankUpInfo);
			return rewardRegistry;
		}

		public RewardRegistry Clone ()
		{
			// The copy starts from the default constructor, so a null member here becomes an empty
			// list or a fresh RankUpInfo in the copy.
			var rewardRegistry = new RewardRegistry ();
			// The new lists hold the same element objects: adding or removing items is
			// independent, but the items themselves are shared.
			if (this.Rewards != null)
				rewardRegistry.Rewards = new List<Reward> (this.Rewards);

			if (this.RewardCards != null)
				rewardRegistry.RewardCards = new List<MutableCardModel> (this.RewardCards);

			if (this.FstTmRewards != null)
				rewardRegistry.FstTmRewards = new List<Reward> (this.FstTmRewards);
			
			if (this.RankUpInfo != null)
				rewardRegistry.RankUpInfo = this.RankUpInfo.Clone ();

			return rewardRegistry;
		}

		public override string ToString ()
		{
			// Null lists print as empty text.
			return string.Format ("[RewardRegistry: Rewards={0}, RewardCards={1}, FstTmRewards={2}, RankUpInfo={3}]",
				this.Rewards == null ? string.Empty : string.Join(", ", this.Rewards.Select (x => x.ToString ()).ToArray()),
				this.RewardCards == null ? string.Empty : string.Join(", ", this.RewardCards.Select (x => x.ToString ()).ToArray()),
				this.FstTmRewards == null ? string.Empty : string.Join(", ", this.FstTmRewards.Select (x => x.ToString ()).ToArray()),
				this.RankUpInfo);
		}
	}
}
