/*
 * Parses a battle progress response into the total reward, an optional reward for this battle,
 * evolution items and an extra-battle notification. Each property is a read-only view of a field
 * that Parse sets once. Penalty is a plain holder that ImmutableBattleResultModel fills when a
 * result carries "to_time".
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutableBattleProgressModel : AppModel
	{
		public ImmutableBattleProgressModel(JSONNode node)
		{
			Parse(node);
		}

		public ImmutableBattleRewardTotalModel RewardTotal
		{
			get
			{
				return mRewardTotal;
			}
		}

		public ImmutableBattleRewardTotalModel Reward
		{
			get
			{
				return mReward;
			}
		}

		public List<ImmutableEvolutionItemModel> EvolutionItems
		{
			get
			{
				return mEvolutionItems;
			}
		}

		public ExtraBattleNotification ExtraBattle
		{
			get
			{
				return mExtraBattleNotification;
			}
		}

		public override string ToString()
		{
			// ExtraBattle is not included in this text.
			return string.Format("[ImmutableBattleProgressModel: RewardTotal={0}, Reward={1}, EvolutionItems={2}]", RewardTotal, Reward, EvolutionItems);
		}

		private ImmutableBattleRewardTotalModel mRewardTotal;

		private ImmutableBattleRewardTotalModel mReward;

		private List<ImmutableEvolutionItemModel> mEvolutionItems;

		private ExtraBattleNotification mExtraBattleNotification;

		private void Parse(JSONNode node)
		{
			// "total_reward" is read without a check, unlike "reward" below.
			mRewardTotal = new ImmutableBattleRewardTotalModel(node["total_reward"]);
			if (ValidateJSONValue(node, "reward"))
			{
				// Reward stays null when "reward" is absent, so callers must check it for null.
				mReward = new ImmutableBattleRewardTotalModel(node["reward"]);
			}
			// EvolutionItems is always a list, and it is empty when "evoitem" is absent.
			mEvolutionItems = new List<ImmutableEvolutionItemModel>();
			if (ValidateJSONValue(node, "evoitem"))
			{
				JSONArray arr = node["evoitem"].AsArray;
				foreach (JSONNode n in arr)
				{
					ImmutableEvolutionItemModel model = new ImmutableEvolutionItemModel(n);
					mEvolutionItems.Add(model);
				}
			}
			// The "extra_battle" child is passed on whether or not it is present.
			mExtraBattleNotification = ExtraBattleNotification.Create(node["extra_battle"]);
		}
	}

	/// <summary>
	/// Public mutable fields copied from a result node: battle number, PvP type, status and end
	/// time, with the end time taken from "to_time".
	/// </summary>
	public class Penalty
	{
		public string _battleNo;
		public string _pvpType;
		public string _status;
		public double _endTime;

		public Penalty() { }

		public override string ToString()
		{
			return string.Format("battleNo:{0}\npvpType:{1}\nstatus:{2}\nendtime:{3}",
				this._battleNo,
				this._pvpType,
				this._status,
				this._endTime);
		}
	}
}
