/*
 * Parses a battle result response into reward totals, before/after pairs for rank, exp and limits,
 * an exp table, class-match data, campaign data and raw nodes for the colosseum, cup and
 * battle-world modes. Parse first marks an empty node, keeps the raw node and reads DistRewards. A
 * present "to_time" then marks a penalty: Penalty is filled and Parse returns, so every later
 * property keeps its default of null or 0. On the normal path, each optional section that is
 * missing becomes an empty list, an empty JSONArray, a new JSONNode or a default ClassMatchVO.
 */
using BraleZo.ReversiD.Battles.Models.ClassMatch;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;

namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutableBattleResultModel : AppModel
	{
		public ImmutableBattleResultModel(JSONNode node)
		{
			Parse(node);
		}

		#region プロパティ

		public ImmutableBattleRewardTotalModel FirstPlayReward
		{
			get;
			private set;
		}

		public ImmutableDistRewardsModel DistRewards
		{
			get;
			private set;
		}

		public long Aquired_Gold
		{
			get
			{
				if (DistRewards == null || DistRewards.Gold == null)
				{
					return 0;
				}
				// After minus Before. For example, Before 1200 and After 1500 give 300. A null
				// DistRewards or Gold gives 0.
				return (DistRewards.Gold.After - DistRewards.Gold.Before);
			}
		}

		public long Aquired_VC
		{
			get
			{
				if (DistRewards == null || DistRewards.VC == null)
				{
					return 0;
				}
				return (DistRewards.VC.After - DistRewards.VC.Before);
			}
		}

		public int Aquired_Exp
		{
			get
			{
				// Exp is null on the penalty path, and then this returns 0. Otherwise the long
				// difference is cast to int.
				return null != Exp ? (int)(Exp.After - Exp.Before) : 0;
			}
		}

		public ImmutableBeforeAfterModel<int> Rank
		{
			get;
			private set;
		}

		public ImmutableBeforeAfterModel<long> Exp
		{
			get;
			private set;
		}

		public ImmutableBeforeAfterModel<long> ExpProgress
		{
			get;
			private set;
		}

		public ImmutableBeforeAfterModel<int> MaxStamina
		{
			get;
			private set;
		}

		public ImmutableBeforeAfterModel<int> MaxCost
		{
			get;
			private set;
		}

		public ImmutableBeforeAfterModel<int> MaxFriend
		{
			get;
			private set;
		}

		public ImmutableBeforeAfterModel<int> MaxBoxSlot
		{
			get;
			private set;
		}

		public int NextRankExp
		{
			get;
			private set;
		}

		public int MaxRank
		{
			get;
			private set;
		}

		public List<int> ExpTable
		{
			get;
			private set;
		}

		/// <summary>
		/// Set only when the node has no children. Parsing still goes on afterwards.
		/// </summary>
		public bool IsEmpty
		{
			get;
			private set;
		}

		public JSONArray Campaign
		{
			get;
			private set;
		}

		public List<ImmutableRewardModel> ClassMatchRewards
		{
			get;
			private set;
		}

		public ClassMatchVO ClassMatch
		{
			get;
			private set;
		}

		public JSONNode ClassMatch_Before
		{
			get;
			private set;
		}

		public JSONNode ClassMatch_After
		{
			get;
			private set;
		}

		public JSONNode Colosseum
		{
			get;
			private set;
		}

		public JSONNode Cup
		{
			get;
			private set;
		}

		public JSONNode BW
		{
			get;
			private set;
		}

		public bool IsFriend
		{
			get;
			private set;
		}

		public JSONNode RowData
		{
			get;
			private set;
		}

		public Penalty Penalty
		{
			get;
			private set;
		}

		#endregion

		private void Parse(JSONNode node)
		{
			//empty data 処理
			if (node.Count == 0)
			{
				this.IsEmpty = true;
			}
			// Keeps the unparsed node so callers can read keys this class does not map.
			RowData = node;
			//共通 : 報酬系 -------------------------------------------
			DistRewards = new ImmutableDistRewardsModel(node);

			//ペナルティ検知
			if (node["to_time"] != null)
			{
				Penalty pen = new Penalty();
				// These use SimpleJSON's string conversion on the raw children.
				pen._battleNo = (string)node["pvp_battle_no"];
				pen._pvpType = (string)node["pvp_type"];
				pen._status = (string)node["status"];
				pen._endTime = AppModel.ParseJSONValue<double>(node, "to_time", 0);

				this.Penalty = pen;
				// Returning here leaves Rank, Exp, ExpTable, ClassMatch, Campaign and the mode
				// nodes unset, so anything reading them after a penalty must handle null.
				return;
			}

			//初回報酬数パース処理 --------------------------------------
			if (ValidateJSONValue(node, "first_play_reward"))
			{
				// FirstPlayReward stays null when the key is absent.
				FirstPlayReward = new ImmutableBattleRewardTotalModel(node["first_play_reward"]);
			}

			//ランク関係パース ------:ランク
			Rank = new ImmutableBeforeAfterModel<int>(node, "rank", 0);

			//経験値
			Exp = new ImmutableBeforeAfterModel<long>(node, "exp", 0);
			ExpProgress = new ImmutableBeforeAfterModel<long>(node, "exp_progress", 0);

			MaxStamina = new ImmutableBeforeAfterModel<int>(node, "max_stamina", 0);
			MaxCost = new ImmutableBeforeAfterModel<int>(node, "max_cost", 0);

			//フレンド最大数
			MaxFriend = new ImmutableBeforeAfterModel<int>(node, "max_friend", 0);

			MaxBoxSlot = new ImmutableBeforeAfterModel<int>(node, "max_box_slot", 0);

			NextRankExp = AppModel.ParseJSONValue<int>(node, "next_rank_exp", 0);

			// Missing scalar values fall back to 0. The exp table that follows converts each child
			// with AsInt and becomes an empty list when absent.
			MaxRank = AppModel.ParseJSONValue<int>(node, "max_rank", 0);
			//経験値テーブル
			ExpTable = ValidateJSONValue(node, "exp_table") ?
				node["exp_table"].Childs.Select((exp) => { return exp.AsInt; }).ToList() : new List<int>() { };

			//報酬系  ------------------------------
			ClassMatchRewards = new List<ImmutableRewardModel>();
			// The "reward" array fills ClassMatchRewards, which is an empty list when the array is
			// absent.
			if (ValidateJSONValue(node, "reward"))
			{
				foreach (JSONNode n in node["reward"].AsArray)
				{
					ClassMatchRewards.Add(new ImmutableRewardModel(n as JSONNode));
				}
			}

			//キャンペーン
			Campaign = ValidateJSONValue(node, "campaign") ? node["campaign"].AsArray : new JSONArray();

			//クラスマッチ
			if (ValidateJSONValue(node, "class_match"))
			{
				ClassMatch = new ClassMatchVO(node["class_match"]);
			}
			else
			{
				// A default ClassMatchVO is used when the key is absent, so ClassMatch is never
				// null after a normal parse.
				ClassMatch = new ClassMatchVO();
			}
			// The before/after nodes and the colosseum, cup and bwmatch nodes below become a fresh
			// JSONNode when absent, and IsFriend defaults to false.
			ClassMatch_Before = ValidateJSONValue(node, "class_match_before") ? node["class_match_before"] : new JSONNode();
			ClassMatch_After = ValidateJSONValue(node, "class_match_after") ? node["class_match_after"] : new JSONNode();

			//フレンドバトルの場合
			IsFriend = ParseJSONValue<bool>(node, "is_friend", false);

			//コロシアム
			Colosseum = ValidateJSONValue(node, "colosseum") ? node["colosseum"] : new JSONNode();

			//カップ
			Cup = ValidateJSONValue(node, "cup") ? node["cup"] : new JSONNode();

			//バトルワールドマッチ
			BW = ValidateJSONValue(node, "bwmatch") ? node["bwmatch"] : new JSONNode();
		}


	}
}
