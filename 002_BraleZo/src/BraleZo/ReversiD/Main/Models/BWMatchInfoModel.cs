/*
 * Holds the results of a two-team match, read once from a JSON node by Parse. Missing keys get
 * defaults, and the setters are private, so only ClearResultMessageList changes a value
 * afterwards. The battle area, the rewards and the leaders can be null. The friend lists, the list
 * of needed win counts and the result messages are always created. WinTeam is computed from the
 * two win counts each time it is read.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// 赤白対決の対戦情報を持つイミュータブルクラス
    /// </summary>
    public class BWMatchInfoModel : AppModel
	{
        public BWMatchInfoModel(JSONNode node)
        {
            Parse(node);
        }
		/// <summary>
		/// バトル会場の情報
		/// </summary>
		public BWMatchAreaModel BattleArea { get; private set; }
		/// <summary>
		/// 白チームの名前
		/// </summary>
		public string WhiteTeamName { get; private set; }
		/// <summary>
		/// 黒チームの名前
		/// </summary>
		public string BlackTeamName { get; private set; }
		/// <summary>
		/// 白チームデッキタイプ
		/// </summary>
		public DeckMaster WhiteDeckType { get; private set; }
		/// <summary>
		/// 黒チームデッキタイプ
		/// </summary>
		public DeckMaster BlackDeckType { get; private set; }
		/// <summary>
		/// 白チーム報酬カードがない時はnull
		/// </summary>
		public ImmutableRewardModel WhiteMainReward { get; private set; }
		/// <summary>
		/// 黒チーム報酬カードがない時はnull
		/// </summary>
		public ImmutableRewardModel BlackMainReward { get; private set; }
		/// <summary>
		/// 白チームフレンドリスト
		/// </summary>
		public ImmutableFriendListModel WhiteFriendList { get; private set; }
		/// <summary>
		/// 白チームのフレンド人数
		/// </summary>
		public int WhiteFriendCount { get; private set; }
		/// <summary>
		/// 黒チームフレンドリスト
		/// </summary>
		public ImmutableFriendListModel BlackFriendList { get; private set; }
		/// <summary>
		/// 黒チームのフレンド人数
		/// </summary>
		public int BlackFriendCount { get; private set; }
		/// <summary>
		/// 勝利したチーム
		/// </summary>
		public BWMatchTeam WinTeam { get { return WhiteWinCount <= BlackWinCount ? BWMatchTeam.BLACK : BWMatchTeam.WHITE; } }
		/// <summary>
		/// 白チームの勝利数
		/// </summary>
		public int WhiteWinCount { get; private set; }
		/// <summary>
		/// 黒チームの勝利数
		/// </summary>
		public int BlackWinCount { get; private set; }
		/// <summary>
		/// 白チームの一番ステータスの高いリーダー
		/// </summary>
		public ImmutableFriendModel WhiteLeader { get; private set; }
		/// <summary>
		/// 黒チームの一番ステータスの高いリーダー
		/// </summary>
		public ImmutableFriendModel BlackLeader { get; private set; }
		/// <summary>
		/// 8:00前は前日分
		/// </summary>
		public int TodayWinCount { get; private set; }
		/// <summary>
		/// 白組の報酬獲得に必要な勝利数リスト
		/// </summary>
		public List<int> ResultRewardNeedWinCounts { get; private set; }
		/// <summary>
		/// 対戦結果のメッセージ
		/// </summary>
		public ResultMessageListModel ResultMessageList {get; private set; }
		/// <summary>
		/// 赤白対決の結果を閉じるときのメソッド。
		/// 同じ結果を表示しないときの処理
		/// </summary>
		public void ClearResultMessageList()
		{
			// After this call ResultMessageList is null, so readers must check it before use.
			ResultMessageList = null;
		}
        private void Parse(JSONNode node)
        {
			// The as cast gives null when Create returns something other than a BWMatchAreaModel.
			BattleArea = BattleAreaModel.Create (node) as BWMatchAreaModel;
			WhiteTeamName = ParseJSONValue<string>(node, "w_team_name", string.Empty);
			BlackTeamName = ParseJSONValue<string>(node, "b_team_name", string.Empty);
			WhiteDeckType = ParseEnum<DeckMaster>(node, "w_deck_type", DeckMaster.UNKNOWN);
			BlackDeckType = ParseEnum<DeckMaster>(node, "b_deck_type", DeckMaster.UNKNOWN);
			// Rewards and leaders are built only when ValidateJSONValue accepts their key;
			// otherwise they stay null.
			if(ValidateJSONValue(node, "w_main_reward")) {
				WhiteMainReward = new ImmutableRewardModel(node["w_main_reward"]);
			}
			if(ValidateJSONValue(node, "b_main_reward")) {
				BlackMainReward = new ImmutableRewardModel(node["b_main_reward"]);
			}
			// Friend lists are built from the whole node plus a key name, not from a sub-node like
			// the rewards and leaders.
			WhiteFriendList = new ImmutableFriendListModel(node, "w_friend");
			WhiteFriendCount = ParseJSONValue<int>(node, "w_friend_cnt", 0);
			BlackFriendList = new ImmutableFriendListModel(node, "b_friend");
			BlackFriendCount = ParseJSONValue<int>(node, "b_friend_cnt", 0);
			// These counts decide WinTeam, and a tie goes to BLACK. For example, 3 to 3 gives
			// BLACK and 4 to 3 gives WHITE. Both counts default to 0, which also gives BLACK.
			WhiteWinCount = ParseJSONValue<int>(node, "w_win_cnt", 0);
			BlackWinCount = ParseJSONValue<int>(node, "b_win_cnt", 0);
			if(ValidateJSONValue(node, "w_leader")) {
				WhiteLeader = new ImmutableFriendModel(node["w_leader"]);
			}
			if(ValidateJSONValue(node, "b_leader")) {
				BlackLeader = new ImmutableFriendModel(node["b_leader"]);
			}
			TodayWinCount = ParseJSONValue<int>(node, "today_win_cnt", 0);
			// The list is created even when the key is missing, so it is empty rather than null.
			// Its entries are read with AsInt in array order.
			ResultRewardNeedWinCounts = new List<int>();
			if(ValidateJSONValue(node, "result_reward_need_win_cnt")) {
				JSONArray ary = node["result_reward_need_win_cnt"].AsArray;
				for(int i = 0,length = ary.Count;i < length;i++) {
					ResultRewardNeedWinCounts.Add(ary[i].AsInt);
				}
			}
			ResultMessageList = new ResultMessageListModel (node);
		}
    }
}
