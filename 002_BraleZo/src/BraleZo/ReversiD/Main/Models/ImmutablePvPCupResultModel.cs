/*
 * Holds one cup PvP result parsed from a JSON node: before and after counts for plays, wins, win
 * streak and points, plus ranking, an optional reward and a per-type point breakdown. The JSON
 * constructor seeds the breakdown with all four types at 0 before parsing, so the bonus properties
 * and TotalBonus can read it without missing keys. Each scalar read passes a fallback of 0, or an
 * empty string for the cup id.
 */
using System;
using System.Collections.Generic;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutablePvPCupResultModel : AppModel
	{
		public string CupID { get; private set; }

		public int PlayCountBefore { get; private set; }

		public int PlayCountAfter { get; private set; }

		public int WinCountBefore { get; private set; }

		public int WinCountAfter { get; private set; }

		public int ContinuousWinCountBefore { get; private set; }

		public int ContinuousWinCountAfter { get; private set; }

		public int Ranking { get; private set; }

		public int PointBefore { get; private set; }

		public int PointAfter { get; private set; }

		public int OpponentRankingBefore { get; private set; }

		/// <summary>
		/// Sum of the four breakdown entries, e.g. win 30, lose 0, streak 10, rank difference 5
		/// gives 45.
		/// </summary>
		public int TotalBonus
		{
			get
			{
				return this.BattleWinBonus + this.BattleLoseBonus + this.ContinuousWinCountBonus + this.RankDiffCountBonus;
			}
		}

		/// <summary>
		/// Keyed by point type; only the JSON constructor fills it.
		/// </summary>
		public Dictionary<PointDetailEnum, int> PointDetail { get; private set; }

		public int BattleWinBonus
		{
			get
			{
				return this.PointDetail[PointDetailEnum.WIN];
			}
		}

		public int BattleLoseBonus
		{
			get
			{
				return this.PointDetail[PointDetailEnum.LOSE];
			}
		}

		public int ContinuousWinCountBonus
		{
			get
			{
				return this.PointDetail[PointDetailEnum.CONTINUOUS_WIN_CNT];
			}
		}

		public int RankDiffCountBonus
		{
			get
			{
				return this.PointDetail[PointDetailEnum.RANKING_DIFF];
			}
		}

		public ImmutableRewardModel Reward { get; private set; }

		public bool HasReward
		{
			get
			{
				return this.Reward != null;
			}
		}

		/// <summary>
		/// PointDetail stays null on this path, so the bonus properties, TotalBonus and ToString
		/// need an instance built from JSON.
		/// </summary>
		public ImmutablePvPCupResultModel()
		{
			this.Reward = null;
		}

		public ImmutablePvPCupResultModel(SimpleJSON.JSONNode node)
		{
			// All four keys start at 0, so a type the server omits reads as 0 instead of throwing.
			Dictionary<PointDetailEnum, int> pointDetail = new Dictionary<PointDetailEnum, int>();
			pointDetail.Add(PointDetailEnum.WIN, 0);
			pointDetail.Add(PointDetailEnum.LOSE, 0);
			pointDetail.Add(PointDetailEnum.CONTINUOUS_WIN_CNT, 0);
			pointDetail.Add(PointDetailEnum.RANKING_DIFF, 0);
			this.PointDetail = pointDetail;
			this.Parse(node);
		}

		private void Parse(SimpleJSON.JSONNode node)
		{
			this.CupID = AppModel.ParseJSONValue<string>(node, "cup_id", string.Empty);
			this.PlayCountBefore = AppModel.ParseJSONValue<int>(node, "play_cnt_before", 0);
			this.PlayCountAfter = AppModel.ParseJSONValue<int>(node, "play_cnt_after", 0);
			this.WinCountBefore = AppModel.ParseJSONValue<int>(node, "win_cnt_before", 0);
			this.WinCountAfter = AppModel.ParseJSONValue<int>(node, "win_cnt_after", 0);
			this.ContinuousWinCountBefore = AppModel.ParseJSONValue<int>(node, "continuous_win_cnt_before", 0);
			this.ContinuousWinCountAfter = AppModel.ParseJSONValue<int>(node, "continuous_win_cnt_after", 0);
			this.Ranking = AppModel.ParseJSONValue<int>(node, "ranking", 0);
			this.PointBefore = AppModel.ParseJSONValue<int>(node, "point_before", 0);
			this.PointAfter = AppModel.ParseJSONValue<int>(node, "point_after", 0);
			this.OpponentRankingBefore = AppModel.ParseJSONValue<int>(node, "opponent_ranking_before", 0);
			// Reward is built only when "reward" validates; otherwise it is null and HasReward is
			// false.
			this.Reward = (AppModel.ValidateJSONValue(node, "reward") ? new ImmutableRewardModel(node["reward"]) : null);
			if (AppModel.ValidateJSONValue(node, "point_detail"))
			{
				// Entries missing "type" or "point", or with a type name not in PointDetailEnum,
				// are skipped and leave that type's value unchanged; a repeated type overwrites
				// the earlier value.
				foreach (SimpleJSON.JSONNode jsonnode in node["point_detail"].Childs)
				{
					if (AppModel.ValidateJSONValue(jsonnode, "type"))
					{
						// Uppercasing lets lowercase names match enum members, e.g.
						// "continuous_win_cnt" becomes CONTINUOUS_WIN_CNT.
						string typeName = jsonnode["type"].Value.ToUpper();
						if (AppModel.ValidateJSONValue(jsonnode, "point"))
						{
							if (Enum.IsDefined(typeof(PointDetailEnum), typeName))
							{
								this.PointDetail[(PointDetailEnum)((int)Enum.Parse(typeof(PointDetailEnum), typeName))] = jsonnode["point"].AsInt;
							}
						}
					}
				}
			}
		}

		public override string ToString()
		{
			return string.Format("[ImmutablePvPCupResultModel: CupID={0}, PlayCountBefore={1}, PlayCountAfter={2}, WinCountBefore={3}, WinCountAfter={4}, ContinuousWinCountBefore={5}, ContinuousWinCountAfter={6}, Ranking={7}, PointBefore={8}, PointAfter={9}, OpponentRankingBefore={10}, PointDetail={11}, BattleWinBonus={12}, BattleLoseBonus={13}, ContinuousWinCountBonus={14}, RankDiffCountBonus={15}, Reward={16}, HasReward={17}]", new object[]
			{
				this.CupID,
				this.PlayCountBefore,
				this.PlayCountAfter,
				this.WinCountBefore,
				this.WinCountAfter,
				this.ContinuousWinCountBefore,
				this.ContinuousWinCountAfter,
				this.Ranking,
				this.PointBefore,
				this.PointAfter,
				this.OpponentRankingBefore,
				this.PointDetail,
				this.BattleWinBonus,
				this.BattleLoseBonus,
				this.ContinuousWinCountBonus,
				this.RankDiffCountBonus,
				this.Reward,
				this.HasReward
			});
		}
	}
}
