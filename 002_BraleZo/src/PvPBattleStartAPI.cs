/*
 * Starts a PvP battle on the server with a single attempt. Send gathers into one request: the
 * match type, board and room, both sides' totals, the deck choices, event and class match ids, and
 * the bonus ids. OnSucceed parses the start model for the callback. GetBonusJSONArray rebuilds the
 * bonuses in effect during matching as well as those in effect now.
 */
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PvPBattleStartAPI : AppAPI
{
	private Action<AppAPI, ImmutablePvPBattleStartModel> mSucceedCallback;

	public PvPBattleStartAPI(ImmutableSessionModel session)
		: base(session)
	{
		mPath = "/pvpbattle/start";
		UseTransaction = true;
        MaxRetryCount = 0; // 1回だけ
    }

	public void RegisterCallback(Action<AppAPI, ImmutablePvPBattleStartModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

    public void Send(PvPReadyType pvpType, int boardId, int opponentId, int roomId, double matching_time_sec, int deck_no, int opponent_deck_no, int total_hp, int total_attack, int opponent_total_hp, int opponent_total_attack, bool opponent_is_npc, string npc_deck_token, string pvpEventBattleId, string owner_trial_deck_id, string opponent_trial_deck_id, ImmutableBonusListModel allBonusList, string class_match_season, string class_match_date, double asset_last_modified)
	{
		mRequestData["pvp_type"] = pvpType.ToString();
        mRequestData["board_type_id"].AsInt = boardId;
		mRequestData["opponent_user_id"].AsInt = opponentId;
		mRequestData["roomid"].AsInt = roomId;
        // Matching time is sent only for FN, CM, CS and CP matches. For every type, the value
        // still sets the bonus window computed below.
        if (pvpType == PvPReadyType.FN || pvpType == PvPReadyType.CM || pvpType == PvPReadyType.CS || pvpType == PvPReadyType.CP)
        {
            mRequestData["matching_time_sec"].AsDouble = matching_time_sec;
        }

		mRequestData["owner_total_hp"].AsInt = total_hp;
		mRequestData["owner_total_attack"].AsInt = total_attack;
		mRequestData["opponent_total_hp"].AsInt = opponent_total_hp;
		mRequestData["opponent_total_attack"].AsInt = opponent_total_attack;
        mRequestData["opponent_is_npc"].AsBool = opponent_is_npc;
        // The NPC deck token is sent only when the opponent is an NPC, while opponent_is_npc
        // itself is always sent.
        if (opponent_is_npc)
        {
            mRequestData["npc_deck_token"] = npc_deck_token;
        }

        // The event battle id goes under a key chosen by match type: CS sends colosseum_id, CP
        // sends cup_id and BW sends bwmatch_id. For any other type, or a null id, nothing is sent.
        if (pvpEventBattleId != null)
        {
            switch (pvpType)
            {
                case PvPReadyType.CS:
                    mRequestData["colosseum_id"] = pvpEventBattleId;
                    break;
                case PvPReadyType.CP:
                    mRequestData["cup_id"] = pvpEventBattleId;
                    break;
                case PvPReadyType.BW:
                    mRequestData["bwmatch_id"] = pvpEventBattleId;
                    break;
                default:
                    break;
            }
        }

        // For each side, a trial deck id replaces the numbered deck when it is present, so exactly
        // one of the two fields is sent per side.
        if (owner_trial_deck_id == null)
        {
            mRequestData["owner_deck_no"].AsInt = deck_no;
        }
        else
        {
            mRequestData["owner_trial_deck_id"] = owner_trial_deck_id;
        }

        if (opponent_trial_deck_id == null)
        {
            mRequestData["opponent_deck_no"].AsInt = opponent_deck_no;
        }
        else
        {
            mRequestData["opponent_trial_deck_id"] = opponent_trial_deck_id;
        }
        

        // The bonus array is always present. It is empty when no bonus list was given.
        mRequestData["bonus"] = GetBonusJSONArray(matching_time_sec, allBonusList);

        // Class match season and date are each left out when null or empty.
        if (!string.IsNullOrEmpty(class_match_season))
        {
            mRequestData["class_match_season"] = class_match_season;
        }
        if (!string.IsNullOrEmpty(class_match_date))
        {
            mRequestData["class_match_date"] = class_match_date;
        }
        // Sent on every call, whatever the match type.
        mRequestData["asset_last_modified"].AsDouble = asset_last_modified;
        

		Send();
	}

	protected override void OnSucceed(JSONNode data)
	{
		if (mSucceedCallback != null)
		{
			var model = new ImmutablePvPBattleStartModel(data);
			mSucceedCallback(this, model);
		}
	}

	protected override void OnFailure(APIError error)
	{
		
	}

    /// <summary>
    /// Returns, as strings, the ids of every bonus valid either now or at an earlier reference
    /// time. This way bonuses that ran out during matching are still included. A null list gives an
    /// empty array.
    /// </summary>
    private JSONArray GetBonusJSONArray(double matchingSeconds, ImmutableBonusListModel allBonusList)
    {
        var requestBonus = new JSONArray();
        if (allBonusList != null)
        {
            ImmutableBonusListModel bonusList = allBonusList.CreateNewList(APIClock.Instance.Now);
            // "クライアントが対戦前に" 適用していたはずの、最後のマッチング開始直前のボーナスのリストを再現します。
            // 再現には「ボーナスの残り時間 > マッチング開始までにかかった時間」という式を使用し、60[s]は誤差対策のバッファです
            double matchTimeMilliSec = APIClock.Instance.Now - (matchingSeconds + 60) * 1000;
            // With matchingSeconds 20, the reference time is Now minus 80,000: 20 s of matching
            // plus the 60 s buffer, in the milliseconds this subtraction implies for
            // APIClock.Instance.Now.
            ImmutableBonusListModel matchingBonusList = allBonusList.CreateNewList(matchTimeMilliSec);

            // bonusList / matchingBonusList の要素数の比較のため一度オブジェクトをリストする
            List<IBonus> totalList = new List<IBonus>();
            foreach (IBonus bonus in bonusList)
            {
                totalList.Add(bonus);
            }
            foreach (IBonus bonus in matchingBonusList)
            {
                // Contains relies on the bonus objects' equality, so a bonus found in both lists
                // is added once. Entries from bonusList come first in the result.
                if (!totalList.Contains(bonus))
                {
                    // totalListが持っていないやつ
                    totalList.Add(bonus);
                }
            }

            totalList.ForEach(bonus =>
            {
                // リストに含まれている場合
                var bonus_ = bonus.Id.ToString();
                requestBonus.Add(bonus_);
            });
        }
        return requestBonus;
    }
}
