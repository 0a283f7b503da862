/*
 * Drives the PvP end-of-battle screens from a Unity MonoBehaviour. Start points the application
 * settings at the QA1 server subdomains, selects PvP mode and fills the PvP singleton's
 * class-match and colosseum data. It then starts one coroutine chain that loads the SWF and asset
 * bundles before building the result view and the campaign reward display. The models handed to
 * the views are parsed with SimpleJSON from verbatim JSON strings returned by this class's private
 * methods. ClearView keeps yielding each frame until the top button is pressed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;

using BraleZo.ReversiD.Meta;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.PvPs;
using pumpkin.display;
using pumpkin.events;
using SimpleJSON;


public class PvPEndMain : MonoBehaviour
{
    /// <summary>
    /// Unity calls Start once before the component's first update. Everything here runs at once
    /// except the coroutine chain at the end, which continues across frames.
    /// </summary>
    private void Start()
	{
        // The server type and subdomains are assigned before any layout, asset or view setup
        // below, so code run later reads the QA1 values.
        ApplicationSettings.ServerType = ServerType.QA1;
        var urlPrefix = "qa1-";
        // Each subdomain is the prefix plus a fixed suffix, e.g. "qa1-" + "api" gives "qa1-api",
        // so changing urlPrefix moves all three subdomains together.
        ApplicationSettings.ApiSubDomain = urlPrefix + "api";
        ApplicationSettings.MatchSubDomain = urlPrefix + "match";
        ApplicationSettings.ExtSubDomain = urlPrefix + "ext";

        //- レイアウト
        LayoutUtils.SetUp();

        ApplicationSettings.GameMode = GameMode.PVP;

        UniSWFUtils.Initialize("2D Camera");

        //- ダミーデータ
        PvP.Instance.ClassMatch_Before = ClassMatch_After();
        PvP.Instance.ClassMatch_After = ClassMatch_Before();
        // The colosseum slot gets the gold-reward variant. ColosseumRewardCard,
        // ColosseumRewardEvoItem and ColosseumRewardVC return the same envelope with other reward
        // types.
        PvP.Instance.Colosseum = ColosseumRewardGold();
        //- PVPタイプの設定
        PvP.Instance.SetPvPType(PvPType.CLASS_MATCH);

        // The steps are handed to Routine2.Serial in this order: the two SWF bundles, the general
        // asset bundles, the PvP-end SWF bundles, then the two screens. ShowCampaingReward is a
        // plain method that parses and calls the bridge as soon as it is invoked, so the
        // Routine2.Lazy lambdas keep it, and ClearView, from being called while this argument list
        // is built.
        StartCoroutine(
            Routine2.Serial(
                AssetBundleUtils.InitializaSWF(new string[] { "embed@assets.swf" }),
                AssetBundleUtils.InitializaSWF(new string[] { "embed@alert.swf" }),

                AssetBundleUtils.Initialize(),

                BattleWarmup.InitializeSwfBundles_PvPEnd(),

                Routine2.Lazy(() => ClearView()),
                Routine2.Lazy(() => ShowCampaingReward())
                ));
    }


    /// <summary>
    /// Returns the opponent description that ClearView parses into an
    /// ImmutablePvPBattleOpponentModel. Every scalar, numbers and booleans included, is written as
    /// a JSON string. The leader card's skill1 and skill2 are identical.
    /// </summary>
    private string OpponentModel()
    {
        // string.Format is called with no arguments, so it only collapses doubled braces to single
        // ones; {{tribe}} in the skill text comes out as {tribe}. A single brace added to this
        // template would make string.Format throw a FormatException.
        return string.Format(
    @"
    {{
		""max_friend"": ""5"",
		""curr_friend"": ""2"",
		""favorite"": ""false"",
		""regist_time"": ""1428997176000"",
		""class_match_class_id"": ""begginer_07"",
		""battle_count"": ""0"",
		""is_new"": ""true"",
		""rank"": ""1"",
		""last_play_time"": ""1428997010000"",
		""leader_card"": {{
			""element"": ""1"",
			""hp"": ""656"",
			""voice"": ""1"",
			""skill1"": {{
				""icon"": ""false"",
				""birth"": ""3D"",
				""desc"": ""{{tribe}}リーダーデッキとの対戦中に発動し、攻撃する駒のATKが{{mlt}}倍になる。"",
				""var"": {{
					""tribe"": ""dragon""
				}},
				""no"": ""41"",
				""cond"": ""ATKByTribe"",
				""id"": ""BF_SC3_3"",
				""level"": ""1"",
				""name"": ""竜殺のルーン"",
				""value"": {{
					""mlt"": ""1.11""
				}},
				""die"": ""4G"",
				""exec"": ""4D,4F"",
				""method"": ""DefaultCalcMethod"",
				""max_level"": ""3"",
				""keep"": ""false""
			}},
			""skill2"": {{
				""icon"": ""false"",
				""birth"": ""3D"",
				""desc"": ""{{tribe}}リーダーデッキとの対戦中に発動し、攻撃する駒のATKが{{mlt}}倍になる。"",
				""var"": {{
					""tribe"": ""dragon""
				}},
				""no"": ""41"",
				""cond"": ""ATKByTribe"",
				""id"": ""BF_SC3_3"",
				""level"": ""1"",
				""name"": ""竜殺のルーン"",
				""value"": {{
					""mlt"": ""1.11""
				}},
				""die"": ""4G"",
				""exec"": ""4D,4F"",
				""method"": ""DefaultCalcMethod"",
				""max_level"": ""3"",
				""keep"": ""false""
			}},
			""boss"": ""1"",
			""root_card_id"": ""g101"",
			""rarity"": ""40"",
			""wholebody"": ""1"",
			""type"": ""3"",
			""card_id"": ""g101"",
			""cost"": ""4"",
			""card_name"": ""月と樹木の神・ダイアナ"",
			""deck_limit_count"": ""3"",
			""thumbnail"": ""1"",
			""level"": ""15"",
			""card_reference_no"": ""26"",
			""attack"": ""715"",
			""special_exp"": ""0"",
			""max_level"": ""30"",
			""card_name_en"": ""Diana""
		}},
		""battle_won_count"": ""0"",
		""user_id"": ""466"",
		""titan_destroy_count"": ""0""
	}}
");
    }

	/// <summary>
	/// Class-match state for EXPERT_13 with 2 of 2 stars and every gauge at 0 of 100.
	/// </summary>
	private string ClassMatch_Before()
	{
		// Same brace doubling as OpponentModel. Here star and gauge values are JSON numbers rather
		// than strings.
		return string.Format(@"
{{
	""class_id"": ""EXPERT_13"",
	""class_name"": ""ビギナークラス7級"",
	""star"": 2,
	""max_star"": 2,
	""beat_down"": 0,
	""max_beat_down"": 100,
	""combo"": 0,
	""max_combo"": 100,
	""control"": 0,
	""max_control"": 100,
	""variety"": 0,
	""max_variety"": 100
}}
    	");
	}

/// <summary>
/// Class-match state for EXPERT_12 with 0 of 2 stars and beat_down at 1 of 100; otherwise shaped
/// like ClassMatch_Before.
/// </summary>
private string ClassMatch_After()
	{
		return string.Format(@"
{{
	""class_id"": ""EXPERT_12"",
	""class_name"": ""ビギナークラス6級"",
	""star"": 0,
	""max_star"": 2,
	""beat_down"": 1,
	""max_beat_down"": 100,
	""combo"": 0,
	""max_combo"": 100,
	""control"": 0,
	""max_control"": 100,
	""variety"": 0,
	""max_variety"": 100
}}
		");
	}

	/// <summary>
	/// Colosseum win and play counts, each going from 2 to 3. It lacks the flag and reward fields
	/// that the ColosseumReward variants carry.
	/// </summary>
	private string Colosseum()
	{
		return string.Format(@"
{{
	""colosseum_id"": ""1-c0001-20160203"",
	""win_cnt_before"": 2,
	""win_cnt_after"": 3,
	""play_cnt_before"": 2,
	""play_cnt_after"": 3
}}
		");
	}

	/// <summary>
	/// Rank-up payload with rank staying at 1 of max 5 while exp goes from 8 to 10. The maxima
	/// rise: stamina 1000 to 1020, and cost, friend and box slots by 1 each.
	/// </summary>
	private string Exp()
	{
		return string.Format(@"
{{
	""max_rank"":5,
	""rank_before"":1,
	""rank_after"":1,
	""exp_before"":8,
	""exp_after"":10,
	""exp_progress_before"":10,
	""exp_progress_after"":45,
	""exp_table"": [5, 10, 30],
	""next_rank_exp"": 56,
	""max_stamina_before"": 1000,
	""max_stamina_after"": 1020,
	""max_cost_before"": 20,
	""max_cost_after"": 21,
	""max_friend_before"": 25,
	""max_friend_after"": 26,
	""max_box_slot_before"": 18,
	""max_box_slot_after"": 19
}}
		");
	}

	/// <summary>
	/// Same as Exp except that rank goes from 1 to 2. ClearView feeds this variant to
	/// RankUpInfo.CreateFromJSON.
	/// </summary>
	private string Exp1()
	{
		return string.Format(@"
{{
	""max_rank"":5,
	""rank_before"":1,
	""rank_after"":2,
	""exp_before"":8,
	""exp_after"":10,
	""exp_progress_before"":10,
	""exp_progress_after"":45,
	""exp_table"": [5, 10, 30],
	""next_rank_exp"": 56,
	""max_stamina_before"": 1000,
	""max_stamina_after"": 1020,
	""max_cost_before"": 20,
	""max_cost_after"": 21,
	""max_friend_before"": 25,
	""max_friend_after"": 26,
	""max_box_slot_before"": 18,
	""max_box_slot_after"": 19
}}
		");
	}

	/// <summary>
	/// Rank goes from 1 to 2, which is also max_rank, and every before/after maximum stays
	/// unchanged.
	/// </summary>
	private string Exp2()
	{
		return string.Format(@"
{{
	""max_rank"":2,
	""rank_before"":1,
	""rank_after"":2,
	""exp_before"":8,
	""exp_after"":10,
	""exp_progress_before"":10,
	""exp_progress_after"":45,
	""exp_table"": [5, 10, 30],
	""next_rank_exp"": 56,
	""max_stamina_before"": 1000,
	""max_stamina_after"": 1000,
	""max_cost_before"": 20,
	""max_cost_after"": 20,
	""max_friend_before"": 25,
	""max_friend_after"": 25,
	""max_box_slot_before"": 18,
	""max_box_slot_after"": 18
}}
		");
	}

	/// <summary>
	/// max_rank is 1, rank and exp stay unchanged (exp 8 to 8) and all maxima stay put, while
	/// exp_progress still moves from 10 to 45.
	/// </summary>
	private string Exp3()
	{
		return string.Format(@"
{{
	""max_rank"":1,
	""rank_before"":1,
	""rank_after"":1,
	""exp_before"":8,
	""exp_after"":8,
	""exp_progress_before"":10,
	""exp_progress_after"":45,
	""exp_table"": [5, 10, 30],
	""next_rank_exp"": 56,
	""max_stamina_before"": 1000,
	""max_stamina_after"": 1000,
	""max_cost_before"": 20,
	""max_cost_after"": 20,
	""max_friend_before"": 25,
	""max_friend_after"": 25,
	""max_box_slot_before"": 18,
	""max_box_slot_after"": 18
}}
		");
	}

	/// <summary>
	/// Rank falls from 3 to 2, and the stamina, cost and friend maxima fall with it (1020 to 1000,
	/// 22 to 21, 27 to 26). Box slots stay at 18.
	/// </summary>
	private string Exp4()
	{
		return string.Format(@"
{{
	""max_rank"":5,
	""rank_before"":3,
	""rank_after"":2,
	""exp_before"":8,
	""exp_after"":10,
	""exp_progress_before"":10,
	""exp_progress_after"":45,
	""exp_table"": [5, 10, 30],
	""next_rank_exp"": 56,
	""max_stamina_before"": 1020,
	""max_stamina_after"": 1000,
	""max_cost_before"": 22,
	""max_cost_after"": 21,
	""max_friend_before"": 27,
	""max_friend_after"": 26,
	""max_box_slot_before"": 18,
	""max_box_slot_after"": 18
}}
		");
	}

    /// <summary>
    /// Returns a JSON array, not an object, of five campaign entries for ShowCampaingReward. The
    /// fields vary by type: vc on the first two, point on the third, and only title and text on the
    /// last two.
    /// </summary>
    private string PvPReward()
	{
		// The \n inside the text values is a JSON escape in the verbatim string, so it becomes a
		// line break once the array is parsed.
		return string.Format(
@"[
	{{
	    ""type"": ""campaign_a"",
	    ""text"": ""Hinataと初めて対戦したので\n星のかけら1つをプレゼントしました"",
	    ""vc"": 1
	}},
	{{
	    ""type"": ""campaign_b"",
	    ""text"": ""今日3人と対戦したので\n星のかけら3つをプレゼントしました"",
	    ""vc"": 3
	}},
	{{
	    ""type"":""campaign_201604_gw_summary"",
	    ""title"":""GWキャンペーン"",
	    ""text"":""新規ユーザーのhogeさんと対戦して3pt獲得しました"",
	    ""point"":10
	}},
	{{
	    ""type"":""campaign_201604_gw"",
	    ""title"":""GWキャンペーン\n(8pt目)"",
	    ""text"":""8pt目の報酬としてゴールドx20000を手に入れました""
	}},
	{{
	    ""type"":""campaign_201604_gw"",
	    ""title"":""GWキャンペーン\n(9pt目)"",
		""text"":""9pt目の報酬として魔将軍・ガープx1を手に入れました""
	}}
]
		");
	}

	/// <summary>
	/// Card and evolution-item rewards that ShowClassMatchReward parses into an
	/// ImmutableBattleResultModel, whose CardBox and EvolutionItems are passed to the bridge.
	/// </summary>
	private string ClassMatchReward()
	{
		// This string is returned without string.Format, so its braces are single and {tribe} and
		// {mlt} stay literal. Passing it through string.Format would throw on those braces.
		return @"
{
    ""card"": [
        {
            ""flag"": ""protect"",
            ""is_busy"": true,
            ""get_time"": 1412660094000,
            ""card_id"": ""d903"",
            ""card_reference_no"": 263,
            ""card_name"": ""ドラゴンゴッドタートル"",
            ""card_name_en"": ""king dragon turtle"",
            ""card_uqid"": ""1-1234"",
            ""hash"": ""13-1410000000"",
            ""desc"": """",
            ""rarity"": 9,
            ""element"": 3,
            ""sale_price"": 400,
            ""level"": 50,
            ""exp"": 61021,
            ""exp_progress"": 0,
            ""curr_level_exp"": 61021,
            ""next_level_exp"": 0,
            ""hp"": 4661,
            ""attack"": 2139,
            ""max_level"": 50,
            ""cost"": 15,
            ""base_exp"": 250,
            ""special_exp"": 50000,
            ""evolution_card_id"": ""d903b"",
            ""coefficient_need_power_up_gold"": 1.25,
            ""type"": 3,
            ""voice"": 1,
            ""thumbnail"": 1,
            ""wholebody"": 1,
            ""boss"": 1,
            ""cv_type"": ""aa-1"",
            ""cv_rich"": true,
            ""skill1"": {
                ""id"": ""BF_SC3_1"",
                ""name"": ""ゴッド・スレイヤー"",
                ""desc"": ""{tribe}リーダーデッキとの対戦中に発動し、攻撃する駒のATKが{mlt}倍になる"",
                ""level"": 1,
                ""max_level"": 5,
                ""keep"": false,
                ""icon"": false,
                ""birth"": ""3D"",
                ""exec"": ""4D,4F"",
                ""die"": ""4G"",
                ""cond"": ""ATKByTribe"",
                ""method"": ""DefaultCalcMethod"",
                ""var"": {
                    ""tribe"": ""god""
                },
                ""value"": {
                    ""mlt"": 1.2
                },
                ""no"": 10
            },
            ""skill2"": {
                ""id"": ""BF_SC3_1"",
                ""name"": ""ゴッド・スレイヤー"",
                ""desc"": ""{tribe}リーダーデッキとの対戦中に発動し、攻撃する駒のATKが{mlt}倍になる"",
                ""level"": 1,
                ""max_level"": 5,
                ""keep"": false,
                ""icon"": false,
                ""birth"": ""3D"",
                ""exec"": ""4D,4F"",
                ""die"": ""4G"",
                ""cond"": ""ATKByTribe"",
                ""method"": ""DefaultCalcMethod"",
                ""var"": {
                    ""tribe"": ""god""
                },
                ""value"": {
                    ""mlt"": 1.2
                },
                ""no"": 10
            },
            ""root_card_id"": ""d903"",
            ""deck_limit_count"": 3,
            ""is_first_get"": true
        }
    ],
    ""evoitem"": [
        {
            ""evoitem_id"": ""1"",
            ""count_before"": 28,
            ""count_after"": 30
        }
    ]
}		";
	}

	private string RegistOut()
	{
		// Battle result that ClearView parses into an ImmutableBattleResultModel. It holds
		// before/after values for card count, exp, box slots, cost, friends, stamina and rank, a
		// card array of two identical d501 cards, and the current stamina and rank-table fields.
		return @"{
""curr_card_before"":230, 
""curr_card_after"":230, 
""exp_before"":216, 
""exp_after:"":324, 
""exp_progress_before"":30, 
""exp_progress_after"":14, 
""max_box_slot_before"":262, 
""max_box_slot_after"":263, 
""max_cost_before"":126, 
""max_cost_after"":127,  
""max_friend_before"":22, 
""max_friend_after"":22, 
""max_stamina_before"":24, 
""max_stamina_after"":26,
""rank_before"":5, 
""rank_after"":6, 


""card"":[
	{
		""flag"": ""protect"",
		""is_busy"": ""true"",
		""get_time"": 1412660094000,
		""card_id"": ""d501"",
		""card_reference_no"": 263,
		""card_name"": ""ドラゴンゴッドタートル"",
		""card_name_en"": ""king dragon turtle"",
		""card_uqid"": ""1-1234"",
		""hash"": ""13-1410000000"",
		""desc"": """",
		""rarity"": 50,
		""element"": 3,
		""sale_price"": 400,
		""level"": 50,
		""exp"": 61021,
		""exp_progress"": 0,
		""curr_level_exp"": 61021,
		""next_level_exp"": 0,
		""hp"": 4661,
		""attack"": 2139,
		""max_level"": 50,
		""cost"": 15,
		""base_exp"": 250,
		""special_exp"": 50000,
		""evolution_card_id"": ""d903b"",
		""coefficient_need_power_up_gold"": 1.25
	},
	{
		""flag"": ""protect"",
		""is_busy"": ""true"",
		""get_time"": 1412660094000,
		""card_id"": ""d501"",
		""card_reference_no"": 263,
		""card_name"": ""ドラゴンゴッドタートル"",
		""card_name_en"": ""king dragon turtle"",
		""card_uqid"": ""1-1234"",
		""hash"": ""13-1410000000"",
		""desc"": """",
		""rarity"": 50,
		""element"": 3,
		""sale_price"": 400,
		""level"": 50,
		""exp"": 61021,
		""exp_progress"": 0,
		""curr_level_exp"": 61021,
		""next_level_exp"": 0,
		""hp"": 4661,
		""attack"": 2139,
		""max_level"": 50,
		""cost"": 15,
		""base_exp"": 250,
		""special_exp"": 50000,
		""evolution_card_id"": ""d903b"",
		""coefficient_need_power_up_gold"": 1.25
	}
]

""curr_stamina"":26, 
""exp_table"":[ 179, 300, 463 ], 
""is_friend"":""false"", 
""max_rank"":150, 
""max_stamina"":26, 
""next_rank_exp"":139, 
""recovery_speed"":300
}";

    }



    /// <summary>
    /// Colosseum result with the cleared flag and a gold reward of 1200. Start assigns this variant
    /// to PvP.Instance.Colosseum.
    /// </summary>
    private string ColosseumRewardGold()
    {
        return @"{
				""flag"":""cleared"", 
				""colosseum_id"":""1-c0001-20160204"", 
				""win_cnt_before"":2, 
				""win_cnt_after"":3, 
				""play_cnt_before"":2, 
				""play_cnt_after"":3,
				""reward"": {
					""reward_type"":""gold"",
					""amount"":1200,
					""text"": ""強化やガチャに必要なゴールドだよ""
				}
			}";
    }
    /// <summary>
    /// Same envelope as ColosseumRewardGold with reward_type card; the card's fields sit directly
    /// inside reward next to amount 2.
    /// </summary>
    private string ColosseumRewardCard()
    {
        return @"{
				""flag"":""cleared"", 
				""colosseum_id"":""1-c0001-20160204"", 
				""win_cnt_before"":2, 
				""win_cnt_after"":3, 
				""play_cnt_before"":2, 
				""play_cnt_after"":3,
				""reward"": {
					""reward_type"":""card"",
					""amount"":2,
					""text"": ""強化やガチャに必要なゴールドだよ"",
					""flag"": ""protect"",
					""is_busy"": ""true"",
					""get_time"": 1412660094000,
					""card_id"": ""d903"",
					""card_reference_no"": 263,
					""card_name"": ""ドラゴンゴッドタートル"",
					""card_name_en"": ""king dragon turtle"",
					""card_uqid"": ""1-1234"",
					""hash"": ""13-1410000000"",
					""desc"": """",
					""rarity"": 9,
					""element"": 3,
					""sale_price"": 400,
					""level"": 50,
					""exp"": 61021,
					""exp_progress"": 0,
					""curr_level_exp"": 61021,
					""next_level_exp"": 0,
					""hp"": 4661,
					""attack"": 2139,
					""max_level"": 50,
					""cost"": 15,
					""base_exp"": 250,
					""special_exp"": 50000,
					""evolution_card_id"": ""d903b"",
					""coefficient_need_power_up_gold"": 1.25
				}
			}";
    }
    /// <summary>
    /// Evolution-item variant whose reward carries evoitem_id 1, the item name and amount 3.
    /// </summary>
    private string ColosseumRewardEvoItem()
    {
        return @"{
				""flag"":""cleared"", 
				""colosseum_id"":""1-c0001-20160204"", 
				""win_cnt_before"":2, 
				""win_cnt_after"":3, 
				""play_cnt_before"":2, 
				""play_cnt_after"":3,
				""reward"": {
					""reward_type"":""evoitem"",
					""evoitem_id"": 1,
					""evoitem_name"": ""破魔矢"",
					""amount"":3,
					""text"": ""強化やガチャに必要なゴールドだよ""
				}

			}";
    }
    /// <summary>
    /// Variant with reward_type vc and amount 2; otherwise identical to the gold variant.
    /// </summary>
    private string ColosseumRewardVC()
    {
        return @"{
				""flag"":""cleared"", 
				""colosseum_id"":""1-c0001-20160204"", 
				""win_cnt_before"":2, 
				""win_cnt_after"":3, 
				""play_cnt_before"":2, 
				""play_cnt_after"":3,
				""reward"": {
					""reward_type"":""vc"",
					""amount"":2,
					""text"": ""強化やガチャに必要なゴールドだよ""
				}
			}";
    }
    
    /// <summary>
    /// RegistOut without the card array, so the parsed result carries rank and stat changes but no
    /// cards.
    /// </summary>
    private string RegistOut2()
    {
        return @"{
""curr_card_before"":230, 
""curr_card_after"":230, 
""exp_before"":216, 
""exp_after:"":324, 
""exp_progress_before"":30, 
""exp_progress_after"":14, 
""max_box_slot_before"":262, 
""max_box_slot_after"":263, 
""max_cost_before"":126, 
""max_cost_after"":127,  
""max_friend_before"":22, 
""max_friend_after"":22, 
""max_stamina_before"":24, 
""max_stamina_after"":26,
""rank_before"":5, 
""rank_after"":6, 


""curr_stamina"":26, 
""exp_table"":[ 179, 300, 463 ], 
""is_friend"":""false"", 
""max_rank"":150, 
""max_stamina"":26, 
""next_rank_exp"":139, 
""recovery_speed"":300
}";

    }

    /// <summary>
    /// Result with vc going from 0 to 1, gold from 30 to 34 and a single d903 card, and no rank or
    /// exp fields.
    /// </summary>
    private string RegistOut3()
    {
        return @"{

""vc_before"":0, 
""vc_after"":1, 
""gold_before"": 30,
""gold_after"": 34,


""card"":[
	{
		""flag"": ""protect"",
		""is_busy"": ""true"",
		""get_time"": 1412660094000,
		""card_id"": ""d903"",
		""card_reference_no"": 263,
		""card_name"": ""ドラゴンゴッドタートル"",
		""card_name_en"": ""king dragon turtle"",
		""card_uqid"": ""1-1234"",
		""hash"": ""13-1410000000"",
		""desc"": """",
		""rarity"": 9,
		""element"": 3,
		""sale_price"": 400,
		""level"": 50,
		""exp"": 61021,
		""exp_progress"": 0,
		""curr_level_exp"": 61021,
		""next_level_exp"": 0,
		""hp"": 4661,
		""attack"": 2139,
		""max_level"": 50,
		""cost"": 15,
		""base_exp"": 250,
		""special_exp"": 50000,
		""evolution_card_id"": ""d903b"",
		""coefficient_need_power_up_gold"": 1.25
	}
]
			}";

    }


	/// <summary>
	/// Builds two identical EVOITEM rewards for item id "1" directly as Reward objects, with no
	/// JSON involved.
	/// </summary>
	private List<Reward> EvoItems()
	{
		var list = new List<Reward>();
		list.Add(Reward.Create (RewardType.EVOITEM, "1", Rarity.UNKNOWN, RarityType.A, false, "破魔矢"));
		list.Add(Reward.Create (RewardType.EVOITEM, "1", Rarity.UNKNOWN, RarityType.A, false, "破魔矢"));
		return list;
	}


    /// <summary>
    /// Builds the PvP win screen and keeps this coroutine running until the top button is pressed.
    /// The opponent, rank-up and battle-result models come from OpponentModel, Exp1 and RegistOut.
    /// The rewards converted from the result and its cards are joined with the rank-up info into
    /// one RewardRegistry for the view.
    /// </summary>
    private IEnumerator ClearView()
    {
        var json = SimpleJSON.JSON.Parse(OpponentModel());
        var opmodel = new ImmutablePvPBattleOpponentModel(json);

        var rankupInfo = RankUpInfo.CreateFromJSON(SimpleJSON.JSON.Parse(Exp1()));

        var rewardModel = new ImmutableBattleResultModel(SimpleJSON.JSON.Parse(RegistOut()));

        
        var rewards = MainBattleBridge.ConverReward(rewardModel);
        // If CardBox.Cards is null, an empty list is passed instead, so RewardRegistry.Create
        // always receives a list.
        var rewardCards = rewardModel.CardBox.Cards ?? new List<ImmutableCardModel>();
        var rewardRegistry = RewardRegistry.Create(rewards, rewardCards, null, rankupInfo);

        // Captured by the listener below; setting it to false is the only way the wait loop at the
        // end of this method ends.
        bool waiting = true;
        var clearView = MainBattleBridge.CreatePvPResultView(opmodel, BattleResult.WIN, rewardRegistry);
        Debug.LogError(clearView.GetType());
        
        //- 各ボタン
        ((DisplayObjectContainer)(object)clearView).addEventListener(MouseEvent.MOUSE_DOWN, e =>
        {
            // e.target is the display object that received the press. Names other than btn_top are
            // only logged, and a target that is not a DisplayObject would make this cast throw.
            var btn = (DisplayObject)e.target;
            Debug.Log(btn.name);
            if (btn.name == "btn_top")
            {
                waiting = false;
            }
        });

        // Show runs as its own coroutine, so this method does not wait for it and goes straight to
        // the wait loop while the screen is shown.
        StartCoroutine(
            clearView.Show()
        );


        // yield return null resumes on the next frame, so the flag is checked once per frame. If
        // btn_top is never pressed, this coroutine never finishes.
        while (waiting)
        {
            yield return null;
        }
    }

    /// <summary>
    /// The JSON is parsed as soon as this method is called, and the bridge's enumerator is returned
    /// as it is. That is why Start wraps the call in Routine2.Lazy.
    /// </summary>
    private IEnumerator ShowCampaingReward()
    {
        var json = SimpleJSON.JSON.Parse(PvPReward());

        return MainBattleBridge.ShowPvPReward(json);
    }

    /// <summary>
    /// Like ShowCampaingReward, this method parses when called and returns the bridge's enumerator,
    /// passing on the card box and evolution items of the class-match reward result.
    /// </summary>
    private IEnumerator ShowClassMatchReward()
    {
        var json = SimpleJSON.JSON.Parse(ClassMatchReward());
        var model = new ImmutableBattleResultModel(json);

        Debug.LogError(model);

        return MainBattleBridge.ShowClassMatchReward(model.CardBox, model.EvolutionItems);
    }
}
